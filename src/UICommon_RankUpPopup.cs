/*
 * Builds the rank-up popup. Init picks which level-up record to read, then fills a grid with one
 * instantiated row per change, each row holding a caption label and a before→after label. A rank
 * row is always added. Stamina and max stamina rows appear only when the value changed, and one
 * row is added for each unlocked quest of type 2. The back key, OK and cancel all close the
 * window.
 */
using UnityEngine;

/// <summary>
/// ランクアッププレハブ
/// </summary>
public class UICommon_RankUpPopup : SnkpPopWindow
{

	[SerializeField]
	private UILabel _rankLabel;
	[SerializeField]
	private GameObject _item;
	[SerializeField]
	private GameObject _grid;

    public enum Type
    {
        BATTLE,
        SWEEP,
        PRESENT,
    }

	/// <summary>
	/// The back key is handled exactly like the OK button.
	/// </summary>
	protected override void OnPushBackKey()
	{
		PushOK();
	}

	protected override void InitWindow()
	{
		// 画面を出す。
		_transformPopwindow.gameObject.SetActive(true);

	}


    /// <summary>
    /// Type selects the data source: BATTLE reads the battle-end result, SWEEP the raid result, and
    /// anything else, PRESENT included, the user info record.
    /// </summary>
    public void Init(Type type, int stamina = 0)
    {
        LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_019, LanritecSndGroup.eSubGroup.Non);
        ApiDef.user_levelup_dataData data = null;
        if (type == Type.BATTLE)
        {
            data = DataBattle.BattleEnd.user_levelup;
        }
        else if (type == Type.SWEEP)
        {
            data = DataBattle.BattleRaid.user_levelup;
        }
        else
        {
            data = DataUserInfo.Data.user_levelup;
        }

        // ランク表示.
        GameObject child = NGUITools.AddChild(_grid, _item);
        child.transform.FindChild("Label").GetComponent<UILabel>().text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.RankUpText1);
        child.transform.FindChild("Label2").GetComponent<UILabel>().text = data.before_user_level + "→" + data.after_user_level;

        // Two-digit padding: rank 7 shows as 07, and rank 123 stays 123.
        _rankLabel.text = data.after_user_level.ToString("00");

        // スタミナ表示.
        int beforeNum = data.before_use_stamina;
        // Compares the stamina held before the level-up with the current user stamina, not with an
        // after-value from the record.
        int afterNum = DataUserInfo.Data.User.Stamina;
        if (beforeNum != afterNum)
        {
            child = NGUITools.AddChild(_grid, _item);
            child.transform.FindChild("Label").GetComponent<UILabel>().text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.RankUpText2);
            child.transform.FindChild("Label2").GetComponent<UILabel>().text = beforeNum + "→" + afterNum;
        }

        // 最大スタミナ表示.
        beforeNum = data.before_max_stamina;
        afterNum = data.after_max_stamina;
        if (beforeNum != afterNum)
        {
            child = NGUITools.AddChild(_grid, _item);
            child.transform.FindChild("Label").GetComponent<UILabel>().text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.RankUpText3); ;
            child.transform.FindChild("Label2").GetComponent<UILabel>().text = beforeNum + "→" + afterNum;
        }

        // クエスト開放表示。
        for (int i = 0; i < data.open_quest.Count; i++)
        {
            ApiDef.levelup_open_questData openlist = data.open_quest[i];

            // Adds one row per quest in a type-2 entry, and entries of any other type add no rows;
            // for example, a type-2 entry listing three quests adds three rows.
            for (int j = 0; j < openlist.quest_list.Count; j++)
            {
                if (openlist.quest_type == 2)
                {
                    child = NGUITools.AddChild(_grid, _item);
                    child.transform.FindChild("Label").GetComponent<UILabel>().text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.RankUpText5);
                    child.transform.FindChild("Label2").GetComponent<UILabel>().text = LocalizeText.GetLocalizeText(eLocalizeText.LocQuest, openlist.quest_list[j].group_id) + " " + LocalizeText.GetLocalizeText(eLocalizeText.LocDifficulty, openlist.quest_list[j].difficulty_id);
                }
            }

        }

        //デリゲートボタンが同一IDで多重起動されている場合がある。
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
    }

	protected override void SetDepth(int addDepth)
	{
		// Shifts the root widget and the scroll view's panel by the same amount so their relative
		// order is kept.
		_transformPopwindow.GetComponent<UIWidget>().depth += addDepth;
		_transformPopwindow.FindChild("Contents/Scroll View").GetComponent<UIPanel>().depth += addDepth;
	}

	public void PushOK()
	{
		CloseWindow();

	}

	public void PushCancel()
	{
		CloseWindow();

	}

	public void OnFinishedPopup()
	{
	}

	public void OnFinishedPopdown()
	{
	}

}
