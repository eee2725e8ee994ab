using UnityEngine;

/// <summary>
/// An item of the arena. Once picked up it is shown again at a random point inside the arena.
/// </summary>
public class foodPickUp : MonoBehaviour
{
	public void pickedUp ()
	{
		transform.position = new Vector3 (Random.Range (GameManager.mee.Min.x, GameManager.mee.Max.x), Random.Range (GameManager.mee.Min.y, GameManager.mee.Max.y), 0f);
		gameObject.SetActive (true);
	}
}
