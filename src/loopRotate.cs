using UnityEngine;

/// <summary>
/// Spins its object about z at speed degrees a second.
/// </summary>
public class loopRotate : MonoBehaviour
{
	public float speed;

	void Update ()
	{
		transform.eulerAngles = transform.eulerAngles + new Vector3 (0f, 0f, speed * Time.deltaTime);
	}
}
