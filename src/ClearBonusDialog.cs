/*
 * Popup dialog that fills its four labels with localized quest texts when the window initializes.
 * Each of its three button handlers only closes the window.
 */
using UnityEngine;

public class ClearBonusDialog : SnkpPopWindow
{
	[SerializeField]
	[Header("--- ローカライズ用 -------------")]
	private UILabel _serif;
	[SerializeField]
	private UILabel _desc;
	[SerializeField]
	private UILabel _spname;
	[SerializeField]
	private UILabel _spdesc;

	protected override void InitWindow()
	{
		_serif.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.QuestText22);
		_desc.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.QuestText19);
		_spname.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.QuestText20);
		_spdesc.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.QuestText21);
	}

	/// <summary>
	/// Overrides the base depth handling with an empty body, so addDepth has no effect on this
	/// dialog.
	/// </summary>
	protected override void SetDepth(int addDepth)
	{
	}

	public void PushRightt()
	{
		CloseWindow();
	}

	public void PushLeft()
	{
		CloseWindow();
	}

	public void PushClose()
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
