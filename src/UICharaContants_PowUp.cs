using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// キャラ強化：進化コンテンツ
/// 現在の進化段階を表示し、ボタンで進化APIを呼ぶ
/// </summary>
public class UICharaContants_PowUp : UICharaContants
{
	#region 変数
	[SerializeField] private UILabel _evolutionLabel;		// 現在の進化段階
	[SerializeField] private GameObject _execButton;	// 進化ボタン

	[Header("=========== チュートリアル ===========")]
	[SerializeField] private GameObject _objUIRoot;
	[SerializeField] private GameObject _pref9843;		// 進化ボタンへの誘導
	[SerializeField] private GameObject _pref9844;		// クエストへの誘導
	private bool _bootStory;
	#endregion

	#region メソッド
	public override void SetParam()
	{
		UpdateParam();
		if (DataUserInfo.Data.Tutorial.progress == Define.eTutorial.Evolution)
			StartCoroutine(CrTutorial(9843, _execButton, _pref9843));
	}

	/// <summary>
	/// チュートリアル：実行中のストーリーが終わるのを待ち、objを指すストーリーを始める
	/// </summary>
	private IEnumerator CrTutorial(int storyId, GameObject obj, GameObject pref)
	{
		if (_bootStory || StoryBase.StoryId == storyId)
			yield break;
		_bootStory = true;
		MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
		while (StoryBase.IsRunStory) { yield return null; }
		StoryBase.SetUIObjectParent(_objUIRoot);
		List<GameObject> enable = new List<GameObject>();
		enable.Add(obj);
		GameManager.Instance.StartCoroutine(StoryBase.CrStartStory(storyId, enable, obj, pref, null, false));
		MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
		_bootStory = false;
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
		if (!CanExec())
			return;
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true))
			return;
		StoryBase.Skip();
		StartCoroutine(CrApiExec(CrEvolution(Api_05003_CharEvolution.CrApiComm(_cMgr.CurrentTChar.Id))));
	}

	/// <summary>
	/// 進化API：チュートリアルの進化なら進捗を取り直し、完全終了フラグを立てる（クエスト画面が終了メッセージ9990を出す）
	/// メニューバーのクエストボタンへ誘導する（9844。MoveSceneはボタン名で遷移先を選ぶ）
	/// </summary>
	private IEnumerator CrEvolution(IEnumerator cr)
	{
		yield return GameManager.Instance.StartCoroutine(cr);
		if (((LanritecApi.LanritecApiRes)cr.Current).HandlingCode == 0 && DataUserInfo.Data.Tutorial.progress == Define.eTutorial.Evolution)
		{
			yield return GameManager.Instance.StartCoroutine(Api_23001_TutorialProgress.CrApiComm_GeneralPurpose(Define.eTutorial.GetProgress));
			DataUserInfo.Data.FinishTutorial = true;
			GameObject questBtn = System.Array.Find(GameObject.FindGameObjectWithTag("MenuBar").GetComponentsInChildren<UIButton>(true), b => b.name == "Quest").gameObject;
			yield return StartCoroutine(CrTutorial(9844, questBtn, _pref9844));
		}
		yield return cr.Current;
	}

	/// <summary>
	/// ダイヤで進化（ダイヤ進化ガイドポップアップから。ダイヤ所持数の確認は呼び出し側）
	/// </summary>
	public void StartCharPowUpByDia()
	{
		if (!CanExec())
			return;
		StartCoroutine(CrApiExec(Api_05008_CharEvolution_by_dia.CrApiComm(_cMgr.CurrentTChar.Id)));
	}
	#endregion
}
