/*
 * Manages the home dock: the campaign button's lock state and the notification dots for presents,
 * missions and campaigns, plus an overall dot when any of them is on. Awake computes both once.
 * RenewDocks, found through the UIMenuDock tag, recomputes them after data changes, and
 * RewardsRenew fetches rewards first and then calls it. Button handlers check the shared UI event
 * manager before opening the present box or leaving for the mission or campaign scene.
 */
using UnityEngine;
using System.Collections;

public class UIMenuDock : MonoBehaviour {

	#region SerializeField
	[SerializeField]
	private GameObject _akapotiObj_All;
	[SerializeField]
	private GameObject _akapotiObj_Present;
	[SerializeField]
	private GameObject _akapotiObj_Mission;
	[SerializeField]
	private GameObject _akapotiObj_Campaign;

	[SerializeField]
	private LanritecUIButton _missionBtn;
	[SerializeField]
	private LanritecUIButton _campaignBtn;
	[SerializeField]
	private GameObject _campaignLock;

	[SerializeField]
	private GameObject _presentBoxWindowPref;
	
	#endregion SerializeField

	/// <summary>
	/// Visibility of _dockObj as last toggled; it starts false, so the first press activates it.
	/// </summary>
	private bool _isEnable ;
	[SerializeField]
	private GameObject _dockObj;

	/// <summary>
	/// 初期化
	/// </summary>
	void Awake ()
	{
		SetBtnsUnlock();
        UpdateUIAkapochi();
	}

	public void SetBtnsUnlock()
	{
		// The campaign button needs both at least one campaign and the campaign unlock flag; the
		// lock overlay is its inverse.
		if (DataCampaign.Data.CampaignList.Count > 0)
		{
			_campaignBtn.isEnabled = DataUserInfo.Data.UnlockFlag.campaign;
		}
		else
		{
			_campaignBtn.isEnabled = false;
		}
		_campaignLock.SetActive(!_campaignBtn.isEnabled);
	}

     private void UpdateUIAkapochi()
     {
         bool isDisplayPoti = false;

         { // プレゼントボックスの通知判定
             if (DataUserInfo.Data.Present.Count == 0)
             {
                _akapotiObj_Present.SetActive(false);
             }
             else
             {
                 _akapotiObj_Present.SetActive(true);
                 // The first child's label shows the number of pending presents.
                 _akapotiObj_Present.transform.GetChild(0).GetComponent<UILabel>().text = DataUserInfo.Data.Present.Count.ToString();
                 isDisplayPoti = true;
             }
         }

         { // ミッションの達成ポチ
             bool isActive = false;
             // The mission dot is only considered once the tutorial is cleared or has reached
             // Battle3rd; it then mirrors MissionPoti[0].
             if (DataUserInfo.Data.Tutorial.progress == Define.eTutorial.Clear || DataUserInfo.Data.Tutorial.progress >= Define.eTutorial.Battle3rd)
             {
                 isActive = DataMission.Data.MissionPoti[0];
             }
             _akapotiObj_Mission.SetActive(isActive);
             if (isActive)
             {
                 isDisplayPoti = true;
             }
         }

         {
             bool isActive = false;

             PlayerPrefsBitFlag pb = new PlayerPrefsBitFlag("CmpPoti");

             // キャンペーン列情報取得
             if (DataUserInfo.Data.UnlockFlag.campaign == true)
             {
                 // Stops at the first campaign that needs a dot. Type 1 campaigns use their own
                 // missionPoti flag, and any other type counts while its id's bit in the CmpPoti
                 // preferences is unset.
                 foreach (ApiDef.campaignData campaign in DataCampaign.Data.CampaignList)
                 {
                     if (campaign.type == 1)
                     {//ログボキャンペーン
                         isActive = campaign.missionPoti[(int)eLogInType.CampaignBoxGet];
                         if (isActive)
                         {
                             break;
                         }
                     }
                     else
                     {//それ以外（落ち物ゲーム完了）
                         int key = campaign.campaign_id;
                         if (!pb.GetBitFlag(key))
                         {// 完了
                             isActive = true;
                             break;
                         }
                     }
                 }
             }
             if (isActive)
             {
                 isDisplayPoti = true;
             }
             _akapotiObj_Campaign.SetActive(isActive);
         }

         // The overall dot is optional in the prefab.
         if (_akapotiObj_All != null) _akapotiObj_All.SetActive(isDisplayPoti);
     }

     public static void RenewDocks()
     {
         GameObject go = GameObject.FindGameObjectWithTag("UIMenuDock");
         if (go != null)
         {
             UIMenuDock dockObj = go.GetComponent<UIMenuDock>();
             if (dockObj!=null)
             {
                 dockObj.SetBtnsUnlock();
                 dockObj.UpdateUIAkapochi();
             }
         }
     }

	public void OnPushDockBtn()
	{
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false))
		{
			return;
		}
		_isEnable = !_isEnable;
		_dockObj.SetActive(_isEnable);
	}

	public void OnReleasePresent()
	{
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false))
		{
			return;
		}
		ShowPresentBox();
	}

    /// <summary>
    /// Has no event check of its own, so callers can open the box directly; it is added under the
    /// dock's parent.
    /// </summary>
    public void ShowPresentBox()
    {
        NGUITools.AddChild(transform.parent.gameObject, _presentBoxWindowPref);
    }

	public void OnReleaseMission()
	{
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false))
		{
			return;
		}
		GameManager.FinishGameState(GameManager.eDicideNextGameState.ToMission, new GameMgrSceneStack.SceneData(), false);
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002);
	}
	public void OnReleaseCampaign()
	{
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false))
		{
			return;
		}
		GameManager.FinishGameState(GameManager.eDicideNextGameState.ToCampaign, new GameMgrSceneStack.SceneData(), false);
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002);
	}
	public void OnReleaseLock()
	{
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false))
		{
			return;
		}
		// The balloon text depends on whether any campaign is running at all.
		if (DataCampaign.Data.CampaignList.Count == 0)
		{
			CommonDialogManager.Instance.ShowBalloonPopup(_campaignBtn.gameObject, Vector3.zero, "開催中のキャンペーンはありません", 1.5f);
		}
		else
		{
			CommonDialogManager.Instance.ShowBalloonPopup(_campaignBtn.gameObject, Vector3.zero, LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopTabText1, 3), 1.5f);
		}
	}

	public static IEnumerator RewardsRenew()
	{
		// The request runs as a coroutine on GameManager and must finish before the dock is
		// refreshed.
		yield return GameManager.Instance.StartCoroutine(HomePrePost.ApiRewardsGet());
		RenewDocks();
	}

}
