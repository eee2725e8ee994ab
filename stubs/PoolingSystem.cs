// Stand-in for the pooling asset, which no registry serves: handing an object back to its pool
// deactivates it, ready for reuse.
using UnityEngine;

public static class PoolingSystemExtensions
{
	public static void DestroyAPS (this GameObject obj)
	{
		obj.SetActive (false);
	}
}
