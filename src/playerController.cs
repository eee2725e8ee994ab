using UnityEngine;

/// <summary>
/// The human player's top; the AI tops read its mass.
/// </summary>
public class playerController : MonoBehaviour
{
	public static playerController mee;
	public int mass;

	void Awake ()
	{
		mee = this;
	}
}
