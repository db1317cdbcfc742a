using UnityEngine;

/// <summary>
/// バトル続行不能エラーのウィンドウ（通信切断・データ不整合など）
/// BattleManager.BattleErrorが時間を止めて表示する。OKでバトルを終えてホームに戻る
/// </summary>
public class UIBattleErrorWindow : SnkpPopWindow
{
	private bool _isSelected = false;

	/// <summary>
	/// [OK]ボタン
	/// </summary>
	public void OnPushOK()
	{
		if (_isSelected)
			return;
		if (_syvoraUIEventMgr != null && !_syvoraUIEventMgr.IsUIEventAcceptable(true))
			return;
		_isSelected = true;

		GameObject bmObj = GameObject.FindWithTag("BattleManager");
		if (bmObj != null && bmObj.GetComponent<BattleManager>() != null)
			bmObj.GetComponent<BattleManager>().state = BattleManager.State.ErrorEnd;

		// 止めていた時間を戻す
		if (LanritecTimeScale.Instance != null && LanritecTimeScale.Instance.IsPause())
			LanritecTimeScale.Instance.Resume();

		CloseWindow();
		// ホームに戻る
		GameManager.FinishGameState(GameManager.eDicideNextGameState.ToHome, null, true);
	}

	/// <summary>
	/// バックキーもOKと同じ
	/// </summary>
	protected override void OnPushBackKey()
	{
		OnPushOK();
	}
}
