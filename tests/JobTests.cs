/*
 * Checks the AI tops end to end, one job per test. Every test starts with Spawn, which sets the
 * static mode flags, rebuilds the scene, spawns one top and plays one step. The test then puts
 * items, the player or rival tops at exact points near that top and advances Engine.Run in 0.02 s
 * steps before asserting on mass, position, spinner speed and group lists. Because the engine and
 * manager are static and rebuilt each time, each test starts from a fresh scene only while tests
 * run one at a time.
 */
using UnityEngine;
using System.Collections.Generic;
using Xunit;

// The engine stand-in is static, so the tests run one at a time.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// Each job of the AI tops, played through the engine stand-in in the example's scene. Away is a
/// point outside the arena, where no item of the scene lies.
/// </summary>
public class JobTests
{
	public static readonly Vector3 away = new Vector3 (500f, 500f, 0f);

	// Builds the scene in the given mode and spawns one AI top that has run Start.
	public static enemyController Spawn (bool offline = true, bool master = false)
	{
		// These flags are static and outlive a test, so every call sets all three; otherwise one
		// test's online mode would carry into the next.
		GameManager.isOfflineMode = offline;
		GameManager.isForceOfflineMode = false;
		PhotonNetwork.isMasterClient = master;
		Scene.Build ();
		enemyController ai = Scene.SpawnAI ();
		// Start is sent at the beginning of a step to live behaviours not yet started, so after
		// this one step the new top has run Start.
		Engine.Run (0.02f);
		return ai;
	}

	static GameObject ItemAt<T> (string tag, Vector3 position) where T : Component, new ()
	{
		GameObject item = Scene.Item (tag);
		// The behaviour is added after Scene.Item, so unlike the items of Build it is never
		// scattered by pickedUp and stays where it is placed.
		item.AddComponent<T> ();
		item.transform.position = position;
		return item;
	}

	static void AssertInArena (GameObject obj)
	{
		Assert.InRange (obj.transform.position.x, GameManager.mee.Min.x, GameManager.mee.Max.x);
		Assert.InRange (obj.transform.position.y, GameManager.mee.Min.y, GameManager.mee.Max.y);
	}

	static float Distance (GameObject a, GameObject b)
	{
		return (a.transform.position - b.transform.position).magnitude;
	}

	[Fact]
	public void EatsFoodOfBothTypesWithAPickupEffect ()
	{
		enemyController ai = Spawn ();
		ai.transform.position = away;
		int mass = ai.mass;
		// The offset of 0.2 is less than the item's own radius of 0.5, so the pair touch on the
		// next contact pass whatever the top's scale.
		GameObject food = ItemAt<foodPickUp> ("food", away + new Vector3 (0.2f, 0f, 0f));
		Engine.Run (0.02f);
		Assert.Equal (mass + 1, ai.mass);
		Assert.True (food.activeInHierarchy);
		AssertInArena (food);

		// Copying the inactive template gives an active copy while the template stays off.
		GameObject drop = Object.Instantiate (GameManager.mee.foodType2Prefab, away + new Vector3 (0.2f, 0f, 0f), Quaternion.identity);
		Engine.Run (0.02f);
		Assert.Equal (mass + 2, ai.mass);
		Assert.False (drop.activeInHierarchy);
		GameObject effect = GameManager.mee.dummyPlayers [GameManager.mee.dummyPlayerIndex];
		Assert.Same (ai.gameObject, effect.GetComponent<dummyPlayer> ().targetPlayer);
		Engine.Run (0.1f);
		// dummyPlayer.Update closes a fifth of the gap each step (Time.deltaTime × 10 = 0.2), so
		// five steps leave about 0.8^5 ≈ 0.33 of the starting gap.
		Assert.True (Distance (effect, ai.gameObject) < 0.2f);
		Engine.Run (0.1f);
		Assert.False (effect.activeInHierarchy);
	}

	[Fact]
	public void SpawnsIntoAGroupInsideTheArenaAndWaitsBeforeMoving ()
	{
		enemyController ai = Spawn ();
		Assert.Contains (ai.gameObject, GameManager.mee.enemyPlayerList [ai.playerIndex]);
		Assert.InRange (ai.mass, 5, 24);
		// Scale is expected as minScale plus 0.02 per unit of mass; for example, mass 10 gives
		// minScale + 0.2.
		Assert.Equal (ai.minScale + ai.mass * GameManager.mee.scaleIncrementValue, ai.transform.localScale.x, 4);
		Assert.Equal (ai.mass.ToString (), ai.playerMassTxtObj.GetComponent<TextMesh> ().text);
		Assert.Contains (ai.playerName, GameManager.mee.offlinePlayerNamesListNew);
		Assert.Equal (ai.playerName, ai.playerNameTxtObj.GetComponent<TextMesh> ().text);
		AssertInArena (ai.gameObject);
		Vector3 start = ai.transform.position;
		// For 0.9 s (45 steps) the top must stay put; by 1.4 s it must have moved.
		Engine.Run (0.9f);
		Assert.Equal (start, ai.transform.position);
		Engine.Run (0.5f);
		Assert.NotEqual (start, ai.transform.position);
	}

