using UnityEngine;

/// <summary>
/// バトルのコンティニューウィンドウ
/// 全滅時に表示し、コンティニュー（復活API）か撤退かを選ばせる
/// 選択結果はBattleManagerがState.ContinueModeでSelを見て処理する
/// </summary>
public class UIContinueWindow : SnkpPopWindow
{
	public enum eSelect
	{
		None,		// 未選択
		Continue,	// コンティニュー（復活APIの完了後にBattleManagerが設定する）
		Withdraw,	// 撤退
	}

	/// <summary>
	/// 選択結果
	/// </summary>
	public eSelect Sel = eSelect.None;

	/// <summary>
	/// 復活APIの通信待ち
	/// </summary>
	public bool is_wait = false;

	/// <summary>
	/// [コンティニュー]ボタン：復活APIを呼ぶ。完了するとBattleManagerがSelを設定して閉じる
	/// </summary>
	public void OnPushContinue()
	{
		if (is_wait || Sel != eSelect.None)
			return;
		if (_syvoraUIEventMgr != null && !_syvoraUIEventMgr.IsUIEventAcceptable(true))
			return;
		// ダイヤ不足：不足ダイアログを出す（撤退はプレイヤーが選ぶ）
		if (DataUserInfo.Data.GetDiaNum() < DataBattle.BattleStart.RevivalDiaNum)
		{
			CommonDialogManager.Instance.ShowShortageDialog(transform.parent.gameObject, DataBattle.BattleStart.RevivalDiaNum);
			return;
		}

		GameObject bmObj = GameObject.FindWithTag("BattleManager");
		BattleManager b_Mgr = (bmObj != null) ? bmObj.GetComponent<BattleManager>() : null;
		if (b_Mgr == null)
		{
			LanritecDebug.LogError("BattleManager取得失敗", "UIContinueWindow");
			return;
		}

		is_wait = true;
		b_Mgr.StartCoroutine(b_Mgr.BattleRevivalApiWait());
	}

	/// <summary>
	/// [撤退]ボタン
	/// </summary>
	public void OnPushWithdraw()
	{
		if (is_wait || Sel != eSelect.None)
			return;
		if (_syvoraUIEventMgr != null && !_syvoraUIEventMgr.IsUIEventAcceptable(true))
			return;

		Sel = eSelect.Withdraw;
		CloseWindow();
	}

	/// <summary>
	/// バックキーは撤退と同じにしない（誤操作防止）
	/// </summary>
	protected override void OnPushBackKey()
	{
	}
}
