/*
 * Builds the reward-box rows of a raid sweep result screen from DataBattle.BattleRaid and opens
 * them on request. SetUp fills one row per raid round and SetUpBonus fills the bonus row. Both
 * create copies of _boxPref under _grid, keep each box in _boxList and return a height the caller
 * can use to lay the rows out. BoxOpen and BoxOpenInstant then start the animation of the stored
 * boxes once, guarded by is_end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EnemySweeper : MonoBehaviour
{
	public float SetUp(int idx)
	{
		this._boxList = new List<BoxOpen>();
		// The title shows idx + 1, so round index 0 is displayed as 1.
		this._titleLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.QuestText8, new object[]
		{
			idx + 1
		});
		for (int i = 0; i < DataBattle.BattleRaid.raid_reward[idx].reward_list.Count; i++)
		{
			ApiDef.t_battle_clear_rewardData rewardData = DataBattle.BattleRaid.raid_reward[idx].reward_list[i];
			GameObject obj = NGUITools.AddChild(this._grid.gameObject, this._boxPref.gameObject);
			UISprite itemSprite = obj.GetComponent<BoxOpen>().GetItemSprite();
			DataCommon.Data.SetIcon_Item(ref itemSprite, rewardData.reward.Item_id, rewardData.reward.Item_type_id);
			obj.GetComponent<BoxOpen>().SetUp(itemSprite, rewardData.reward.Num.ToString(), ResultTresure.boxPrefixNames[rewardData.treasure_box_id], rewardData.reward.Item_type_id, rewardData.reward.Item_id, false, false);
			this._boxList.Add(obj.GetComponent<BoxOpen>());
		}
		this._grid.Reposition();
		// Adds 90 for each full grid line of rewards; with 7 rewards and maxPerLine 5, 7 / 5 is 1
		// in integer math, so the result is 270.
		return 180f + 90 * (DataBattle.BattleRaid.raid_reward[idx].reward_list.Count / this._grid.maxPerLine);
	}

	public float SetUpBonus()
	{
		// Setting is_end before any box exists makes later BoxOpen and BoxOpenInstant calls on
		// this instance return without animating the bonus boxes.
		this.is_end = true;
		this._boxList = new List<BoxOpen>();
		this._expLabel.text = "EXP+" + DataBattle.BattleRaid.user_levelup.add_user_exp;
		this._coinLabel.text = (DataBattle.BattleRaid.add_coin + DataBattle.BattleRaid.raid_add_coin).ToString();
		this._titleLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.QuestText9, new object[0]);
		if (1 <= DataBattle.BattleRaid.raid_bonus.Count)
		{
			for (int i = 0; i < DataBattle.BattleRaid.raid_bonus.Count; i++)
			{
				ApiDef.t_battle_clear_rewardData rewardData = DataBattle.BattleRaid.raid_bonus[i];
				GameObject obj = NGUITools.AddChild(this._grid.gameObject, this._boxPref.gameObject);
				UISprite itemSprite = obj.GetComponent<BoxOpen>().GetItemSprite();
				DataCommon.Data.SetIcon_Item(ref itemSprite, rewardData.reward.Item_id, rewardData.reward.Item_type_id);
				obj.GetComponent<BoxOpen>().SetUp(itemSprite, rewardData.reward.Num.ToString(), ResultTresure.boxPrefixNames[rewardData.treasure_box_id], rewardData.reward.Item_type_id, rewardData.reward.Item_id, true, false);
				this._boxList.Add(obj.GetComponent<BoxOpen>());
			}
		}
		else
		{
			// With no bonus rewards the title bar is hidden and the method still returns 280,
			// since 0 divided by maxPerLine is 0.
			this._titleBar.SetActive(false);
		}
		return 280f + 90 * (DataBattle.BattleRaid.raid_bonus.Count / this._grid.maxPerLine);
	}

	/// <summary>
	/// Runs its loop at most once per instance; _boxList must already exist, and it is only created
	/// in SetUp and SetUpBonus.
	/// </summary>
	public void BoxOpen()
	{
		if (!this.is_end)
		{
			this.is_end = true;
			for (int i = 0; i < this._boxList.Count; i++)
			{
				this._boxList[i].StartAnim();
			}
		}
	}

	public void BoxOpenInstant()
	{
		if (!this.is_end)
		{
			this.is_end = true;
			for (int i = 0; i < this._boxList.Count; i++)
			{
				this._boxList[i].StartAnimInstant();
			}
		}
	}

	[SerializeField]
	private UIGrid _grid;

	[SerializeField]
	private BoxOpen _boxPref;

	[SerializeField]
	private UILabel _expLabel;

	[SerializeField]
	private UILabel _coinLabel;

	[SerializeField]
	private UILabel _titleLabel;

	[SerializeField]
	private GameObject _titleBar;

	public UILabel LowStaminaLabel;

	private List<BoxOpen> _boxList;

	private GameObject _sweepAnim;

	/// <summary>
	/// Set by the first open call or by SetUpBonus, and never cleared in this class.
	/// </summary>
	private bool is_end;
}
