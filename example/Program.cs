using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays about a minute of an offline arena with a few AI tops and prints, every few seconds,
/// each AI's name, mass and number of pieces.
/// </summary>
class Program
{
	static void Main ()
	{
		GameManager.isOfflineMode = true;
		Scene.Build ();
		List<enemyController> tops = new List<enemyController> ();
		for (int i = 0; i < 6; i++) {
			tops.Add (Scene.SpawnAI ());
		}
		for (int second = 5; second <= 60; second += 5) {
			Engine.Run (5f);
			System.Console.WriteLine ("t = " + second + " s");
			foreach (enemyController top in tops) {
				System.Console.WriteLine ("  " + top.playerName + ": mass " + top.mass + ", pieces " + GameManager.mee.enemyPlayerList [top.playerIndex].Count);
			}
		}
	}
}
