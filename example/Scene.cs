/*
 * Sets up a fresh offline arena and the template that AI tops are copied from. Build relies on
 * AddComponent waking a behaviour only while its object is active. The manager sets
 * GameManager.mee in its Awake before any item calls pickedUp. The AI template is switched off
 * before its components go on, so none of them wake until SpawnAI copies it, which means SpawnAI
 * needs Build to have run first.
 */
using UnityEngine;

/// <summary>
/// Builds the scene that the engine would load: the manager, the pickup-effect pool, the player,
/// the items and the AI prefab, kept inactive. Sprites are blank placeholders.
/// </summary>
public static class Scene
{
	public const int playerLayer = 8, enemyLayer = 9, foodLayer = 10;

	public static void Build ()
	{
		// Clearing first drops every object, pending Invoke and remembered contact of an earlier
		// build, so repeated builds do not pile up in the loop.
		Engine.Clear ();
		GameManager manager = new GameObject ("GameManager").AddComponent<GameManager> ();
		manager.AIPlayers_Parent = new GameObject ("AIPlayers");
		manager.fidgetImgs = new Sprite[] { new Sprite (), new Sprite (), new Sprite (), new Sprite () };
		manager.dummyPlayers = new GameObject[5];
		for (int i = 0; i < manager.dummyPlayers.Length; i++) {
			manager.dummyPlayers [i] = new GameObject ("pickupEffect");
			manager.dummyPlayers [i].AddComponent<SpriteRenderer> ();
			manager.dummyPlayers [i].AddComponent<dummyPlayer> ();
			// Each effect is woken while still active, then switched off so the loop skips it
			// until it is used.
			manager.dummyPlayers [i].SetActive (false);
		}

		GameObject player = new GameObject ("Player") { tag = "Player", layer = playerLayer };
		player.AddComponent<CircleCollider2D> ();
		player.AddComponent<playerController> ().mass = 15;

		for (int i = 0; i < 60; i++) {
			// pickedUp scatters the item to a random point between the manager's Min and Max and
			// switches it on.
			Item ("food").AddComponent<foodPickUp> ().pickedUp ();
		}
		for (int i = 1; i <= 3; i++) {
			Item ("SpeedBooster" + i).AddComponent<SpeedBooster> ().pickedUp ();
		}
		for (int i = 0; i < 5; i++) {
			Item ("coin").AddComponent<coinController> ().pickedUp ();
		}
		manager.foodType2Prefab = Item ("foodType2");
		manager.foodType2Prefab.SetActive (false);

		GameObject ai = new GameObject ("AIPlayer") { tag = "Enemy", layer = enemyLayer };
		// Switched off before any component is added, so neither this object nor its later
		// children wake; only the copies made by SpawnAI run Awake.
		ai.SetActive (false);
		ai.AddComponent<CircleCollider2D> ().radius = 1.25f;
		ai.AddComponent<PhotonView> ();
		enemyController controller = ai.AddComponent<enemyController> ();
		// Layers 8 and 9 give 256 | 512 = 768; the food mask is 1 << 10 = 1024 and the player-only
		// mask 256.
		controller.playerMask = (1 << playerLayer) | (1 << enemyLayer);
		controller.foodMask = 1 << foodLayer;
		controller.onlyPlayerMask = 1 << playerLayer;
		// The spinner is the first child, which the tests reach with GetChild(0).
		GameObject spinner = Child (ai, "spinner");
		spinner.AddComponent<SpriteRenderer> ();
		spinner.AddComponent<loopRotate> ();
		controller.playerQuad = Child (ai, "playerQuad");
		controller.playerQuad.AddComponent<SpriteRenderer> ();
		controller.playerQuad.AddComponent<loopRotate> ();
		controller.playerNameParent = Child (ai, "playerNameParent");
		controller.playerNameTxtObj = Child (controller.playerNameParent, "playerName");
		controller.playerNameTxtObj.AddComponent<TextMesh> ();
		controller.playerMassTxtObj = Child (controller.playerNameParent, "playerMass");
		controller.playerMassTxtObj.AddComponent<TextMesh> ();
		controller.AICheckCollider = Child (ai, "AICheckCollider");
		controller.dummyPlayerHead = Child (ai, "dummyPlayerHead");
		manager.AIPlayerPrefab = ai;
	}

	// An item on the food layer that the tops pass through.
	public static GameObject Item (string tag)
	{
		GameObject item = new GameObject (tag) { tag = tag, layer = foodLayer };
		item.AddComponent<SpriteRenderer> ().sprite = new Sprite ();
		item.AddComponent<CircleCollider2D> ().isTrigger = true;
		return item;
	}

	public static enemyController SpawnAI ()
	{
		// The copy is active and its behaviours are already awoken; Start only runs at the
		// beginning of the next Engine.Run step.
		return Object.Instantiate (GameManager.mee.AIPlayerPrefab, new Vector3 (0f, 0f, 0f), Quaternion.identity).GetComponent<enemyController> ();
	}

	static GameObject Child (GameObject parent, string name)
	{
		GameObject child = new GameObject (name);
		child.transform.SetParent (parent.transform);
		return child;
	}
}
