/*
 * Runs one AI-controlled blob: it spawns at a free spot, hunts smaller players or food, grows from
 * pickups and kills, and splits into pieces that later merge back. Pieces that belong together
 * share one list in GameManager.mee.enemyPlayerList at index playerIndex. Entry 0 of that list
 * steers, while the other pieces copy its heading or drift back toward it. A piece moves through
 * splitCase values: 0 while flying out to splitTargetPos, 1 while being pulled back to the leader,
 * and 2 once it may hunt and collide. Respawn passes from fadeOutEnemy to resetEnemy to
 * generatePos, with Invoke timers handing over each step. Online, only the master client rolls
 * sprites and mass, and booster speed reaches the other clients by RPC.
 */
using UnityEngine;
using System.Collections.Generic;

public class enemyController : Photon.MonoBehaviour
{
	/// <summary>
	/// playerMask filters prey in GetClosestObject. onlyPlayerMask filters the spawn-clearance
	/// check in generatePos and the search in GetClosestObject2. foodMask filters the food search.
	/// </summary>
	public LayerMask playerMask;
	public LayerMask foodMask;
	public LayerMask onlyPlayerMask;
	/// <summary>
	/// Drives scale through setScaleValue, speed through setSpeedValue, and the mass label. Food
	/// adds 1 and kills add more.
	/// </summary>
	public int mass;
	public float speedValue;
	private float finalSpeed;
	/// <summary>
	/// defalutScaleValue is the uniform scale that Update re-applies every frame. setScaleValue
	/// rebuilds it from mass, starting at minScale for mass 0.
	/// </summary>
	public float defalutScaleValue, minScale, maxScale;
	/// <summary>
	/// Together with speedValue, maxSpeed sets how long a target is kept before removeNearObj drops
	/// it. For example, 5*6/0.06 gives 500 seconds.
	/// </summary>
	public float maxSpeed;
	public float minSpeed;
	/// <summary>
	/// The food search box side is enemyRegion times this value: 70 units at enemyRegion 10,
	/// against 12.5 for the prey box.
	/// </summary>
	private int foodRegionMultiplier = 7;
	/// <summary>
	/// Each instance sets this in Awake, so it holds whichever enemy woke last.
	/// </summary>
	public static enemyController mee;
	/// <summary>
	/// Incremented in Start only by the simulation owner, on a first spawn, when startWithBigSize
	/// is off.
	/// </summary>
	public static int enemyCount = -1;
	/// <summary>
	/// Spin speed of the child spinner. Boosters add 300 to 500, and FixedUpdate steps it back down
	/// once setFidgetToNormalSpeed is set.
	/// </summary>
	public int speedOfFidget;
	public bool setFidgetToNormalSpeed;
	public GameObject playerNameTxtObj;
	public GameObject playerMassTxtObj;
	public string playerName;
	public GameObject AICheckCollider;
	public GameObject playerNameParent;
	public GameObject dummyPlayerHead;
	public float distanceToSpitPlayer = 1f;
	/// <summary>
	/// The position a freshly split copy glides to while its splitCase is 0.
	/// </summary>
	public Vector3 splitTargetPos;
	/// <summary>
	/// resetEnemy sets this with a one-in-four chance.
	/// </summary>
	public bool isForceAttackPlayer;
	/// <summary>
	/// Sizes both search boxes in GetClosestObject. In offline modes generatePos sets it to 10, or
	/// to a random 10 to 14 when force-offline.
	/// </summary>
	public float enemyRegion = 10f;
	public bool isWithExtraSpeed;
	public GameObject playerQuad;

	/// <summary>
	/// Index of this piece's group in GameManager.mee.enemyPlayerList. Every piece split from one
	/// blob carries the same value.
	/// </summary>
	public int playerIndex;
	/// <summary>
	/// Bumps counted between a leader and a same-group piece. A piece merges into the leader once
	/// its count reaches splitCombineCount.
	/// </summary>
	public int collisionCount;
	public bool readyToCollide;
	public bool isDestoryed;
	public bool isSplitted;
	public bool isReadyToMove;
	/// <summary>
	/// Awake sets -1, which marks a blob not made by a split. setReadyToCollide moves it to 2.
	/// </summary>
	public int splitCase;
	public bool isReadyToSplit;
	/// <summary>
	/// True for pieces made by a split. fadeOutEnemy destroys these instead of respawning them. A
	/// piece clears the flag when it finds itself at entry 0 while in splitCase 1.
	/// </summary>
	public bool isDummyPlayer;
	/// <summary>
	/// True from fadeOutEnemy until resetEnemy. While it is set, FixedUpdate pulls the piece toward
	/// its eater instead of hunting.
	/// </summary>
	public bool isMoveNReset;
	GameObject targetObj;
	public bool isReadyToShoot = true;
	public LayerMask ristrictMask;
	/// <summary>
	/// Caps the recursive spot search in generatePos at 10 retries.
	/// </summary>
	int posCheckCount;
	public GameObject splittedPlayer;
	public GameObject nearEnemyObj;
	public GameObject nearFoodObj;
	/// <summary>
	/// An object the next search skips. Any new pick in a search clears it.
	/// </summary>
	public GameObject forceEscapedObj;
	public int fidgetIndex = -1;

	/// <summary>
	/// Stays true until the first resetEnemy, so a first spawn keeps the mass rolled in Start and
	/// later respawns roll 5 to 14.
	/// </summary>
	bool isFirstTimeScaleValue = true;
	void Awake ()
	{
		mee = this;
		isDestoryed = false;
		setFidgetToNormalSpeed = false;
		isReadyToSplit = false;
		isReadyToShoot = false;

		// The spinner is read from child 0 here and in later speed updates.
		speedOfFidget = GameManager.mee.fidgetInitialSpeed;
		transform.GetChild(0).gameObject.GetComponent<loopRotate> ().speed = speedOfFidget;
		// Offline, every instance rolls its own sprite. Online, only the master client rolls one,
		// so on other clients fidgetIndex stays -1 and the prefab sprite remains.
		if (GameManager.isOfflineMode||GameManager.isForceOfflineMode) {

			fidgetIndex = UnityEngine.Random.Range (0, GameManager.mee.fidgetImgs.Length);
			playerQuad.GetComponent<SpriteRenderer> ().sprite = GameManager.mee.fidgetImgs [fidgetIndex];
		} else {
			if (!GameManager.isOfflineMode && PhotonNetwork.isMasterClient) {

				fidgetIndex = UnityEngine.Random.Range (0, GameManager.mee.fidgetImgs.Length);
				playerQuad.GetComponent<SpriteRenderer> ().sprite = GameManager.mee.fidgetImgs [fidgetIndex];
			}
		}
		// Once the label is moved under the shared parent it no longer follows this transform, so
		// Update copies position and scale onto it each frame.
		playerNameParent.transform.SetParent (GameManager.mee.AIPlayers_Parent.transform);
		// Instantiate runs Awake at once but delays Start, so the split code's splitCase 0
		// overwrites this -1 before Start reads it.
		splitCase = -1;
	}

