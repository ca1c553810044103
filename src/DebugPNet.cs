/*
 * Each GUI pass draws two debug labels: whether the Photon room is null, and the networking peer's
 * state.
 */
using ExitGames.Client.Photon;
using UnityEngine;

public class DebugPNet : MonoBehaviour
{


	void OnGUI()
	{
		var r=PhotonNetwork.room;
		GUILayout.Label("room is null?:"+(r==null));
		GUILayout.Label(string.Format("Net state:{0}",PhotonNetwork.networkingPeer.State));
	}
}
