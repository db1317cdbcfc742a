using System.Collections;
using UnityEngine;

/// <summary>
/// キャラ強化：覚醒コンテンツ
/// 現在の覚醒段階を表示し、ボタンで覚醒APIを呼ぶ
/// </summary>
public class UICharaContants_Awake : UICharaContants
{
	#region 変数
	[SerializeField] private UILabel _awakeLabel;		// 現在の覚醒段階
	[SerializeField] private GameObject _execButton;	// 覚醒ボタン
	[SerializeField] private UIToggle _universalToggle;	// 汎用素材を使う
	[SerializeField] private GameObject _guidePopupPref;	// 覚醒ガイドポップアップ（UIChara_KakuseiGuidePopup）
	private const int AWAKE_TYPE = 1;	// 覚醒（2は奥義：UICharaContants_Ougi）
	#endregion

	#region メソッド
	public override void SetParam()
	{
		// 覚醒のチュートリアル（9710はCharaPrePostが読み込み済み）
		if (DataUserInfo.Data.StartTutorialFlag.awake)
			GameManager.Instance.StartCoroutine(CrTutorial9710());
		UpdateParam();
	}

	private IEnumerator CrTutorial9710()
	{
		yield return GameManager.Instance.StartCoroutine(Api_23002_TutorialSave.CrApiComm_GeneralPurpose(1));
		StoryBase.SetUIObjectParent(GameObject.FindGameObjectWithTag("UIRoot"));
		GameManager.Instance.StartCoroutine(StoryBase.CrStartStory(9710));
	}

	public override void UpdateParam()
	{
		if (_cMgr == null || _cMgr.CurrentTChar == null)
			return;
		if (_awakeLabel != null)
			_awakeLabel.text = _cMgr.CurrentTChar.AwakeId.ToString();
		if (_execButton != null)
			_execButton.SetActive(!_isConnecting);
	}

	/// <summary>
	/// [覚醒]ボタン：覚醒ガイドポップアップ（素材の所持数と使用数、覚醒後の戦闘力）を開く
	/// </summary>
	public void OnPushAwakeBtn()
	{
		if (!CanExec())
			return;
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true))
			return;
		NGUITools.AddChild(GameObject.FindGameObjectWithTag("UIRoot"), _guidePopupPref).GetComponent<UIChara_KakuseiGuidePopup>().Init();
	}

	/// <summary>
	/// 覚醒開始（覚醒ガイドポップアップの覚醒ボタンから呼ばれる）
	/// </summary>
	public void StartAwakeBtn()
	{
		if (!CanExec())
			return;
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true))
			return;
		int universal = (_universalToggle != null && _universalToggle.value) ? 1 : 0;
		StartCoroutine(CrApiExec(Api_05005_CharAwake.CrApiComm(_cMgr.CurrentTChar.Id, AWAKE_TYPE, universal)));
	}
	#endregion
}
