using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// キャンペーン画面（Campaignステート）：開催中キャンペーンの報酬ミッション（UICampaign_RwOn）を管理するクラス
/// </summary>
public class UICampaignManager : MonoBehaviour
{
	/// <summary>キャンペーン確認済みフラグ（ホーム/メニュードックの赤ポチ判定と同じキー）</summary>
	public const string CMP_POTI_PREFSKEY = "CmpPoti";

	[SerializeField] private GameObject _contentPref;		// UICampaign_RwOn
	[SerializeField] private UIGrid _contentGrid;
	[SerializeField] private GameObject _receiveWindowPref;	// UIMissionReceiveWindow
	[SerializeField] private GameObject _noCampaignLabel;
	[SerializeField] private GameObject _root;

	private const string _tagLog = "UICampaignMgr";

	private bool _isLoaded = false;

	void Start()
	{
		StartCoroutine(CrInit());
	}

	void Update()
	{
		MetaSceneManager.SyvoraUIEvtMgr.UpdateCheckBackkey();
	}

	private IEnumerator CrInit()
	{
		MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
		Loading.StartConnecting();
		yield return GameManager.Instance.StartCoroutine(ApiCampaignTop());
		// キャンペーンの初回訪問を保存（ホームの誘導 9780 は次から出ない）
		if (DataUserInfo.Data.StartTutorialFlag.campaign)
			yield return GameManager.Instance.StartCoroutine(Api_23002_TutorialSave.CrApiComm_GeneralPurpose(8));
		Loading.FinishConnecting();
		MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;

		_isLoaded = true;
		UpdateList();
	}

	/// <summary>
	/// キャンペーン情報取得
	/// </summary>
	public static IEnumerator ApiCampaignTop()
	{
		IEnumerator cr = Api_22001_CampaignTop.CrApiComm();
		yield return GameManager.Instance.StartCoroutine(cr);
		LanritecApi.LanritecApiRes res = (LanritecApi.LanritecApiRes)cr.Current;

		switch (res.HandlingCode)
		{
		case 0:
			// キャンペーン情報反映済み
			yield break;
		default:
			LanritecDebug.LogError("APIのエラーハンドリングが無い", _tagLog);
			break;
		}
	}

	/// <summary>
	/// 購入などでミッション状況が変わったときの再取得（キャンペーン画面にいるとき）
	/// </summary>
	public static IEnumerator RenewMissions()
	{
		GameObject obj = GameObject.FindGameObjectWithTag("UIManager");
		if (obj == null)
			yield break;

		UICampaignManager mgr = obj.GetComponent<UICampaignManager>();
		if (mgr == null)
			yield break;

		yield return GameManager.Instance.StartCoroutine(ApiCampaignTop());
		mgr.UpdateList();
	}

	/// <summary>
	/// 一覧の作り直し：ミッション付きのキャンペーン(type 1)は報酬一覧を出し、それ以外は確認済みにする
	/// </summary>
	private void UpdateList()
	{
		if (!_isLoaded)
			return;

		foreach (Transform child in _contentGrid.transform)
		{
			Destroy(child.gameObject);
		}
		_contentGrid.transform.DetachChildren();

		PlayerPrefsBitFlag cpf = new PlayerPrefsBitFlag(CMP_POTI_PREFSKEY);
		bool seenChanged = false;
		int count = 0;
		foreach (ApiDef.campaignData campaign in DataCampaign.Data.CampaignList)
		{
			if (campaign.type == 1)
			{
				GameObject obj = NGUITools.AddChild(_contentGrid.gameObject, _contentPref);
				obj.GetComponent<UICampaign_RwOn>().Init(campaign, this);
				count++;
			}
			else if (!cpf.GetBitFlag(campaign.campaign_id))
			{
				cpf.SetBitFlag(campaign.campaign_id, true);
				seenChanged = true;
			}
		}
		if (seenChanged)
			cpf.SaveBitFlags();

		_contentGrid.Reposition();
		_noCampaignLabel.SetActive(count == 0);
	}

	/// <summary>
	/// 報酬受け取り
	/// </summary>
	public void ReceiveReward(int missionId)
	{
		StartCoroutine(ApiCampaignGet(missionId));
	}

	private IEnumerator ApiCampaignGet(int missionId)
	{
		MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
		Loading.StartConnecting();

		IEnumerator cr = Api_22002_CampaignGet.CrApiComm(missionId);
		yield return GameManager.Instance.StartCoroutine(cr);
		LanritecApi.LanritecApiRes res = (LanritecApi.LanritecApiRes)cr.Current;

		Loading.FinishConnecting();
		MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;

		switch (res.HandlingCode)
		{
		case 0:
			LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002);
			GameObject obj = NGUITools.AddChild(_root, _receiveWindowPref);
			obj.GetComponent<UIMissionReceiveWindow>().Init(DataCampaign.Data.ReceivePresents);
			UpdateList();
			break;
		default:
			LanritecDebug.LogError("APIのエラーハンドリングが無い", _tagLog);
			break;
		}
	}

	/// <summary>
	/// チャレンジ：ミッションの遷移先シーンへ
	/// </summary>
	public void ChallengeMission(ApiDef.m_sceneData mScene)
	{
		if (mScene == null || string.IsNullOrEmpty(mScene.scene))
			return;

		MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
		GameManager.FinishGameStateShortcut(new GameMgrSceneStack.SceneData(), false, mScene);
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002);
	}

	/// <summary>
	/// 戻る
	/// </summary>
	public void OnPushBack()
	{
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable())
			return;

		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002);
		GameManager.FinishGameState(GameManager.eDicideNextGameState.StackPop, null, true, null, false);
	}
}
