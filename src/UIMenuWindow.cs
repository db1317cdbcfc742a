/*
 * Popup that lists help or info entries as buttons and shows the chosen entry. InitWindow sets the
 * tab sprite and description from WindowType, then MakeBtns builds buttons from the localized
 * table LOC_TYPE[WindowType]. In that table an odd index holds a title and the next index holds
 * its body. Pressing a button looks up the body at index + 1: text starting with "http" opens in
 * the browser, and any other text is shown in the scrolling label.
 */
using System;
using UnityEngine;

/// <summary>
/// UIメニュー内のヘルプ・お知らせウインドウ
/// </summary>
public class UIMenuWindow : SnkpPopWindow
{
	[SerializeField]
	private UIPanel _btns;
	[SerializeField]
	private UIGrid _grid;
	[SerializeField]
	private UIScrollView _scroll;
	[SerializeField]
	private GameObject _btnPref;
	[SerializeField]
	private UIPanel _texts;
	[SerializeField]
	private UILabel _textLabel;
	[SerializeField]
	private UISprite _tabSpr;
	[SerializeField]
	private UILabel _descLabel;
	
	/// <summary>
	/// Cast to int to index LOC_TYPE, so Help = 0 and Info = 1 must stay in the array's order.
	/// </summary>
	public eType WindowType;
	
	private readonly string SPRNAME_HELP = "box_midashi_txt_help02";
	private readonly string SPRNAME_INFO = "box_midashi_txt_joho";
	private readonly eLocalizeText[] LOC_TYPE = 
	{
		eLocalizeText.LocMenuHelp,
		eLocalizeText.LocMenuInfo
	};
	

	protected override void InitWindow()
	{
		_transformPopwindow.gameObject.SetActive(true);
		switch (WindowType)
		{
		case eType.Help:
			_tabSpr.spriteName = SPRNAME_HELP;
			_descLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MenuText20);
			break;
		case eType.Info:
			_tabSpr.spriteName = SPRNAME_INFO;
			_descLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MenuText21);
			break;
		}
		
		MakeBtns();
	}
	
	private void MakeBtns()
	{
		// Starts at 1 and steps by 2, skipping index 0; with a count of 5, buttons are made for
		// titles 1 and 3, whose bodies are 2 and 4.
		for (int i = 1; i < LocalizeText.GetLocalizeTextCount(LOC_TYPE[(int)WindowType]); i += 2)
		{
			GameObject btn = NGUITools.AddChild(_grid.gameObject, _btnPref);
			btn.transform.GetChild(0).GetComponent<UILabel>().text = LocalizeText.GetLocalizeTextFormat(LOC_TYPE[(int)WindowType], i);
			// The title index is stored in the name and parsed back by OnPushBtn.
			btn.name = i.ToString();
			EventDelegate ED = new EventDelegate(this, "OnPushBtn");
			// Binds the button itself as OnPushBtn's argument, so one handler can tell which
			// button was pressed.
			ED.parameters[0].obj = btn;
			btn.GetComponent<LanritecUIButton>().onClick.Add(ED);
		}
	}
	
	public void OnPushBtn(GameObject btn)
	{
		if (!_syvoraUIEventMgr.IsUIEventAcceptable())
			return;
		
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002);
		
		int idx;
		if (int.TryParse(btn.name, out idx))
		{
			// Reads the body that follows the title index, e.g. button "3" shows entry 4.
			var text = LocalizeText.GetLocalizeTextFormat(LOC_TYPE[(int)WindowType], idx + 1);
			if (!text.StartsWith("http"))
			{
				_textLabel.text = text;
				_textLabel.alignment = NGUIText.Alignment.Left;
				// Scrolls back to the top so new text does not open at the old offset.
				_scroll.ResetPosition();
			}
			else
			{
				LanritecUtilSmallThings.BootBrowser(text);
			}
		}
		else
		{
			LanritecDebug.LogError("ID変換エラー:" + btn.name, "MenuWindow");
		}
	}
	
	protected override void SetDepth(int addDepth)
	{
		// Raises the popup widget and both panels by the same amount, keeping their relative
		// order.
		_transformPopwindow.GetComponent<UIWidget>().depth += addDepth;
		_texts.depth += addDepth;
		_btns.depth += addDepth;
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
	
	public enum eType
	{
		Help = 0,
		Info = 1
	};
}
