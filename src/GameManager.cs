using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The arena, the tuning values and the lists that every top shares. The scene sets the
/// references.
/// </summary>
public class GameManager : MonoBehaviour
{
	public static GameManager mee;
	public static bool isOfflineMode;
	public static bool isForceOfflineMode;
	public static bool startWithBigSize;
	public int fidgetInitialSpeed = 300;
	public Sprite[] fidgetImgs;
	public GameObject AIPlayers_Parent;
	public GameObject AIPlayerPrefab;
	public GameObject foodType2Prefab;
	public List<GameObject> playersListLB = new List<GameObject> ();
	public List<int> AIPlayerIndexs = new List<int> ();
	public List<List<GameObject>> enemyPlayerList = new List<List<GameObject>> ();
	public int lastEnemyPlayerIndex = -1;
	public Vector3 Min = new Vector3 (-30f, -30f, 0f);
	public Vector3 Max = new Vector3 (30f, 30f, 0f);
	public float maxScaleValue = 3f;
	public float scaleIncrementValue = 0.02f;
	// A sprite index picks a name, so each list holds at least as many names as there are sprites.
	public string[] offlinePlayerNamesListNew = { "Blaze", "Comet", "Dizzy", "Echo", "Flash", "Gale", "Halo", "Ion" };
	public string[] onlinePlayerNamesListNew = { "Nova", "Orbit", "Pulse", "Quake", "Rumble", "Storm", "Twister", "Vortex" };
	public int splitActiveCount = 30;
	public int splitCombineCount = 50;
	public int dummyPlayerIndex;
	public GameObject[] dummyPlayers;

	void Awake ()
	{
		mee = this;
	}

	/// <summary>
	/// Drops food of the second type around an eaten top: three, and one more for every 10 mass.
	/// </summary>
	public void generateFoodForDie (GameObject obj)
	{
		int foodCount = 3 + obj.GetComponent<enemyController> ().mass / 10;
		for (int i = 0; i < foodCount; i++) {
			Vector3 offset = new Vector3 (Random.Range (-1f, 1f), Random.Range (-1f, 1f), 0f) * obj.transform.localScale.x;
			Instantiate (foodType2Prefab, obj.transform.position + offset, Quaternion.identity);
		}
	}
}