	void Start ()
	{
		
		defalutScaleValue = transform.localScale.x;
		// Only the simulation owner rolls mass and spawns. A split copy (splitCase 0) keeps the
		// mass its splitter gave it and skips resetEnemy.
		if (GameManager.isOfflineMode||PhotonNetwork.isMasterClient || GameManager.isForceOfflineMode) {

			// The int Random.Range leaves out its upper bound. The first mass is therefore 5 to 39
			// with startWithBigSize and 5 to 24 without it.
			if (isFirstTimeScaleValue && GameManager.startWithBigSize) {
				if (splitCase == -1) {
					mass = UnityEngine.Random.Range (5, 40);
				}
			} else {
				if (isFirstTimeScaleValue) {
					enemyCount = enemyCount + 1;
					if (splitCase == -1) {
						mass = UnityEngine.Random.Range (5, 25);
					}
				}
			}
			
			if (splitCase == -1) {
				resetEnemy ();
			}

		}
		// Added to the leaderboard list here and removed again in OnDestroy.
		GameManager.mee.playersListLB.Add (gameObject);
		AICheckCollider.transform.SetParent (GameManager.mee.AIPlayers_Parent.transform);
		// Splitting first becomes allowed after a random whole 20 to 39 seconds.
		float readyToSplitTime = UnityEngine.Random.Range (20, 40);
		Invoke ("setReadyToSplit", readyToSplitTime);
	}

	void OnDestroy ()
	{
		GameManager.mee.playersListLB.Remove (gameObject);
	}

	public void setPlayerMass ()
	{
		playerMassTxtObj.GetComponent<TextMesh> ().text = mass.ToString ();
	}

	public void setPlayerName ()
	{
		playerNameTxtObj.GetComponent<TextMesh> ().text = playerName;
	}

	void setReadyToCollide ()
	{
		readyToCollide = true;
		splitCase = 2;
	}

	void setStartReverseMove ()
	{
		splitCase = 1;
	}

	void setSpeedValue ()
	{
		// mass / 200 is integer division, so speed falls in steps. Mass 0 to 199 gives 0.06, 200
		// to 399 gives 0.04, and 400 or more gives 0.02 or less, which the clamp lifts to 0.02.
		speedValue = 0.06f - (mass / 200) * 0.02f;
		if (speedValue > 0.07f) {
			speedValue = 0.07f;
		} else if (speedValue < 0.02f) {
			speedValue = 0.02f;
		}
	}

	public void fadeOutEnemy (GameObject obj = null)
	{
		// With this circle collider off and isReadyToMove false, the piece stops colliding and
		// hunting for the 0.4 s fade.
		GetComponent<CircleCollider2D> ().enabled = false;
		isReadyToMove = false;
		iTween.FadeTo (playerQuad, iTween.Hash ("alpha", 0, "time", 0.4f));
		GameManager.mee.AIPlayerIndexs.Remove (fidgetIndex);
		targetObj = obj;
		if (targetObj != null) {
			playerNameParent.SetActive (false);
			// With an eater given, the name is hidden and the piece takes a z 0.5 below the
			// eater's. FixedUpdate then drags it toward that eater.
			gameObject.transform.position = new Vector3 (gameObject.transform.position.x, gameObject.transform.position.y, targetObj.transform.position.z - 0.5f);
		}
		// FixedUpdate follows the eater only inside its readyToCollide-and-splitCase-2 branch. The
		// split-piece path below forces both values so that branch runs.
		isMoveNReset = true;
		// Both leave their group list. A main piece respawns after the 0.5 s fade, and a split
		// piece is destroyed instead.
		if (!isDummyPlayer) {
			// CancelInvoke with no name drops every pending timer on this component, including
			// removeNearObj and setReadyToSplit, before resetEnemy is queued.
			CancelInvoke ();
			// An online client may hold it in no group yet.
			foreach (List<GameObject> group in GameManager.mee.enemyPlayerList) {
				group.Remove (gameObject);
			}

			Invoke ("resetEnemy", 0.5f);
			
		} else {
			readyToCollide = true;
			splitCase = 2;
			CancelInvoke ();
			GameManager.mee.enemyPlayerList [playerIndex].Remove (gameObject);
			Invoke ("destroyGameObject", 0.5f);
		}

	}

	void generatePos ()
	{
		// Tests a 20 by 15 box around a random point between Min and Max. If players are found, it
		// recurses, and after 10 retries the next point is used whether free or not.
		Vector3 pos = new Vector3 (Random.Range (GameManager.mee.Min.x, GameManager.mee.Max.x), Random.Range (GameManager.mee.Min.y, GameManager.mee.Max.y), 0f);
		Collider2D[] blockTrigger = Physics2D.OverlapBoxAll (pos, new Vector3 (20, 15, 0), 0f, onlyPlayerMask);

		if (blockTrigger.Length != 0 && posCheckCount < 10) {
			posCheckCount++;

			generatePos ();
		} else {
			
			// Mass label and scale come from the mass resetEnemy has just rolled.
			setScaleValue ();
			setPlayerMass ();
			gameObject.transform.localScale = Vector3.one* defalutScaleValue;
			gameObject.transform.localPosition = pos;
			finalSpeed = 100 / speedValue;
			setSpeedValue ();
			// Clears any target left over from the previous life.
			removeNearObj ();
			gameObject.SetActive (true);

			// Fades back in from the 0 alpha that fadeOutEnemy left.
			iTween.FadeTo (playerQuad, iTween.Hash ("alpha", 1, "time", 0.2f));

			if (!GameManager.isForceOfflineMode) {
				// The name is read at the current fidgetIndex before a new index is drawn, so the
				// new index is used on the next spawn.
				playerName = GameManager.mee.offlinePlayerNamesListNew [fidgetIndex];
				fidgetIndex = UnityEngine.Random.Range (0, GameManager.mee.offlinePlayerNamesListNew.Length);
			} else {
				playerName = GameManager.mee.onlinePlayerNamesListNew[fidgetIndex];
				fidgetIndex = UnityEngine.Random.Range (0, GameManager.mee.onlinePlayerNamesListNew.Length);


			}
			transform.GetChild (0).gameObject.GetComponent<SpriteRenderer> ().sprite = GameManager.mee.fidgetImgs [UnityEngine.Random.Range (0, GameManager.mee.fidgetImgs.Length)];  
			setPlayerName ();
			// enemyRegion changes only in the offline modes and keeps its last value online.
			if (GameManager.isOfflineMode&&!GameManager.isForceOfflineMode) {
				enemyRegion = 10;
			} else if (GameManager.isOfflineMode&&GameManager.isForceOfflineMode) {
				enemyRegion = UnityEngine.Random.Range (10, 15);
			}
			// Movement starts one second after placement. readyToCollide was already queued by
			// resetEnemy for 0.3 s.
			Invoke ("setReadyToMove", 1f);
		}

	}

	public void setPlayerIndex ()
	{
		bool isSetIndex = false;
		// Reuses the first empty group slot, so indices of groups that have died out are recycled.
		// With no empty slot, a new list is appended.
		for (int i = 0; i < GameManager.mee.enemyPlayerList.Count; i++) {
			if (GameManager.mee.enemyPlayerList [i].Count == 0) {
				playerIndex = i;
				isSetIndex = true;
				break;
			}
		}
		if (!isSetIndex) {
			// For the new index to address the list added next, lastEnemyPlayerIndex must equal
			// enemyPlayerList.Count - 1 beforehand.
			GameManager.mee.lastEnemyPlayerIndex++;
			playerIndex = GameManager.mee.lastEnemyPlayerIndex;
			GameManager.mee.enemyPlayerList.Add (new List<GameObject> ());
		}
	}

	public void resetEnemy ()
	{
		playerNameParent.SetActive (true);
		// Hunting waits until readyToCollide and splitCase 2 arrive 0.3 s later. generatePos
		// grants isReadyToMove after 1 s.
		Invoke ("setReadyToCollide", 0.3f);
		setPlayerIndex ();
		// When the slot was empty, this piece becomes entry 0 and so the group's leader.
		GameManager.mee.enemyPlayerList [playerIndex].Add (gameObject);
		CancelInvoke ("GetClosestObject2");
		GetComponent<CircleCollider2D> ().enabled = true;
		isMoveNReset = false;
		isReadyToMove = false;
		isSplitted = false;
		maxSpeed = 6f;
		minSpeed = 1f;
		minScale = 0.15f;
		maxScale = GameManager.mee.maxScaleValue;
		if (!isFirstTimeScaleValue) {
			mass = UnityEngine.Random.Range (5, 15);
		}
		isFirstTimeScaleValue = false;
	
		posCheckCount = 0;
		generatePos ();
		CancelInvoke ("setReadyToSplit");
		// The int range gives 0 to 3, so only 1 of the 4 values sets the flag.
		int attackEnemyRand = Random.Range (0, 4);
		if (attackEnemyRand == 1) {
			isForceAttackPlayer = true;
		} else {
			isForceAttackPlayer = false;
		}
	}

