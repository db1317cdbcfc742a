/*
 * Difficulty selection popup for the quest map. InitWindow locks the buttons whose common flag
 * marks them unavailable. A pressed button's name is parsed into the chosen difficulty, which
 * ChangeDifficult stores and passes to the quest manager before the window closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIQuestDiffChangeWindow : SnkpPopWindow
{
	protected override void InitWindow()
	{
		this._questMgr = GameObject.FindWithTag("UIManager").GetComponent<UIQuestManager>();
		if (this._questMgr == null)
		{
			LanritecDebug.LogError("難易度ウィンドウ初期化失敗:" + base.gameObject.name, this._tagLog);
			return;
		}
		List<ApiDef.flag_listData> clearCount = DataUserInfo.Data.CommonFlagList;
		for (int j = 0; j < this._difficultBtns.Length; j++)
		{
			this._difficultBtns[j].isEnabled = true;
		}
		// Button i is paired with CommonFlagList entry i, so the list must hold at least as many
		// entries as there are buttons. A button is locked only when that entry's flag_no is i + 1
		// and its value is 0 or 99.
		for (int i = 0; i < this._difficultBtns.Length; i++)
		{
			if ((clearCount[i].flag_no == i + 1 && clearCount[i].value == 0) || (clearCount[i].flag_no == i + 1 && clearCount[i].value == 99))
			{
				this._difficultBtns[i].transform.FindChild("RockKey").gameObject.SetActive(true);
				this._difficultBtns[i].isEnabled = false;
				this._difficultBtns[i].transform.GetChild(0).GetComponent<UILabel>().effectStyle = UILabel.Effect.None;
			}
		}
	}

	public void OnPushKeyButton(GameObject btn)
	{
		string message = string.Empty;
		// Any name other than Main_Expart and Main_Ultimate, including Main_Standard, shows an
		// empty message.
		switch (btn.name)
		{
		case "Main_Standard":
			message = string.Empty;
			break;
		case "Main_Expart":
			message = LocalizeText.GetLocalizeTextFormat(eLocTextNum.QuestText17, new object[0]);
			break;
		case "Main_Ultimate":
			message = LocalizeText.GetLocalizeTextFormat(eLocTextNum.QuestText18, new object[0]);
			break;
		}
		CommonDialogManager.Instance.ShowBalloonPopup(btn, Vector3.zero, message, 1.5f, NGUIText.Alignment.Center);
	}

	public void OnPushDifficultBtn(GameObject btn)
	{
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false))
		{
			return;
		}
		try
		{
			// The button name must spell a Define.eQuestDifficult member; a name that does not
			// parse throws, the error is logged and the window stays open.
			int toDff = (int)Enum.Parse(typeof(Define.eQuestDifficult), btn.name);
			this.ChangeDifficult(toDff);
			this.CloseWindow();
		}
		catch (Exception e)
		{
			LanritecDebug.LogError(e + "\n難易度変更失敗:" + btn.gameObject.name, this._tagLog);
		}
	}

	public void ChangeDifficult(int toDff)
	{
		// DifficultyId is 1-based, so difficulty 2 re-enables _difficultBtns[1].
		this._difficultBtns[DataCommon.Data.Quest.DifficultyId - 1].isEnabled = true;
		DataQuest.Data.StayDifficulty = toDff;
		this._questMgr.ChangeDifficult(toDff, DataQuest.Data.StayMap);
	}

	public void PushCancel()
	{
		this.CloseWindow();
	}

	private UIQuestManager _questMgr;

	[SerializeField]
	private LanritecUIButton[] _difficultBtns;

	private readonly string _tagLog = "UIQuestDiffChangeWindow";
}
