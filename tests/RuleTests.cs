/*
 * Each test spawns an AI top through JobTests.Spawn and sets its mass directly. It then calls the
 * scale, speed, split or move method and checks the resulting fields, or the group list that
 * GameManager.mee keeps under the top's playerIndex.
 */
using UnityEngine;
using System.Collections.Generic;
using Xunit;

/// <summary>
/// The rules that the jobs rest on: scale and speed from mass, and when and how a top splits.
/// </summary>
public class RuleTests
{
	[Fact]
	public void ScaleIsContinuousAtTheBandEdgesAndCapped ()
	{
		enemyController ai = JobTests.Spawn ();
		// At each band edge, stepping mass from edge-1 to edge must grow the scale by more than
		// zero but at most scaleIncrementValue, so neighbouring bands join without a jump.
		foreach (int edge in new int[] { 50, 100, 200, 300 }) {
			ai.mass = edge - 1;
			ai.setScaleValue ();
			float below = ai.defalutScaleValue;
			ai.mass = edge;
			ai.setScaleValue ();
			Assert.InRange (ai.defalutScaleValue - below, 0.0001f, GameManager.mee.scaleIncrementValue);
		}
		ai.mass = 100000;
		ai.setScaleValue ();
		Assert.Equal (GameManager.mee.maxScaleValue, ai.transform.localScale.x);
	}

	[Fact]
	public void SpeedStepsDownEvery200MassAndIsClamped ()
	{
		enemyController ai = JobTests.Spawn ();
		int[] masses = { 199, 200, 400, 1000 };
		// Expected pairs: 199 gives 0.06, 200 gives 0.04, and 400 and 1000 both give 0.02,
		// compared to four decimals.
		float[] speeds = { 0.06f, 0.04f, 0.02f, 0.02f };
		for (int i = 0; i < masses.Length; i++) {
			ai.mass = masses [i];
			ai.setPlayerValueMultiPlayer ();
			Assert.Equal (speeds [i], ai.speedValue, 4);
		}
	}

	[Fact]
	public void OddMassSplitsIntoTwoHalvesRoundedDown ()
	{
		enemyController ai = JobTests.Spawn ();
		ai.mass = 61;
		ai.splitClick ();
		List<GameObject> group = GameManager.mee.enemyPlayerList [ai.playerIndex];
		Assert.Equal (2, group.Count);
		// A mass of 61 yields two pieces of 30 each, so the odd unit is dropped.
		Assert.All (group, piece => Assert.Equal (30, piece.GetComponent<enemyController> ().mass));
	}

	[Fact]
	public void AttackSplitOnlyForATargetUnderHalfTheMass ()
	{
		enemyController ai = JobTests.Spawn ();
		enemyController target = Scene.SpawnAI ();
		Engine.Run (0.02f);
		ai.mass = 41;
		ai.isReadyToSplit = true;
		ai.nearEnemyObj = target.gameObject;
		// The cases imply integer halving: 41/2 is 20, so a target of 20 must not trigger a split,
		// while 19 must.
		target.mass = 20;
		ai.moveEnemyPlayer ();
		Assert.Single (GameManager.mee.enemyPlayerList [ai.playerIndex]);
		target.mass = 19;
		ai.moveEnemyPlayer ();
		Assert.Equal (2, GameManager.mee.enemyPlayerList [ai.playerIndex].Count);
	}
}
