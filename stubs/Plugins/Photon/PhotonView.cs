// Stand-in for Photon PUN's PhotonView: keeps its view ID; RPC(name, targets, args) calls the [PunRPC] method of the
// components on this GameObject when the targets include this client (see PhotonNetwork).
using UnityEngine;

public class PhotonView : MonoBehaviour
{
	public int viewID;

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		PhotonNetwork.RPC(this, methodName, target, parameters);
	}
}
