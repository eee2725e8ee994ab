// Stand-in for Photon PUN (classic API), which no registry serves. This process is the only
// client, so an RPC runs at once on the view's own object.
using System.Reflection;
using UnityEngine;

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView {
			get { return GetComponent<PhotonView> (); }
		}
	}
}

public enum PhotonTargets
{
	AllViaServer
}

public static class PhotonNetwork
{
	public static bool isMasterClient;
}

[System.AttributeUsage (System.AttributeTargets.Method)]
public class PunRPC : System.Attribute
{
}

public class PhotonView : Photon.MonoBehaviour
{
	public int viewID;

	// Calls the method of that name marked [PunRPC] on the behaviours of this view's object.
	public void RPC (string methodName, PhotonTargets target, params object[] parameters)
	{
		foreach (Component component in gameObject.components.ToArray ()) {
			MethodInfo method = component.GetType ().GetMethod (methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method != null && method.IsDefined (typeof (PunRPC))) {
				method.Invoke (component, BindingFlags.DoNotWrapExceptions, null, parameters, null);
			}
		}
	}
}
