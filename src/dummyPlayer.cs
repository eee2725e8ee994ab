using UnityEngine;

/// <summary>
/// The pickup effect: a pooled sprite that flies from an eaten item to the top that ate it.
/// </summary>
public class dummyPlayer : MonoBehaviour
{
	public bool isMoveToPlayer;
	public GameObject targetPlayer;

	void Update ()
	{
		if (isMoveToPlayer) {
			transform.position = Vector3.Lerp (transform.position, targetPlayer.transform.position, Time.deltaTime * 10f);
		}
	}

	public void deActive ()
	{
		isMoveToPlayer = false;
		gameObject.SetActive (false);
	}
}
