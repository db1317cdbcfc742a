/*
 * Popup that announces a newly opened difficulty. Init shows the image and title for difficulty 1,
 * 2 or 3, and cancelling closes the window and sets a shared interrupt flag.
 */
using UnityEngine;

public class UIQuestDiffReleaseWindow : SnkpPopWindow
{
	protected override void InitWindow()
	{
		// Looks up the quest manager on the object tagged UIManager; if that object has no such
		// component, the error is logged and setup stops.
		this._questMgr = GameObject.FindWithTag("UIManager").GetComponent<UIQuestManager>();
		if (this._questMgr == null)
		{
			LanritecDebug.LogError("難易度ウィンドウ初期化失敗:" + base.gameObject.name, this._tagLog);
			return;
		}
	}

	public void Init(int diff)
	{
		this._ButtonLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.DiffOpenButton, new object[0]);
		this._DetailTextLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.DiffOpenExplain, new object[0]);
		// Any value other than 1 to 3 sets only the button and detail texts and leaves the images
		// and title as they were.
		if (diff == 1)
		{
			this._difficultObjs[0].SetActive(true);
			this._difficultObjs[1].SetActive(false);
			this._difficultObjs[2].SetActive(false);
			this._TitleTextLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.DiffOpen1, new object[0]);
		}
		else if (diff == 2)
		{
			this._difficultObjs[0].SetActive(false);
			this._difficultObjs[1].SetActive(true);
			this._difficultObjs[2].SetActive(false);
			this._TitleTextLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.DiffOpen2, new object[0]);
		}
		else if (diff == 3)
		{
			this._difficultObjs[0].SetActive(false);
			this._difficultObjs[1].SetActive(false);
			this._difficultObjs[2].SetActive(true);
			this._TitleTextLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.DiffOpen3, new object[0]);
		}
	}

	public void PushCancel()
	{
		this.CloseWindow();
		// The flag is set in shared DataCommon state after the window has been asked to close.
		DataCommon.Data.Common.is_interupt = true;
	}

	private UIQuestManager _questMgr;

	[SerializeField]
	private GameObject[] _difficultObjs;

	[SerializeField]
	private UILabel _TitleTextLabel;

	[SerializeField]
	private UILabel _DetailTextLabel;

	[SerializeField]
	private UILabel _ButtonLabel;

	private readonly string _tagLog = "UIQuestDiffReleaseWindow";
}
