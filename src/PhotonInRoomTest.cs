using UnityEngine;

public class PhotonInRoomTest : MonoBehaviour {
	/// <summary>
	/// Raises the photon serialize view event.
	/// </summary>
	/// <param name='stream'>
	/// Stream.
	/// </param>
	/// <param name='info'>
	/// Info.
	/// </param>
	void OnPhotonSerializeView (PhotonStream stream, PhotonMessageInfo info) {
		// The reading branch must take values in the order they are written: position first, then
		// rotation.
		if (stream.isWriting) {
			//自分のオブジェクトの時、データを送る
			stream.SendNext(transform.position);
			stream.SendNext(transform.rotation);
		} else {
			//他プレイヤーのオブジェクトの時、データを受け取る
			transform.position = (Vector3) stream.ReceiveNext();
			transform.localRotation = (Quaternion) stream.ReceiveNext();
		}

		Debug.Log("stream.isWriting is " + stream.isWriting);
	}

}