	void setReadyToMove ()
	{
		isReadyToMove = true;
	}

	/// <summary>
	/// Marks the current prey, or else the current food, to be skipped. GetClosestObject clears the
	/// mark once it picks something else.
	/// </summary>
	public void setForceEscapedObj ()
	{
		if (nearEnemyObj != null) {
			forceEscapedObj = nearEnemyObj;

		} else if (nearFoodObj != null) {
			forceEscapedObj = nearFoodObj;
		}
	}

	/// <summary>
	/// Emptying both targets makes FixedUpdate run a new search on its next step. FixedUpdate also
	/// invokes this as a timeout to drop stale targets.
	/// </summary>
	public void removeNearObj ()
	{
		CancelInvoke ("GetClosestObject2");
		nearEnemyObj = null;
		nearFoodObj = null;
	}

	void setReadyToSplit ()
	{
		isReadyToSplit = true;
	}

	public void splitClick ()
	{
		
		// The count is read once, so pieces appended by this loop are not split again in the same
		// call.
		int enemyPlayerCount = GameManager.mee.enemyPlayerList [playerIndex].Count;
		for (int i = 0; i < enemyPlayerCount; i++) {
			// The size test uses this piece's mass, while the halves come from each entry i.
			// Copies take the halved mass, so mass 50 at i 0 yields two 25s, and mass 51 yields
			// two 25s at i 0 but two 26s at i 1 or later.
			if (mass >= GameManager.mee.splitActiveCount) {
				int splitCountValue = 2;
				// A destroyed entry compares equal to null in Unity. When one is found, the whole
				// split is dropped and retried in 20 to 39 s.
				if (GameManager.mee.enemyPlayerList [playerIndex] [i] == null) {
					isReadyToSplit = false;
					float retryReadyToSplitTime = UnityEngine.Random.Range (20, 40);
					Invoke ("setReadyToSplit", retryReadyToSplitTime);
					return;
				}
				int newMassValue = GameManager.mee.enemyPlayerList [playerIndex] [i].GetComponent<enemyController> ().mass / splitCountValue;
				bool hasRemainder = GameManager.mee.enemyPlayerList [playerIndex] [i].GetComponent<enemyController> ().mass % splitCountValue != 0;
					
				if (!hasRemainder) {
					GetClosestObject (i, splitCountValue, newMassValue);
				} else {
					if (i < splitCountValue - 1) {
						GetClosestObject (i, splitCountValue, newMassValue);
					} else {
						GetClosestObject (i, splitCountValue, newMassValue + 1);
					}
				}


			}
		}
		// isSplitted stops moveEnemyPlayer from starting another split. destroyGameObject clears
		// it on the leader once only one piece is left.
		isReadyToSplit = false;
		float readyToSplitTime = UnityEngine.Random.Range (20, 40);
		Invoke ("setReadyToSplit", readyToSplitTime);

		isSplitted = true;
	}