	[Fact]
	public void HuntsASmallerPlayerDropsItOnceBiggerThenHeadsForTheNearestFood ()
	{
		enemyController ai = Spawn ();
		// Mass 40 against the player's 15 from Build makes the player the smaller one, placed 5
		// units away (a 3-4-5 triangle).
		ai.mass = 40;
		ai.transform.position = away;
		GameObject player = playerController.mee.gameObject;
		player.transform.position = away + new Vector3 (4f, 3f, 0f);
		Engine.Run (1.5f);
		Assert.Same (player, ai.nearEnemyObj);
		Assert.True (Distance (player, ai.gameObject) < 4.5f);
		// An angle under 2 degrees between the top's up and the line to the player means it faces
		// its target.
		Assert.True (Vector2.Angle (ai.transform.up, player.transform.position - ai.transform.position) < 2f);

		GameObject nearFood = ItemAt<foodPickUp> ("food", ai.transform.position + new Vector3 (-3f, 0f, 0f));
		ItemAt<foodPickUp> ("food", ai.transform.position + new Vector3 (-8f, 0f, 0f));
		// At mass 50 the player now outweighs the top's 40. The two foods, 3 and 8 units to the
		// left, check that the nearer one is picked.
		playerController.mee.mass = 50;
		Engine.Run (0.1f);
		Assert.Null (ai.nearEnemyObj);
		Assert.Same (nearFood, ai.nearFoodObj);
		float distance = Distance (nearFood, ai.gameObject);
		Engine.Run (0.3f);
		Assert.True (Distance (nearFood, ai.gameObject) < distance);
	}

	[Fact]
	public void BoostersSpeedUpTheSpinnerForTenSeconds ()
	{
		enemyController ai = Spawn ();
		ai.transform.position = away;
		loopRotate spinner = ai.transform.GetChild (0).GetComponent<loopRotate> ();
		int normal = GameManager.mee.fidgetInitialSpeed;
		GameObject booster = ItemAt<SpeedBooster> ("SpeedBooster1", away);
		Engine.Run (0.02f);
		Assert.Equal (normal + 300, spinner.speed);
		AssertInArena (booster);
		ItemAt<SpeedBooster> ("SpeedBooster3", away);
		Engine.Run (0.02f);
		// SpeedBooster3 gives 800 rather than 300 + 800, so a later booster replaces the earlier
		// boost instead of adding to it.
		Assert.Equal (normal + 800, spinner.speed);
		Engine.Run (9.9f);
		Assert.Equal (normal + 800, spinner.speed);
		Engine.Run (2f);
		Assert.Equal (normal, spinner.speed);
	}

	[Fact]
	public void OnlineBoosterReachesTheSpinnerThroughTheRPC ()
	{
		enemyController ai = Spawn (false, true);
		ai.transform.position = away;
		loopRotate spinner = ai.transform.GetChild (0).GetComponent<loopRotate> ();
		ItemAt<SpeedBooster> ("SpeedBooster2", away);
		Engine.Run (0.02f);
		// In online mode as master, SpeedBooster2 adds 400 to the spinner.
		Assert.Equal (GameManager.mee.fidgetInitialSpeed + 400, spinner.speed);
		Engine.Run (11f);
		Assert.Equal (GameManager.mee.fidgetInitialSpeed, spinner.speed);
	}

	[Fact]
	public void CoinIsShownAgainElsewhere ()
	{
		enemyController ai = Spawn ();
		ai.transform.position = away;
		int mass = ai.mass;
		GameObject coin = ItemAt<coinController> ("coin", away);
		Engine.Run (0.02f);
		Assert.True (coin.activeInHierarchy);
		AssertInArena (coin);
		Assert.Equal (mass, ai.mass);
	}

