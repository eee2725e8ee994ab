// Stand-in for the iTween animation library, which no registry serves: a fade ends at once.
using System.Collections;
using UnityEngine;

public class iTween
{
	// The arguments as name and value pairs.
	public static Hashtable Hash (params object[] args)
	{
		Hashtable table = new Hashtable ();
		for (int i = 0; i + 1 < args.Length; i += 2) {
			table [args [i]] = args [i + 1];
		}
		return table;
	}

	// Sets the alpha of the object's sprite colour to "alpha".
	public static void FadeTo (GameObject target, Hashtable args)
	{
		target.GetComponent<SpriteRenderer> ().color.a = System.Convert.ToSingle (args ["alpha"]);
	}
}