	public void GetClosestObject (int index, int splitCountValue, int newMassValue, bool isFromCollider = false, GameObject existedGameObject = null, int existPlayerIndex = 0)
	{

		nearEnemyObj = null;
		// Random.Range with int bounds leaves out the upper bound, so randomDirection is 0 to 3
		// and the diagonal cases 4 to 7 are never picked.
		int randomDirection = UnityEngine.Random.Range (0, 4);
		// The target is the world position of the piece's dummyPlayerHead after its local x is set
		// to scale times distance. Distance is 20 for scale up to 1.2, 15 below 1.5 and 10
		// otherwise, so scale 1.0 gives local x 20.
		if (!isFromCollider) {
			int distance = UnityEngine.Random.Range (25, 35);
			if (GameManager.mee.enemyPlayerList [playerIndex] [index].transform.localScale.x <= 1.2f) {
				distance = 20;
			} else if (GameManager.mee.enemyPlayerList [playerIndex] [index].transform.localScale.x > 1.2f && GameManager.mee.enemyPlayerList [playerIndex] [index].transform.localScale.x < 1.5f) {
				distance = 15;
			} else {
				distance = 10;
			}
			GameManager.mee.enemyPlayerList [playerIndex] [index].GetComponent<enemyController> ().dummyPlayerHead.transform.localPosition = new Vector3 (GameManager.mee.enemyPlayerList [playerIndex] [index].transform.localScale.x * distance, 0, 0);
			splitPlayer (GameManager.mee.enemyPlayerList [playerIndex] [index].GetComponent<enemyController> ().dummyPlayerHead.transform.position, index, splitCountValue, newMassValue);
			
		} else if (isFromCollider) {
			// Distance is 15, 10 or 7 by the same scale bands, and one of four axis offsets is
			// chosen. splitPlayer doubles it, so scale 1.0 with direction 1 lands the copy 30
			// units to the right.
			int distance = UnityEngine.Random.Range (10, 20);
			if (GameManager.mee.enemyPlayerList [playerIndex] [existPlayerIndex].transform.localScale.x <= 1.2f) {
				distance = 15;
			} else if (GameManager.mee.enemyPlayerList [playerIndex] [existPlayerIndex].transform.localScale.x > 1.2f && GameManager.mee.enemyPlayerList [playerIndex] [existPlayerIndex].transform.localScale.x < 1.5f) {
				distance = 10;
			} else {
				distance = 7;
			}
			switch (randomDirection) {

			case 0:
				{
					splitPlayer (new Vector3 (-distance, 0, 0), index, splitCountValue, newMassValue, isFromCollider, existedGameObject, existPlayerIndex);
					break;
				}
			case 1:
				{
					splitPlayer (new Vector3 (distance, 0, 0), index, splitCountValue, newMassValue, isFromCollider, existedGameObject, existPlayerIndex);
					break;
				}
			case 2:
				{
					splitPlayer (new Vector3 (0, distance, 0), index, splitCountValue, newMassValue, isFromCollider, existedGameObject, existPlayerIndex);
					break;
				}
			case 3:
				{
					splitPlayer (new Vector3 (0, -distance, 0), index, splitCountValue, newMassValue, isFromCollider, existedGameObject, existPlayerIndex);
					break;
				}
			case 4:
				{
					splitPlayer (new Vector3 (-distance, -distance, 0), index, splitCountValue, newMassValue, isFromCollider, existedGameObject, existPlayerIndex);
					break;
				}
			case 5:
				{
					splitPlayer (new Vector3 (distance, -distance, 0), index, splitCountValue, newMassValue, isFromCollider, existedGameObject, existPlayerIndex);
					break;
				}
			case 6:
				{
					splitPlayer (new Vector3 (-distance, distance, 0), index, splitCountValue, newMassValue, isFromCollider, existedGameObject, existPlayerIndex);
					break;
				}
			case 7:
				{
					splitPlayer (new Vector3 (distance, distance, 0), index, splitCountValue, newMassValue, isFromCollider, existedGameObject, existPlayerIndex);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Shrinks piece index to newMassValue, then clones it with that same mass. The clone glides to
	/// pos in splitCase 0 and is pulled back after 1.3 s in splitCase 1.
	/// </summary>
	void splitPlayer (Vector3 pos, int index, int splitCountValue, int newMassValue)
	{
		GameManager.mee.enemyPlayerList [playerIndex] [index].GetComponent<enemyController> ().mass = newMassValue;
		GameManager.mee.enemyPlayerList [playerIndex] [index].GetComponent<enemyController> ().setPlayerMass ();
		GameManager.mee.enemyPlayerList [playerIndex] [index].GetComponent<enemyController> ().setScaleValue ();
		GameManager.mee.enemyPlayerList [playerIndex] [index].GetComponent<enemyController> ().setSpeedValue ();
		// This field holds only the most recent copy. The copy's Awake has already run, and its
		// Start runs later and sees splitCase 0.
		splittedPlayer = Instantiate (GameManager.mee.AIPlayerPrefab, GameManager.mee.enemyPlayerList [playerIndex] [index].transform.position, Quaternion.identity);
		splittedPlayer.transform.SetParent (GameManager.mee.AIPlayers_Parent.transform);
		// The quad and the label leave the copy's hierarchy, so Update and FixedUpdate move and
		// scale them by hand.
		splittedPlayer.GetComponent<enemyController> ().playerQuad.transform.SetParent (GameManager.mee.AIPlayers_Parent.transform);
		splittedPlayer.GetComponent<enemyController> ().isDummyPlayer = true;
		splittedPlayer.GetComponent<enemyController> ().playerNameParent.transform.SetParent (GameManager.mee.AIPlayers_Parent.transform);
		// Sprite and name come from entry 0 so every piece looks like the leader.
		splittedPlayer.GetComponent<enemyController> ().playerQuad.GetComponent<SpriteRenderer> ().sprite = GameManager.mee.enemyPlayerList [playerIndex] [0].GetComponent<enemyController> ().playerQuad.GetComponent<SpriteRenderer> ().sprite;
		splittedPlayer.GetComponent<enemyController> ().playerName = GameManager.mee.enemyPlayerList [playerIndex] [0].GetComponent<enemyController> ().playerName;


		splittedPlayer.GetComponent<enemyController> ().playerIndex = GameManager.mee.enemyPlayerList [playerIndex] [index].GetComponent<enemyController> ().playerIndex;
		GameManager.mee.enemyPlayerList [playerIndex].Add (splittedPlayer);
		splittedPlayer.GetComponent<enemyController> ().splitTargetPos = pos;
		// With readyToCollide false, the copy stays out of hunting. It returns to splitCase 2 only
		// when the leader bumps it, or when it becomes entry 0 itself.
		splittedPlayer.GetComponent<enemyController> ().readyToCollide = false;
		splittedPlayer.GetComponent<enemyController> ().defalutScaleValue = GameManager.mee.enemyPlayerList [playerIndex] [index].GetComponent<enemyController> ().defalutScaleValue;
		splittedPlayer.GetComponent<enemyController> ().speedOfFidget = GameManager.mee.enemyPlayerList [playerIndex] [index].GetComponent<enemyController> ().speedOfFidget;
		splittedPlayer.GetComponent<enemyController> ().playerQuad.GetComponent<loopRotate> ().speed = splittedPlayer.GetComponent<enemyController> ().speedOfFidget;
		splittedPlayer.GetComponent<enemyController> ().mass = GameManager.mee.enemyPlayerList [playerIndex] [index].GetComponent<enemyController> ().mass;
		splittedPlayer.GetComponent<enemyController> ().minScale = 0.3f;
		splittedPlayer.GetComponent<enemyController> ().maxScale = GameManager.mee.maxScaleValue;

		splittedPlayer.GetComponent<enemyController> ().setPlayerMass ();
		splittedPlayer.GetComponent<enemyController> ().setScaleValue ();
		splittedPlayer.GetComponent<enemyController> ().setSpeedValue ();
		splittedPlayer.GetComponent<enemyController> ().CancelInvoke ("setReadyToCollide");
		splittedPlayer.GetComponent<enemyController> ().splitCase = 0;
		splittedPlayer.GetComponent<enemyController> ().Invoke ("setStartReverseMove", 1.3f);
	}

	/// <summary>
	/// Splits one given piece into mass/25 parts, with at most 4 once mass is above 100. Example:
	/// mass 80 gives 3 parts of 26. A mass under 25 gives zero parts, so the piece stays whole.
	/// </summary>
	public void splitPlayer (GameObject obj)
	{
		
		int enemyPlayerCount = GameManager.mee.enemyPlayerList [playerIndex].Count;
		for (int i = 0; i < enemyPlayerCount; i++) {
			// Finds obj in this group by instance id. If obj is not in the group, nothing happens.
			if (obj.GetInstanceID () == GameManager.mee.enemyPlayerList [playerIndex] [i].GetInstanceID ()) {
				int splitCountValue = 0;
				if (GameManager.mee.enemyPlayerList [playerIndex] [i].GetComponent<enemyController> ().mass <= 100) {
					splitCountValue = GameManager.mee.enemyPlayerList [playerIndex] [i].GetComponent<enemyController> ().mass / 25;
				} else {
					splitCountValue = 4;
				}
				if (splitCountValue == 0) {
					break;
				}

				int newMassValue = GameManager.mee.enemyPlayerList [playerIndex] [i].GetComponent<enemyController> ().mass / splitCountValue;
				// The last part gets the extra unit only when the mass does not divide evenly.
				bool hasRemainder = GameManager.mee.enemyPlayerList [playerIndex] [i].GetComponent<enemyController> ().mass % splitCountValue != 0;
				// Each j calls GetClosestObject with existPlayerIndex i. Only a j equal to i
				// resizes obj, and every other j spawns a copy. With obj at i 0 and mass 80, j 0
				// shrinks obj to 26 and j 1 and j 2 then copy that 26. If obj sits at an i not
				// below splitCountValue, obj keeps its mass.
				for (int j = 0; j < splitCountValue; j++) {
					if (!hasRemainder) {
						GetClosestObject (j, splitCountValue, newMassValue, true, GameManager.mee.enemyPlayerList [playerIndex] [i], i);
					} else {
						if (j < splitCountValue - 1) {
							GetClosestObject (j, splitCountValue, newMassValue, true, GameManager.mee.enemyPlayerList [playerIndex] [i], i);
						} else {
							GetClosestObject (j, splitCountValue, newMassValue + 1, true, GameManager.mee.enemyPlayerList [playerIndex] [i], i);
						}
					}
				}
				break;
			}
		}
	}

	void splitPlayer (Vector3 pos, int index, int splitCountValue, int newMassValue, bool isFromCollider, GameObject existedGameObject, int existPlayerIndex)
	{
		// The original is resized only when entry index is the very object being split. Every
		// other index creates a new piece instead.
		if (index < GameManager.mee.enemyPlayerList [playerIndex].Count && GameManager.mee.enemyPlayerList [playerIndex] [index].GetInstanceID () == existedGameObject.GetInstanceID ()) {

			GameManager.mee.enemyPlayerList [playerIndex] [index].GetComponent<enemyController> ().mass = newMassValue;
			GameManager.mee.enemyPlayerList [playerIndex] [index].GetComponent<enemyController> ().setPlayerMass ();
			GameManager.mee.enemyPlayerList [playerIndex] [index].GetComponent<enemyController> ().setScaleValue ();
			GameManager.mee.enemyPlayerList [playerIndex] [index].GetComponent<enemyController> ().setSpeedValue ();
		} else {
			// The offset from GetClosestObject is doubled, so (10,0,0) places the target 20 units
			// right of the original.
			Vector3 targetPos = GameManager.mee.enemyPlayerList [playerIndex] [existPlayerIndex].transform.position + pos * 2;
			GameObject splittedPlayer = Instantiate (GameManager.mee.AIPlayerPrefab, GameManager.mee.enemyPlayerList [playerIndex] [existPlayerIndex].transform.position, Quaternion.identity);
			splittedPlayer.transform.SetParent (GameManager.mee.AIPlayers_Parent.transform);
			splittedPlayer.GetComponent<enemyController> ().playerQuad.transform.SetParent (GameManager.mee.AIPlayers_Parent.transform);
			splittedPlayer.GetComponent<enemyController> ().isDummyPlayer = true;
			splittedPlayer.GetComponent<enemyController> ().playerNameParent.transform.SetParent (GameManager.mee.AIPlayers_Parent.transform);
			splittedPlayer.GetComponent<enemyController> ().playerQuad.GetComponent<SpriteRenderer> ().sprite = GameManager.mee.enemyPlayerList [playerIndex] [0].GetComponent<enemyController> ().playerQuad.GetComponent<SpriteRenderer> ().sprite;
			splittedPlayer.GetComponent<enemyController> ().playerName = GameManager.mee.enemyPlayerList [playerIndex] [0].GetComponent<enemyController> ().playerName;

			splittedPlayer.GetComponent<enemyController> ().playerIndex = GameManager.mee.enemyPlayerList [playerIndex] [existPlayerIndex].GetComponent<enemyController> ().playerIndex;
			GameManager.mee.enemyPlayerList [playerIndex].Add (splittedPlayer);
			splittedPlayer.GetComponent<enemyController> ().splitTargetPos = targetPos;
			splittedPlayer.GetComponent<enemyController> ().readyToCollide = false;
			splittedPlayer.GetComponent<enemyController> ().defalutScaleValue = GameManager.mee.enemyPlayerList [playerIndex] [existPlayerIndex].GetComponent<enemyController> ().defalutScaleValue;
			splittedPlayer.GetComponent<enemyController> ().speedOfFidget = GameManager.mee.enemyPlayerList [playerIndex] [existPlayerIndex].GetComponent<enemyController> ().speedOfFidget;
			splittedPlayer.GetComponent<enemyController> ().playerQuad.GetComponent<loopRotate> ().speed = splittedPlayer.GetComponent<enemyController> ().speedOfFidget;
			// A copy takes the current mass of the piece at existPlayerIndex rather than
			// newMassValue. Its mass therefore depends on whether that piece was resized earlier
			// in the loop.
			splittedPlayer.GetComponent<enemyController> ().mass = GameManager.mee.enemyPlayerList [playerIndex] [existPlayerIndex].GetComponent<enemyController> ().mass;
			splittedPlayer.GetComponent<enemyController> ().minScale = 0.3f;
			splittedPlayer.GetComponent<enemyController> ().maxScale = GameManager.mee.maxScaleValue;
		
			splittedPlayer.GetComponent<enemyController> ().setPlayerMass ();
			splittedPlayer.GetComponent<enemyController> ().setScaleValue ();
			splittedPlayer.GetComponent<enemyController> ().setSpeedValue ();
			splittedPlayer.GetComponent<enemyController> ().CancelInvoke ("setReadyToCollide");
			splittedPlayer.GetComponent<enemyController> ().splitCase = 0;
			splittedPlayer.GetComponent<enemyController> ().Invoke ("setStartReverseMove", 1.3f);
		}

	}

	void Update ()
	{
		// destroyGameObject sets this flag just before Destroy, which only takes effect at the end
		// of the frame. The guard keeps this piece from touching its parts after they are queued
		// for removal.
		if (isDestoryed) {
			return;
		}
		playerQuad.transform.position = gameObject.transform.position;
		// Scale is rewritten from defalutScaleValue every frame. The detached quad, label and AI
		// collider are moved along by hand.
		transform.localScale = Vector3.one * defalutScaleValue;
		AICheckCollider.transform.position = gameObject.transform.position;
		playerNameParent.transform.localScale = gameObject.transform.localScale;
		playerNameParent.transform.position = gameObject.transform.position;
	}

	void FixedUpdate ()
	{

		if (isDestoryed) {
			return;
		}
		playerQuad.transform.localScale = gameObject.transform.localScale;
		// readyToCollide with splitCase 2 is normal life: hunt, or follow the eater while
		// isMoveNReset is set.
		if (readyToCollide && splitCase == 2) {

			if (!isMoveNReset) {
				// A new search runs only when both targets are empty. Each search re-queues
				// removeNearObj as a timeout, for example 5*6/0.04 = 750 s at speedValue 0.04.
				if (nearEnemyObj == null && nearFoodObj == null) {
					GetClosestObject ();
					CancelInvoke ("removeNearObj");
					Invoke ("removeNearObj", 5 * maxSpeed / speedValue);
				}
				{
					if (nearEnemyObj != null || nearFoodObj != null) {
						if (isReadyToMove) {
							// Only the group's entry 0 steers. Other pieces copy its rotation and
							// step speedValue along their own up vector.
							if (gameObject.GetInstanceID () == GameManager.mee.enemyPlayerList [playerIndex] [0].GetInstanceID ()) {
								
								moveEnemyPlayer ();
							} else {
									
								transform.eulerAngles = GameManager.mee.enemyPlayerList [playerIndex] [0].transform.eulerAngles;
								Vector3 fromToValue = transform.up * speedValue;
								gameObject.transform.position += fromToValue;
							}
						}
					}
				}
				// After a booster ends, spin drops by 10 each physics step until it is at or below
				// fidgetInitialSpeed. A +300 boost takes 30 steps.
				if (setFidgetToNormalSpeed) {
					if (speedOfFidget > GameManager.mee.fidgetInitialSpeed) {
						speedOfFidget = speedOfFidget - 10;
						transform.GetChild (0).gameObject.GetComponent<loopRotate> ().speed = speedOfFidget;
					}
				}
			} else {
				if (targetObj != null) {
					Vector3 targetedPos = targetObj.transform.position;
					// Lerp by deltaTime*6 closes about 12% of the gap each 0.02 s step. Scale
					// shrinks by 0.1 per step while x is positive.
					transform.position = Vector3.Lerp (transform.position, targetedPos, Time.deltaTime * 6);
					if (transform.localScale.x > 0) {
						transform.localScale = new Vector3 (transform.localScale.x - 0.1f, transform.localScale.y - 0.1f, transform.localScale.z);
					}
				}
			}
		} else if (splitCase == 0) {
			transform.localScale = Vector3.one * defalutScaleValue;
			// A fresh copy glides toward splitTargetPos at the same rate as above and keeps its
			// quad on it.
			transform.position = Vector3.Lerp (transform.position, splitTargetPos, Time.deltaTime * 6);
			playerQuad.transform.position = gameObject.transform.position;
		} else if (splitCase == 1) {
			transform.localScale = Vector3.one * defalutScaleValue;
			// splitCase 1 pulls the piece toward entry 0 at a third of that rate. A piece that has
			// itself become entry 0 turns into a normal hunter.
			transform.position = Vector3.Lerp (transform.position, GameManager.mee.enemyPlayerList [playerIndex] [0].transform.position, Time.deltaTime * 2f);
			if (gameObject.GetInstanceID () == GameManager.mee.enemyPlayerList [playerIndex] [0].GetInstanceID ()) {
				isDummyPlayer = false;
				splitCase = 2;
			}
		}
	}

	void OnDrawGizmos ()
	{
		Gizmos.color = new Color (1, 0, 0, 0.5f);
		Gizmos.DrawCube (transform.position, new Vector3 (10, 10, 10));
	}

	public void GetClosestObject ()
	{
	
		// The prey box side is 5*enemyRegion/4, which is 12.5 at enemyRegion 10. Only lighter
		// pieces within that distance are kept, and the nearest wins.
		Collider2D[] blockTrigger = Physics2D.OverlapBoxAll (gameObject.transform.position, new Vector3 (5f * enemyRegion / 4f, 5f * enemyRegion / 4f, 0), 0f, playerMask);
		float nearestValue = 5f * enemyRegion / 4f;
		nearEnemyObj = null;
		for (var i = 0; i < blockTrigger.Length; i++) {
			float blockMass = 0;
			if (blockTrigger [i].GetComponent<playerController> ()) {
				// A playerController hit is weighed by the static playerController.mee mass, not
				// by the hit object's own component.
				blockMass = playerController.mee.mass;
			} else if (blockTrigger [i].GetComponent<enemyController> ()) {
				blockMass = blockTrigger [i].GetComponent<enemyController> ().mass;

			}
			// Equal mass does not count as prey, so 20 against 20 is skipped.
			if (blockTrigger [i].gameObject != gameObject && mass > blockMass) {
			
				if (forceEscapedObj == null || blockTrigger [i].gameObject.GetInstanceID () != forceEscapedObj.GetInstanceID ()) {
					float distance = (gameObject.transform.position - blockTrigger [i].gameObject.transform.position).magnitude;
					if (distance < nearestValue) {
						nearEnemyObj = blockTrigger [i].transform.gameObject;
						forceEscapedObj = null;
						nearestValue = distance;
					}
				}
			}
		}
		if (nearEnemyObj == null) {
			// Food is searched only when no prey was found. A 360 degree box angle is the same as
			// no rotation.
			Collider2D[] foodTriggers = Physics2D.OverlapBoxAll (gameObject.transform.position, new Vector3 (enemyRegion * foodRegionMultiplier, enemyRegion * foodRegionMultiplier, enemyRegion * foodRegionMultiplier), 360, foodMask);
			float nearestFoodValue = enemyRegion * foodRegionMultiplier;
			nearFoodObj = null;
			for (var i = 0; i < foodTriggers.Length; i++) {

				float distance = (gameObject.transform.position - foodTriggers [i].gameObject.transform.position).magnitude;
				if (distance < nearestFoodValue) {
					
					if (forceEscapedObj == null || foodTriggers [i].gameObject.GetInstanceID () != forceEscapedObj.GetInstanceID ()) {
						
						nearFoodObj = foodTriggers [i].transform.gameObject;
						nearestFoodValue = distance;
						forceEscapedObj = null;
					}
				}
			}
		} else {
			// Here nearFoodObj is whatever an earlier search left. Splitting needs it set, plus
			// isReadyToSplit and mass above splitActiveCount.
			if (nearFoodObj != null && isReadyToSplit && mass > GameManager.mee.splitActiveCount) {
				splitClick ();
			}
		}	

	}

	public void GetClosestObject2 ()
	{

		// Uses onlyPlayerMask, and only playerController hits get a mass, so any other hit counts
		// as mass 0 and is prey. nearEnemyObj is not cleared first, so an earlier target stays
		// unless a nearer one is found.
		Collider2D[] blockTrigger = Physics2D.OverlapBoxAll (gameObject.transform.position, new Vector3 (5f * enemyRegion / 4f, 5f * enemyRegion / 4f, 0), 0f, onlyPlayerMask);

		float nearestValue = 5f * enemyRegion / 4f;
		for (var i = 0; i < blockTrigger.Length; i++) {
			float blockMass = 0;
			if (blockTrigger [i].GetComponent<playerController> ()) {
				blockMass = playerController.mee.mass;

			}
			if (blockTrigger [i].gameObject != gameObject && mass > blockMass) {
				if (forceEscapedObj == null || blockTrigger [i].gameObject.GetInstanceID () != forceEscapedObj.GetInstanceID ()) {
					float distance = (gameObject.transform.position - blockTrigger [i].gameObject.transform.position).magnitude;
					if (distance < nearestValue) {
						nearEnemyObj = blockTrigger [i].transform.gameObject;
						forceEscapedObj = null;
						nearestValue = distance;
					}
				}
			}
		}
	}

	public void moveEnemyPlayer ()
	{

		if (nearEnemyObj != null) {
			// Drops a target that has grown heavier than this piece. An "Enemy" tag is expected to
			// carry enemyController and a "Player" tag playerController.
			if (nearEnemyObj.tag == "Enemy" && nearEnemyObj.GetComponent<enemyController> ().mass > mass) {

				removeNearObj ();
			} else if (nearEnemyObj.tag == "Player" && nearEnemyObj.GetComponent<playerController> ().mass > mass) {
				removeNearObj ();
			} else {
				Vector3 nextPos = transform.position + ((nearEnemyObj.transform.position - transform.position).normalized) * speedValue;
				setAIRotation (nextPos);
			}
		} else if (nearFoodObj != null) {
			Vector3 nextPos = transform.position + ((nearFoodObj.transform.position - transform.position).normalized) * speedValue;
			setAIRotation (nextPos);
		} else {
			removeNearObj ();
		}
		// Another split needs all of the following: neither this piece nor the leader already
		// split, prey present, the split timer ready, mass above splitActiveCount, and prey
		// lighter than half this mass. With mass 60, prey must be 29 or less.
		if (!isSplitted && !GameManager.mee.enemyPlayerList [playerIndex] [0].GetComponent<enemyController> ().isSplitted && nearEnemyObj != null && isReadyToSplit && mass > GameManager.mee.splitActiveCount) {
			if (nearEnemyObj.GetComponent<playerController> () && mass / 2 > nearEnemyObj.GetComponent<playerController> ().mass) {
				splitClick ();
			} else if (nearEnemyObj.GetComponent<enemyController> () && mass / 2 > nearEnemyObj.GetComponent<enemyController> ().mass) {
				splitClick ();
			}
		} 
	}

	void setAIRotation (Vector3 targetPosition)
	{

		Vector2 dir = targetPosition - transform.position;
		// Vector2.Angle is unsigned, from 0 to 180, so the sign comes from whether the target lies
		// below.
		float directionSign = targetPosition.y < transform.position.y ? -1f : 1f;
		int angle = (int)(Vector2.Angle (Vector3.right, dir) * directionSign);
		if (angle < 0) {
			angle = 360 + angle;
		}
		// The angle is truncated to an int and moved into 0 to 359, then 270 is added so
		// transform.up faces the target. Straight up gives 90 + 270 = 360, and straight right
		// gives 270, where up points along +x.
		Vector3 rotationVal = new Vector3 (0, 0, angle + 90 + 180);
		transform.eulerAngles = rotationVal;
		Vector3 fromToValue = transform.up * speedValue;
		gameObject.transform.position += fromToValue;
	}

	public void setScaleValue ()
	{
		// Growth per mass unit slows by band, with the increment divided by 1, 3, 5, 7 and 9 above
		// 0, 50, 100, 200 and 300. Each band starts where the last one ended, so mass 120 gives
		// minScale + 50s + 50s/3 + 20s/5, with s being scaleIncrementValue.
		if (mass >= 300) {
			defalutScaleValue = minScale + 50f * GameManager.mee.scaleIncrementValue + (50f * GameManager.mee.scaleIncrementValue / 3f) + (100f * GameManager.mee.scaleIncrementValue / 5f) + (100f * GameManager.mee.scaleIncrementValue / 7f) + ((mass - 300) * GameManager.mee.scaleIncrementValue / 9f);

		} else if (mass >= 200) {
			defalutScaleValue = minScale + 50f * GameManager.mee.scaleIncrementValue + (50f * GameManager.mee.scaleIncrementValue / 3f) + (100f * GameManager.mee.scaleIncrementValue / 5f) + ((mass - 200) * GameManager.mee.scaleIncrementValue / 7f);

		} else if (mass >= 100) {
			defalutScaleValue = minScale + 50f * GameManager.mee.scaleIncrementValue + (50f * GameManager.mee.scaleIncrementValue / 3f) + ((mass - 100) * GameManager.mee.scaleIncrementValue / 5f);

		} else if (mass >= 50) {
			defalutScaleValue = minScale + 50f * GameManager.mee.scaleIncrementValue + ((mass - 50) * GameManager.mee.scaleIncrementValue / 3f);

		} else {
			defalutScaleValue = minScale + (mass) * GameManager.mee.scaleIncrementValue;
		}

		if (defalutScaleValue > GameManager.mee.maxScaleValue) {
			defalutScaleValue = GameManager.mee.maxScaleValue;
		}

		transform.localScale = Vector3.one * defalutScaleValue;
	}

	void collectSpeedBooster (GameObject obj)
	{
		// Offline, the boost and its 10 s timer apply locally. Online, every client hides the
		// booster, but only the master adds the boost and sends it to all clients through
		// BoosterPickup.
		if (GameManager.isOfflineMode || GameManager.isForceOfflineMode) {
			if (obj.tag == "SpeedBooster1") {
				speedOfFidget = speedOfFidget + 300;
			} else if (obj.tag == "SpeedBooster2") {
				speedOfFidget = speedOfFidget + 400;
			} else if (obj.tag == "SpeedBooster3") {
				speedOfFidget = speedOfFidget + 500;
			}
			transform.GetChild (0).gameObject.GetComponent<loopRotate> ().speed = speedOfFidget;
			obj.SetActive (false);
			CancelInvoke ("resetFidgetSpeed");
			setFidgetToNormalSpeed = false;
			// Each pickup restarts the 10 s timer, so stacked boosts add up and all end together.
			Invoke ("resetFidgetSpeed", 10);

			obj.GetComponent<SpeedBooster> ().pickedUp ();
		} else if (!GameManager.isOfflineMode) {
			obj.SetActive (false);
			if (PhotonNetwork.isMasterClient) {
				if (obj.tag == "SpeedBooster1") {
					speedOfFidget = speedOfFidget + 300;
				} else if (obj.tag == "SpeedBooster2") {
					speedOfFidget = speedOfFidget + 400;
				} else if (obj.tag == "SpeedBooster3") {
					speedOfFidget = speedOfFidget + 500;
				}
				photonView.RPC ("BoosterPickup", PhotonTargets.AllViaServer, gameObject.GetComponent<PhotonView> ().viewID, speedOfFidget);
				obj.GetComponent<SpeedBooster> ().pickedUp ();
			}
		}
	}

	[PunRPC]
	void BoosterPickup (int viewID, int speed)
	{
		// The RPC goes to all clients via the server, so the master's own speed is set again to
		// the same value.
		speedOfFidget = speed;
		transform.GetChild (0).gameObject.GetComponent<loopRotate> ().speed = speedOfFidget;
		CancelInvoke ("resetFidgetSpeed");
		setFidgetToNormalSpeed = false;
		Invoke ("resetFidgetSpeed", 10);
	}

	void collectCoin (GameObject obj)
	{
		// Offline, the coin's own pickedUp runs. Online, every client hides the coin but only the
		// master calls pickedUp.
		if (GameManager.isOfflineMode || GameManager.isForceOfflineMode) {
			obj.SetActive (false);
			obj.GetComponent<coinController> ().pickedUp ();
		} else if (!GameManager.isOfflineMode) {
			obj.SetActive (false);
			if (PhotonNetwork.isMasterClient) {
				obj.GetComponent<coinController> ().pickedUp ();
			}
		}
	}

	void OnTriggerEnter2D (Collider2D coll)
	{
		// Reaching the current food target empties both targets so the next FixedUpdate searches
		// again.
		if (coll.gameObject.tag == "food") {
			if (nearFoodObj != null && nearFoodObj.GetInstanceID () == coll.gameObject.GetInstanceID ()) {
				removeNearObj ();
			}
			changeScaleNSpeed (1, coll.gameObject);
		} else if (coll.gameObject.tag == "foodType2") {
			if (nearFoodObj != null && nearFoodObj.GetInstanceID () == coll.gameObject.GetInstanceID ()) {
				removeNearObj ();
			}
			changeScaleNSpeed (1, coll.gameObject);
		} else if (coll.gameObject.tag == "SpeedBooster1" || coll.gameObject.tag == "SpeedBooster2" || coll.gameObject.tag == "SpeedBooster3") {
			if (nearFoodObj != null && nearFoodObj.GetInstanceID () == coll.gameObject.GetInstanceID ()) {
				removeNearObj ();
			}
			collectSpeedBooster (coll.gameObject);
		} else if (coll.gameObject.tag == "coin") {
			if (nearFoodObj != null && nearFoodObj.GetInstanceID () == coll.gameObject.GetInstanceID ()) {
				removeNearObj ();
			}
			collectCoin (coll.gameObject);
		}
	}

	void OnTriggerStay2D (Collider2D coll)
	{

		// Repeats the Enter handling on every physics step while the overlap lasts.
		if (coll.gameObject.tag == "food") {
			if (nearFoodObj != null && nearFoodObj.GetInstanceID () == coll.gameObject.GetInstanceID ()) {
				removeNearObj ();
			}
			changeScaleNSpeed (1, coll.gameObject);
		} else if (coll.gameObject.tag == "foodType2") {
			if (nearFoodObj != null && nearFoodObj.GetInstanceID () == coll.gameObject.GetInstanceID ()) {
				removeNearObj ();
			}
			changeScaleNSpeed (1, coll.gameObject);
		} else if (coll.gameObject.tag == "SpeedBooster1" || coll.gameObject.tag == "SpeedBooster2" || coll.gameObject.tag == "SpeedBooster3") {
			if (nearFoodObj != null && nearFoodObj.GetInstanceID () == coll.gameObject.GetInstanceID ()) {
				removeNearObj ();
			}
			collectSpeedBooster (coll.gameObject);
		} else if (coll.gameObject.tag == "coin") {
			if (nearFoodObj != null && nearFoodObj.GetInstanceID () == coll.gameObject.GetInstanceID ()) {
				removeNearObj ();
			}	
			collectCoin (coll.gameObject);
		}
	}

	void OnCollisionEnter2D (Collision2D coll)
	{

		if (coll.gameObject.tag == "Enemy") {
			if (playerIndex == coll.gameObject.GetComponent<enemyController> ().playerIndex) {
				// Only the leader counts bumps with its own group. Both counters rise, and a
				// returning piece in splitCase 1 is released to hunt. With splitCombineCount 3,
				// the third counted bump merges the piece.
				if (!coll.gameObject.GetComponent<enemyController> ().isDestoryed && coll.gameObject.GetComponent<enemyController> ().collisionCount < GameManager.mee.splitCombineCount && gameObject.GetInstanceID () == GameManager.mee.enemyPlayerList [playerIndex] [0].GetInstanceID ()) {

					collisionCount++;
					coll.gameObject.GetComponent<enemyController> ().collisionCount++;
					if (coll.gameObject.GetComponent<enemyController> ().splitCase == 1 && GameManager.mee.enemyPlayerList [playerIndex].Count > 1 && gameObject.GetInstanceID () == GameManager.mee.enemyPlayerList [playerIndex] [0].GetInstanceID ()) {
						coll.gameObject.GetComponent<enemyController> ().splitCase = 2;
						coll.gameObject.GetComponent<enemyController> ().readyToCollide = true;
						coll.gameObject.GetComponent<enemyController> ().isReadyToMove = true;
					}
					if (coll.gameObject.GetComponent<enemyController> ().collisionCount >= GameManager.mee.splitCombineCount) {
						mass = mass + coll.gameObject.GetComponent<enemyController> ().mass;
						setPlayerMass ();
						setScaleValue ();
						// Removing the piece from the list before destroyGameObject lets its Count
						// == 1 check clear the leader's isSplitted when only the leader remains.
						GameManager.mee.enemyPlayerList [playerIndex].Remove (coll.gameObject);
						coll.gameObject.GetComponent<enemyController> ().destroyGameObject ();
						removeNearObj ();
						// Enter resets the leader's own count after a merge, but the Stay handler
						// leaves it as it is.
						collisionCount = 0;
					}
				}
			} else {
				// A piece from another group goes through the kill check with massValue 5, which
				// has an effect only offline.
				changeScaleNSpeed (5, coll.gameObject);

			}
		}

	}

	/// <summary>
	/// Callers remove the piece from its group list first. The quad, label and AI collider are
	/// destroyed separately because they are no longer children.
	/// </summary>
	public void destroyGameObject ()
	{
		CancelInvoke ("setStartReverseMove");
		CancelInvoke ("GetClosestObject2");
		CancelInvoke ("setReadyToCollide");
		CancelInvoke ();
		if (GameManager.mee.enemyPlayerList [playerIndex].Count == 1) {
			GameManager.mee.enemyPlayerList [playerIndex] [0].GetComponent<enemyController> ().isSplitted = false;
		}
		isDestoryed = true;
		Destroy (playerNameParent);
		Destroy (playerQuad);
		Destroy (AICheckCollider);
		Destroy (gameObject);
	}

	void OnCollisionStay2D (Collision2D coll)
	{
	
		// Same bump counting and merge as OnCollisionEnter2D, run on every physics step of
		// contact.
		if (coll.gameObject.tag == "Enemy" && playerIndex == coll.gameObject.GetComponent<enemyController> ().playerIndex && !coll.gameObject.GetComponent<enemyController> ().isDestoryed && coll.gameObject.GetComponent<enemyController> ().collisionCount < GameManager.mee.splitCombineCount && gameObject.GetInstanceID () == GameManager.mee.enemyPlayerList [playerIndex] [0].GetInstanceID ()) {

			collisionCount++;
			coll.gameObject.GetComponent<enemyController> ().collisionCount++;
			if (coll.gameObject.GetComponent<enemyController> ().splitCase == 1 && GameManager.mee.enemyPlayerList [playerIndex].Count > 1 && gameObject.GetInstanceID () == GameManager.mee.enemyPlayerList [playerIndex] [0].GetInstanceID ()) {
				coll.gameObject.GetComponent<enemyController> ().splitCase = 2;
				coll.gameObject.GetComponent<enemyController> ().readyToCollide = true;
				coll.gameObject.GetComponent<enemyController> ().isReadyToMove = true;
			}
			if (coll.gameObject.GetComponent<enemyController> ().collisionCount >= GameManager.mee.splitCombineCount) {
				mass = mass + coll.gameObject.GetComponent<enemyController> ().mass;
				setPlayerMass ();
				setScaleValue ();
				GameManager.mee.enemyPlayerList [playerIndex].Remove (coll.gameObject);
				coll.gameObject.GetComponent<enemyController> ().destroyGameObject ();
				removeNearObj ();
			}
		}
	}

	public void changeScaleNSpeed (int massValue, GameObject obj)
	{
		// Online this does nothing, so food and kills change no mass through this path.
		if (GameManager.isOfflineMode || GameManager.isForceOfflineMode) {
			setPlayerValues (massValue, obj);
		} 
	}

	void setFoodPickup (GameObject obj, Sprite spriteImg)
	{
		// Reuses the dummyPlayers pool round-robin: with 5 entries, index 4 wraps to 0. The chosen
		// entry shows the food sprite, is told to move to this piece, and is deactivated after 0.2
		// s.
		GameManager.mee.dummyPlayerIndex++;
		if (GameManager.mee.dummyPlayerIndex > (GameManager.mee.dummyPlayers.Length - 1)) {
			GameManager.mee.dummyPlayerIndex = 0;
		}
		GameManager.mee.dummyPlayers [GameManager.mee.dummyPlayerIndex].SetActive (true);
		GameManager.mee.dummyPlayers [GameManager.mee.dummyPlayerIndex].transform.localPosition = obj.transform.localPosition;
		GameManager.mee.dummyPlayers [GameManager.mee.dummyPlayerIndex].GetComponent<SpriteRenderer> ().sprite = spriteImg;
		GameManager.mee.dummyPlayers [GameManager.mee.dummyPlayerIndex].GetComponent<dummyPlayer> ().isMoveToPlayer = true;
		GameManager.mee.dummyPlayers [GameManager.mee.dummyPlayerIndex].GetComponent<dummyPlayer> ().targetPlayer = gameObject;

		GameManager.mee.dummyPlayers [GameManager.mee.dummyPlayerIndex].GetComponent<dummyPlayer> ().Invoke ("deActive", 0.2f);
	}

	public void samePlayersCollisionResponse (GameObject obj)
	{
		removeNearObj ();
		if (obj.GetComponent<enemyController> ().mass < mass) {
			// Kill gain is 5 plus a fifth of the victim's mass in integer division, so a victim of
			// 23 gives 5 + 4 = 9. Only a strictly lighter victim is eaten.
			int addScaleValue = 5 + obj.GetComponent<enemyController> ().mass / 5;
			mass = mass + addScaleValue;
			setPlayerMass ();
			setScaleValue ();
			transform.localScale = Vector3.one * defalutScaleValue;
			GameManager.mee.generateFoodForDie (obj);
			obj.GetComponent<enemyController> ().fadeOutEnemy (gameObject);
		}
		setSpeedValue ();
	}

	public void setPlayerValues (int massValue, GameObject obj)
	{
		// Plain food is returned through its own pickedUp, and foodType2 through the pooling
		// system's DestroyAPS.
		if (massValue == 1 && obj.tag == "food") {
			obj.SetActive (false);
			setFoodPickup (obj, obj.GetComponent<SpriteRenderer> ().sprite);
			mass = mass + massValue;
			setPlayerMass ();
			setScaleValue ();
			transform.localScale = Vector3.one * defalutScaleValue;
			obj.GetComponent<foodPickUp> ().pickedUp ();
		} else if (massValue == 1 && obj.tag == "foodType2") {
			obj.SetActive (false);
			setFoodPickup (obj, obj.GetComponent<SpriteRenderer> ().sprite);
			mass = mass + massValue;
			setPlayerMass ();
			setScaleValue ();
			transform.localScale = Vector3.one * defalutScaleValue;
			PoolingSystemExtensions.DestroyAPS (obj);
		} else if (massValue == 5) {
			removeNearObj ();
			if (obj.GetComponent<enemyController> ().mass < mass) {
				int addScaleValue = 5 + obj.GetComponent<enemyController> ().mass / 5;
				mass = mass + addScaleValue;
				setPlayerMass ();
				setScaleValue ();
				transform.localScale = Vector3.one * defalutScaleValue;
				GameManager.mee.generateFoodForDie (obj);
				obj.GetComponent<enemyController> ().fadeOutEnemy (gameObject);
			}
		}
		// Speed is recomputed in every case, including when nothing matched.
		setSpeedValue ();
	}

	public void setPlayerValueMultiPlayer ()
	{
		// Re-applies scale and recomputes speed from the current values without changing mass.
		transform.localScale = Vector3.one * defalutScaleValue;
		setSpeedValue ();
	}

	void resetFidgetSpeed ()
	{
		// Only sets the flag. FixedUpdate does the actual slowing.
		setFidgetToNormalSpeed = true;
	}

}
