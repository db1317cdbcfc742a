using UnityEngine;

/// <summary>
/// バトルのポーズウィンドウ
/// BattleManagerが時間を止めて表示し、State.PauseでSelを見て処理する
/// </summary>
public class UIBattlePauseWindow : SnkpPopWindow
{
	public enum eSelect
	{
		None,		// 未選択
		Continue,	// バトルに戻る
		ToDangeon,	// ホームに戻る
		Withdraw,	// 撤退
	}

	/// <summary>
	/// 選択結果
	/// </summary>
	public eSelect Sel = eSelect.None;

	/// <summary>
	/// [続ける]ボタン
	/// </summary>
	public void OnPushContinue()
	{
		Select(eSelect.Continue);

		// ポーズ中に隠したドロップ演出を戻す
		GameObject[] dropObjs = GameObject.FindGameObjectsWithTag("DropObject");
		for (int i = 0; i < dropObjs.Length; i++)
		{
			Transform eff = dropObjs[i].transform.Find("Eff_energyball");
			if (eff != null)
				eff.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// [ホームへ]ボタン
	/// </summary>
	public void OnPushToDangeon()
	{
		Select(eSelect.ToDangeon);
	}

	/// <summary>
	/// [撤退]ボタン
	/// </summary>
	public void OnPushWithdraw()
	{
		Select(eSelect.Withdraw);
	}

	/// <summary>
	/// バックキーはバトルに戻る
	/// </summary>
	protected override void OnPushBackKey()
	{
		OnPushContinue();
	}

	private void Select(eSelect sel)
	{
		if (Sel != eSelect.None)
			return;
		if (_syvoraUIEventMgr != null && !_syvoraUIEventMgr.IsUIEventAcceptable(true))
			return;

		Sel = sel;
		// 止めていた時間を戻す
		if (LanritecTimeScale.Instance != null && LanritecTimeScale.Instance.IsPause())
			LanritecTimeScale.Instance.Resume();
		CloseWindow();
	}
}
