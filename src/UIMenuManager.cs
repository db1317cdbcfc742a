/*
 * Drives the menu screen by showing exactly one of three panels: the main menu, take-over and pass
 * issuance. Start fills the localized button labels and the user ID, then forces the main menu
 * panel. The back key, polled in Update, and the close button both go through PushClose, which
 * steps back one level. Pass issuance goes back to take-over, take-over goes back to the main
 * menu, and the main menu finishes the game state. _currentContent is the state that ChangeContent
 * writes and PushClose reads.
 */
using UnityEngine;

/// <summary>
/// UI menu manager.
/// </summary>
public class UIMenuManager : MonoBehaviour
{
	/// <summary>
	/// Panels ChangeContent can show; PushClose walks back from IssuePass to TakeOver to Menu.
	/// </summary>
	public enum eContent
	{
		Menu = 0,
		TakeOver,
		IssuePass,
	}
	
	[SerializeField]
	private GameObject _contentMenu;
	[SerializeField]
	private GameObject _contentTake;
	[SerializeField]
	private GameObject _contentPass;
	[SerializeField]
	private UIMenuContent_IssuePass _pass_wnd;

	[SerializeField]
	private UILabel _userID;

	//------------------------
	[SerializeField, Header("=== メインメニューのローカライズ用 =============")]
	private UILabel _btnlbl_TakeOver;
	[SerializeField]
	private UILabel _btnlbl_Help;
	[SerializeField]
	private UILabel _btnlbl_Info;
	[SerializeField]
	private UILabel _btnlbl_Purchase;
	[SerializeField]
	private UILabel _btnlbl_HeloDex;
	[SerializeField]
	private UILabel _btnlbl_Movie;
	[SerializeField]
	private UILabel _btnlbl_QA;
	[SerializeField]
	private UILabel _btnlbl_Jisseki;
	
	
	[SerializeField, Header("=== 引継ぎメニューのローカライズ用 =============")]
	private UILabel _dsclbl_TakeOver;
	[SerializeField]
	private UILabel _btnlbl_To;
	[SerializeField]
	private UILabel _btnlbl_From;
	
	[SerializeField, Header("=== GooglePlayGamesアイコン用 =============")]
	private GameObject _googlePlayGames;
	
	
	//------------------------
	private eContent _currentContent;
	

	//------------------------
	void Awake()
	{
		// Runs in Awake, before Start, with no condition, so the icon is always visible on this
		// screen.
		_googlePlayGames.SetActive(true);
	}
	
	// Use this for initialization
	void Start ()
	{
		// The user ID line is a localized format filled with the user's OpenId.
		_userID.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MenuText28, DataUserInfo.Data.User.OpenId);

		_btnlbl_TakeOver.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MenuText1);
		_btnlbl_Help.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MenuText2);
		_btnlbl_Info.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MenuText3);
		_btnlbl_Purchase.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MenuText4);
		_btnlbl_HeloDex.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MenuText5);
		_btnlbl_Movie.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MenuText6);
		_btnlbl_QA.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MenuText7);
		_btnlbl_Jisseki.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MenuText30);
		_dsclbl_TakeOver.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MenuText10);
		
		_btnlbl_To.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MenuText8);
		_btnlbl_From.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MenuText9);
		
		// is_abs forces the switch: _currentContent starts at its default Menu (0), so a plain
		// ChangeContent(Menu) would return early and leave the panels as the scene had them.
		ChangeContent(eContent.Menu, true);
	}
	
	// Update is called once per frame
	void Update ()
	{
		// The back key calls PushClose directly, without the IsUIEventAcceptable check that
		// OnPushClose applies.
		if (MetaSceneManager.SyvoraUIEvtMgr.CheckPressBackkey())
		{
			PushClose();
		}
	}
	
	public void ChangeContent(eContent to, bool is_abs = false)
	{
		// Selecting the panel already shown does nothing unless is_abs is set.
		if (_currentContent == to && !is_abs)
			return;
		
		_currentContent = to;
		switch (_currentContent)
		{
		case eContent.Menu:
			_contentMenu.SetActive(true);
			_contentTake.SetActive(false);
			_contentPass.SetActive(false);
			break;
		case eContent.TakeOver:
			_contentMenu.SetActive(false);
			_contentTake.SetActive(true);
			_contentPass.SetActive(false);
			break;
		case eContent.IssuePass:
			_contentMenu.SetActive(false);
			_contentTake.SetActive(false);
			_contentPass.SetActive(true);
			// The pass window is re-initialised every time its panel is entered, not just once.
			_pass_wnd.Init();
			break;
		}
	}
	
	public void OnPushClose()
	{
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable())
			return;
		
		PushClose();
	}

	void PushClose()
	{
		switch (_currentContent)
		{
		case eContent.Menu:
			// Blocks further UI events while the game state is finishing, so the close cannot be
			// handled twice.
			MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
			LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002);
			GameManager.FinishGameState(GameManager.eDicideNextGameState.Default, new GameMgrSceneStack.SceneData(), false, null, false);
			break;
		case eContent.TakeOver:
			LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_003);
			// Called without is_abs, because the current content is TakeOver and so differs from
			// Menu.
			ChangeContent(eContent.Menu);
			break;
		case eContent.IssuePass:
			LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_003);
			ChangeContent(eContent.TakeOver);
			break;
		}
	}
}
