/*
 * Serves three waiting modes on one panel. UIMultiWindow sets Kinds before activating it, and
 * OnEnable stops any earlier coroutine before starting the one for the new mode.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// マルチロビーマッチング中の表示オブジェクト.
/// </summary>
public class UIMulti_Matching : UIMulti_ContentBase {
	
	[SerializeField] private UILabel 			_descLbl;
	[SerializeField] private GameObject			_closeBtnObj;

	public enum eKinds {
		Search,				//ルームを検索している.
		Ready,				//ゲストを待機中.
		GuestWait			//徐々にゲストが揃っていく.
	}
	public eKinds Kinds;


	Coroutine 	_crSearchWait;
	
	private void OnEnable() {
		if( _crSearchWait != null) {
			StopCoroutine(_crSearchWait);
		}
		switch( Kinds) {
		case eKinds.Search:
			_descLbl.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.MultiText43);//ルームを検索中.
			// Search waits 2 seconds, reloads the room list, then shows the room list or no-match
			// if it is null.
			_crSearchWait = StartCoroutine( CrSearchWait());
			break;
		case eKinds.Ready:
			_descLbl.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.MultiText44);//ゲストを待機中.
			// Ready closes the room to new entrants, waits 1 second and calls MultiStart, which
			// does nothing unless this client is master. GuestWait only changes the label and
			// hides the close button.
			_crSearchWait = StartCoroutine( CrBattleReady());
			_closeBtnObj.SetActive(false);
			break;
		case eKinds.GuestWait:
			_descLbl.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.MultiText44);//ゲストを待機中.
			_closeBtnObj.SetActive(false);
			break;
		}
	}

	public override void Init() {
	}

	void Update() {
	}
	
	private IEnumerator CrSearchWait() {

		yield return new WaitForSeconds(2f);
		_window.RoomList = _mMgr.Ph_ReloadRoomListWithID();
		if( _window.RoomList == null) {
			_window.UpdateContents(UIMultiWindow.eContent.GST_NoMatch, true);
		} else {
			_window.UpdateContents(UIMultiWindow.eContent.GST_Room, true);
		}
	}


	private IEnumerator CrBattleReady() {

		//ルームを閉じて、これ以上入室できないようにする.
		if( PhotonNetwork.room.open) {
			PhotonNetwork.room.open = false;
		}

		yield return new WaitForSeconds(1f);
		_window.MultiStart();

	}
}
