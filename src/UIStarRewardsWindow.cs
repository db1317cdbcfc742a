/*
 * Pop-up that lists the rewards for a star count and requests them on OK. Init fills both star
 * labels, adds one icon per reward with its count on the icon's second child, and keeps
 * selectStar. OnPuchOk blocks further UI events and then passes selectStar to
 * UIQuestManager.ApiGetStarRewards.
 */
using UnityEngine;
using System.Collections.Generic;

using static ApiDef;

public class UIStarRewardsWindow : SnkpPopWindow {

	[SerializeField] private GameObject _itemIconPref;
	[SerializeField] private UIGrid _grid;
	[SerializeField] private UILabel _starNumLabel_jp;
	[SerializeField] private UILabel _starNumLabel_en;

	private int _selectStar;

	//----------
	public void Init(int starNum, List<t_rewardData> rewards, int selectStar) {

		_starNumLabel_jp.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.QuestText1, starNum);
		_starNumLabel_en.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.QuestText2, starNum);

		UISprite sp;
		foreach (var reward in rewards) {
			sp = NGUITools.AddChild(_grid.gameObject, _itemIconPref).GetComponent<UISprite>();
			DataCommon.Data.SetIcon_Item (ref sp, reward.Item_id, reward.Item_type_id);
			sp.transform.GetChild(1).GetComponent<UILabel>().text = reward.Num.ToString();
		}

		_grid.Reposition ();
		_selectStar = selectStar;
	}
	
	public void OnPuchOk() {
		//--- イベント拒否
		_syvoraUIEventMgr.UIEventReject = true;
		StartCoroutine(GameObject.FindGameObjectWithTag("UIManager")
		               .GetComponent<UIQuestManager>().ApiGetStarRewards(_selectStar));	
	}

}
