using UnityEngine;
using System.Collections;

/// <summary>
/// キャラ強化：進化コンテンツ
/// 現在の進化段階を表示し、ボタンで進化APIを呼ぶ
/// </summary>
public class UICharaContants_PowUp : UICharaContants
{
	#region 変数
	[SerializeField] private UILabel _evolutionLabel;		// 現在の進化段階
	[SerializeField] private GameObject _execButton;	// 進化ボタン
	private bool _isConnecting = false;
	#endregion

	#region メソッド
	public override void SetParam()
	{
		UpdateParam();
	}

	public override void UpdateParam()
	{
		if (_cMgr == null || _cMgr.CurrentTChar == null)
			return;
		if (_evolutionLabel != null)
			_evolutionLabel.text = _cMgr.CurrentTChar.EvolutionId.ToString();
		if (_execButton != null)
			_execButton.SetActive(!_isConnecting);
	}

	/// <summary>
	/// [進化]ボタン
	/// </summary>
	public void OnPushExec()
	{
		if (_isConnecting || _cMgr == null || _cMgr.CurrentTChar == null)
			return;
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true))
			return;
		StartCoroutine(ApiExec(_cMgr.CurrentTChar.Id, false));
	}

	/// <summary>
	/// ダイヤで進化（ダイヤ進化ガイドポップアップから。ダイヤ所持数の確認は呼び出し側）
	/// </summary>
	public void StartCharPowUpByDia()
	{
		if (_isConnecting || _cMgr == null || _cMgr.CurrentTChar == null)
			return;
		StartCoroutine(ApiExec(_cMgr.CurrentTChar.Id, true));
	}

	/// <summary>
	/// API通信 進化
	/// </summary>
	private IEnumerator ApiExec(int tid, bool byDia)
	{
		_isConnecting = true;
		Loading.StartConnecting(false);
		MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
		IEnumerator cr = byDia ? Api_05008_CharEvolution_by_dia.CrApiComm(tid) : Api_05003_CharEvolution.CrApiComm(tid);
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