	[Fact]
	public void BiggerTopEatsASmallerOneWhichRespawnsSmall ()
	{
		enemyController eater = Spawn ();
		enemyController victim = Scene.SpawnAI ();
		Engine.Run (0.4f);
		eater.mass = 40;
		eater.setScaleValue ();
		victim.mass = 10;
		victim.setScaleValue ();
		eater.transform.position = away;
		victim.transform.position = away + new Vector3 (0.3f, 0f, 0f);
		Engine.Run (0.02f);
		// Eating a mass-10 top is expected to add 7, giving 47. generateFoodForDie drops 3 + 10 /
		// 10 = 4 second-type foods within one scale unit of the victim, inside the 5 × 5 box
		// around away.
		Assert.Equal (47, eater.mass);
		Assert.Contains (Physics2D.OverlapBoxAll (away, new Vector2 (5f, 5f), 0f, 1 << Scene.foodLayer), food => food.gameObject.tag == "foodType2");
		// The iTween stub sets the alpha at once, so the fade is complete within the same step.
		Assert.Equal (0f, victim.playerQuad.GetComponent<SpriteRenderer> ().color.a);
		Engine.Run (0.2f);
		Assert.True (victim.isMoveNReset);
		Assert.True (Distance (victim.gameObject, eater.gameObject) < 0.3f);
		Engine.Run (0.4f);
		Assert.False (victim.isMoveNReset);
		Assert.InRange (victim.mass, 5, 14);
		AssertInArena (victim.gameObject);
		// The victim must belong to exactly one group after its reset.
		Assert.Single (GameManager.mee.enemyPlayerList, list => list.Contains (victim.gameObject));
	}

	[Fact]
	public void SplitPiecesFlyOutReturnAndMergeBack ()
	{
		enemyController head = Spawn ();
		head.transform.position = away;
		Engine.Run (0.4f);
		head.mass = 60;
		head.setScaleValue ();
		// A mass of 60 splits into a head and one piece of 30 each.
		head.splitClick ();
		List<GameObject> group = GameManager.mee.enemyPlayerList [head.playerIndex];
		Assert.Equal (2, group.Count);
		enemyController piece = group [1].GetComponent<enemyController> ();
		Assert.Equal (30, head.mass);
		Assert.Equal (30, piece.mass);
		Engine.Run (1f);
		float outward = Distance (piece.gameObject, head.gameObject);
		Assert.True (outward > 10f);
		Engine.Run (1f);
		Assert.True (Distance (piece.gameObject, head.gameObject) < outward);
		Engine.Run (4f);
		Assert.Equal (60, head.mass);
		Assert.Single (group);
		// This is Object's == operator, under which a destroyed piece compares equal to null.
		Assert.True (piece == null);
		Assert.False (head.isSplitted);
	}

	[Fact]
	public void HazardSplitCutsALoneTopIntoThreePieces ()
	{
		enemyController ai = Spawn ();
		ai.mass = 80;
		ai.splitPlayer (ai.gameObject);
		List<GameObject> group = GameManager.mee.enemyPlayerList [ai.playerIndex];
		Assert.Equal (3, group.Count);
		// 26 is 80 / 3 in integer division; the remainder of 2 is dropped.
		Assert.All (group, piece => Assert.Equal (26, piece.GetComponent<enemyController> ().mass));
		ai.mass = 20;
		ai.splitPlayer (ai.gameObject);
		Assert.Equal (3, group.Count);
		Assert.Equal (20, ai.mass);
	}

	[Fact]
	public void OnlineClientLeavesMassToTheMaster ()
	{
		// As a non-master online client, touching food must leave the mass unchanged.
		enemyController ai = Spawn (false, false);
		ai.mass = 40;
		ai.transform.position = away;
		ItemAt<foodPickUp> ("food", away);
		Engine.Run (0.02f);
		Assert.Equal (40, ai.mass);

		ai.mass = 250;
		ai.defalutScaleValue = 2f;
		ai.setPlayerValueMultiPlayer ();
		Assert.Equal (2f, ai.transform.localScale.x);
		Assert.Equal (0.04f, ai.speedValue, 4);

		enemyController other = Scene.SpawnAI ();
		other.mass = 300;
		ai.samePlayersCollisionResponse (other.gameObject);
		Assert.Equal (250, ai.mass);
		other.mass = 20;
		ai.samePlayersCollisionResponse (other.gameObject);
		// A mass-300 top leaves the mass at 250, while a mass-20 top adds 9, giving 259, and sends
		// the smaller one to reset.
		Assert.Equal (259, ai.mass);
		Assert.True (other.isMoveNReset);
	}

	[Fact]
	public void EscapedTargetIsSkippedInTheNextSearch ()
	{
		enemyController ai = Spawn ();
		ai.mass = 40;
		ai.transform.position = away;
		GameObject player = playerController.mee.gameObject;
		player.transform.position = away + new Vector3 (2f, 0f, 0f);
		GameObject food = ItemAt<foodPickUp> ("food", away + new Vector3 (-5f, 0f, 0f));
		ai.GetClosestObject ();
		Assert.Same (player, ai.nearEnemyObj);
		// After marking the current target as escaped, the next search must skip the player,
		// choose the food instead and clear the mark.
		ai.setForceEscapedObj ();
		ai.GetClosestObject ();
		Assert.Null (ai.nearEnemyObj);
		Assert.Same (food, ai.nearFoodObj);
		Assert.Null (ai.forceEscapedObj);
	}
}
