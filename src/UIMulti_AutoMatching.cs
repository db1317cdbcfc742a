/*
 * Watches a random-match search in progress. While not in a room, it polls every frame and
 * switches to the no-match panel once the search stops. Cancel also ends the search and shows
 * no-match.
 */
using UnityEngine;
using Def;
using static CharacterIllustration;
using static CharaAttribute;

/// <summary>
/// マルチ画面の自動マッチング画面.
/// </summary>
public class UIMulti_AutoMatching : UIMulti_ContentBase {

	public override void Init() {

	}

	void Update() {

		// Once a room has been joined, polling stops. Switching to the room view is left to other
		// code.
		if( PhotonNetwork.inRoom) {
			return;
		}

		if( !_mMgr.Ph_IsSerching()) {
			_window.UpdateContents(UIMultiWindow.eContent.GST_NoMatch, true);
		}
	}


	/// <summary>
	/// マッチングをキャンセルする.
	/// </summary>
	public void OnPushCancel() {
		if( !_window.SyvoraUIEvtMgr.IsUIEventAcceptable( true)) {
			return;
		}
		_mMgr.Ph_CancelRandomSearch();
		LanritecSndChannel.Instance.PlaySE( LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
		_window.UpdateContents(UIMultiWindow.eContent.GST_NoMatch, true);
	}

}
