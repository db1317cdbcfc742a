using UnityEngine;
using System.Collections;

/// <summary>
/// キャラ強化パネル（UIChara_PowupPanel）の各コンテンツ（レベル・進化・スキル・奥義・覚醒）の元になるクラス
/// パネル、キャラ画面マネージャ、ダイアログの親、共通UIを子クラスに渡す
/// </summary>
public abstract class UICharaContants : MonoBehaviour
{
	#region 変数
	[SerializeField] private UIChara_PowupPanel _powupPanel;	// 未設定なら親から探す
	protected bool _isConnecting = false;	// 強化API通信中
	#endregion

	#region プロパティ
	/// <summary>
	/// 強化パネル
	/// </summary>
	protected UIChara_PowupPanel _pwPanel {
		get {
			if (_powupPanel == null) {
				_powupPanel = NGUITools.FindInParents<UIChara_PowupPanel>(gameObject);
			}
			return _powupPanel;
		}
	}
	/// <summary>
	/// キャラ画面マネージャ
	/// </summary>
	protected UICharaManager _cMgr {
		get { return (_pwPanel != null) ? _pwPanel.CharaManager : null; }
	}
	/// <summary>
	/// ダイアログ・演出を出す親
	/// </summary>
	protected GameObject _rootObj {
		get { return (_cMgr != null) ? _cMgr.RootObj : null; }
	}
	/// <summary>
	/// キャラ共通UI（レベル・経験値など）
	/// </summary>
	protected UIChara_CommonUIs _cmnUI {
		get { return (_pwPanel != null) ? _pwPanel._common : null; }
	}

	public UIChara_PowupPanel PwPanel { get { return _pwPanel; } }
	public UICharaManager CMgr { get { return _cMgr; } }
	#endregion

	#region メソッド
	/// <summary>
	/// 表示時の初期設定（コンテンツを開いた時）
	/// </summary>
	public abstract void SetParam();

	/// <summary>
	/// 表示更新（キャラデータ更新後）
	/// </summary>
	public abstract void UpdateParam();

	/// <summary>
	/// 強化APIを送れるか（通信中でなく、キャラを選んでいる）
	/// </summary>
	protected bool CanExec()
	{
		return !_isConnecting && _cMgr != null && _cMgr.CurrentTChar != null;
	}

	/// <summary>
	/// 強化API通信：成功ならキャラデータとパネルを更新、失敗ならエラーダイアログ
	/// </summary>
	protected IEnumerator CrApiExec(IEnumerator cr)
	{
		_isConnecting = true;
		Loading.StartConnecting(false);
		MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
		yield return GameManager.Instance.StartCoroutine(cr);
		LanritecApi.LanritecApiRes res = (LanritecApi.LanritecApiRes)cr.Current;
		Loading.FinishConnecting();
		MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
		_isConnecting = false;

		if (res.HandlingCode == 0)
		{
			// 正常
			LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_007, LanritecSndGroup.eSubGroup.Non);
			_cMgr.UpdateTCharaData();
			_pwPanel.UpdateParam();
			yield break;
		}

		yield return GameManager.Instance.StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_OK(
			_rootObj,
			CommonDialogManager.eTitleKind.Error,
			LocalizeText.GetLocalizeTextFormat(eLocTextNum.CommonErr1),
			true));
		UpdateParam();
	}
	#endregion
}
