using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// キャンペーン画面：ひとつのキャンペーンの報酬ミッション一覧（UICampaignItemを並べる）
/// </summary>
public class UICampaign_RwOn : MonoBehaviour
{
	[SerializeField] private GameObject _campaignItemPref;
	[SerializeField] private UIGrid _grid;
	[SerializeField] private UIScrollView _scroll;

	private UICampaignManager _mgr;
	private ApiDef.campaignData _campaign;

	public int CampaignID { get { return _campaign != null ? _campaign.campaign_id : 0; } }

	/// <summary>
	/// 初期化：キャンペーンのミッションを並べる（受取可能→挑戦中→達成済みの順）
	/// </summary>
	public void Init(ApiDef.campaignData campaign, UICampaignManager mgr)
	{
		_campaign = campaign;
		_mgr = mgr;

		foreach (Transform child in _grid.transform)
		{
			Destroy(child.gameObject);
		}
		_grid.transform.DetachChildren();

		if (_campaign.missions != null)
		{
			foreach (ApiDef.missionData dat in _campaign.missions)
			{
				GameObject obj = NGUITools.AddChild(_grid.gameObject, _campaignItemPref);
				obj.GetComponent<UICampaignItem>().Init(dat, this);
			}
		}

		_grid.onCustomSort = ItemSort;
		_grid.Reposition();
		if (_scroll != null)
			_scroll.ResetPosition();
	}

	private int ItemSort(Transform a, Transform b)
	{
		return a.GetComponent<UICampaignItem>().SortNum.CompareTo(b.GetComponent<UICampaignItem>().SortNum);
	}

	/// <summary>
	/// 報酬受け取り（UICampaignItemから）
	/// </summary>
	public void Receive(int missionId)
	{
		_mgr.ReceiveReward(missionId);
	}

	/// <summary>
	/// チャレンジ：ミッションの遷移先へ（UICampaignItemから）
	/// </summary>
	public void Challenge(ApiDef.m_sceneData scene)
	{
		_mgr.ChallengeMission(scene);
	}
}
