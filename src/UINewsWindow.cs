/*
 * Hosts a web view inside a popup that shows either a news page or a current-events page, switched
 * by two tab buttons. The web view is only built once the pop-in finishes (OnFinishedPopup), which
 * also picks the first page and registers named page events that jump to other game screens. The
 * selected tab is encoded in the tab buttons' enabled state: the disabled tab is the current one.
 * _isDetail and the back button track whether a detail page is open, and the back key uses them to
 * choose between returning to the list and closing.
 */
using UnityEngine;

/// <summary>
/// 告知表示ウインドウ
/// </summary>
public class UINewsWindow : SnkpPopWindow
{
	[SerializeField] LanritecUIButton	_newTab				= null;
	[SerializeField] UILabel		_newTabLabel		= null;
	[SerializeField] LanritecUIButton	_currentTab			= null;
	[SerializeField] UILabel		_currentTabLabel	= null;
	[SerializeField] GameObject		_backBtn			= null;

	/// <summary>
	/// One web view wrapper for the window's lifetime; it is bound to the on-screen sprite only by
	/// MakeObject in OnFinishedPopup.
	/// </summary>
	LanritecWebView webViewObj = new LanritecWebView();
	/// <summary>
	/// True while a detail page is open; set by ToDetail, which the page's "detail" event also
	/// reaches, and cleared by PushCBack.
	/// </summary>
	bool _isDetail = false;
	
	/// <summary>
	/// When non-empty, OnFinishedPopup opens this URL first instead of the news list and starts in
	/// detail mode, so the back button then returns to the news list.
	/// </summary>
	[CheckOnly] public string FirstOpenDetailURL = string.Empty;

	/// <summary>
	/// 初期化
	/// </summary>
    protected override void	InitWindow()
	{
		_transformPopwindow.gameObject.SetActive( true );
		// SetMarginAtNgui later measures the web view against Camera.main, so without a main
		// camera the window is closed here.
		if( null == Camera.main )
		{
			LanritecDebug.LogError( "メインカメラ無し", "?" );
			CloseWindow();
		}

		_newTabLabel.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.NewsText1 );
		_currentTabLabel.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.NewsText2 );

		// The disabled tab marks the selected one: the window starts on NEWS, matching the news
		// URL loaded in OnFinishedPopup when no detail URL is given.
		_newTab.isEnabled = false;
		_currentTab.isEnabled = true;
	}

	/// <summary>
	/// 奥行きセット
	/// </summary>
	/// <param name="addDepth">Add depth.</param>
	protected override void	SetDepth( int addDepth )
	{
		_transformPopwindow.GetComponent< UIWidget >().depth += addDepth;
	}

	/// <summary>
	/// NEWSタブ
	/// </summary>
	public void	OnPushNew()
	{
		// Ignores the tap when the event manager reports that UI input is not accepted.
		if( false == _syvoraUIEventMgr.IsUIEventAcceptable() )
			return;

		// Selecting NEWS disables its own tab and re-enables the other; the back button is hidden
		// because a tab switch shows a list.
		_newTab.isEnabled = false;
		_currentTab.isEnabled = true;

		_backBtn.SetActive( false );

		LanritecSndChannel.Instance.PlaySE( LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non );

		// A fresh GUID is appended as the query string so every request URL differs, e.g. NewsUrl
		// + "?" + a 36-character GUID.
		webViewObj.WebOpenLink( DataUserInfo.Data.NewsUrl + "?" + System.Guid.NewGuid().ToString() );
	}
	/// <summary>
	/// 現在開催中
	/// </summary>
	public void	OnPushCurrnt()
	{
		if( false == _syvoraUIEventMgr.IsUIEventAcceptable() )
			return;

		_newTab.isEnabled = true;
		_currentTab.isEnabled = false;

		_backBtn.SetActive( false );

		LanritecSndChannel.Instance.PlaySE( LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non );

		// Same flow as OnPushNew, but it selects the current-events tab and loads EventUrl.
		webViewObj.WebOpenLink( DataUserInfo.Data.EventUrl + "?" + System.Guid.NewGuid().ToString() );
	}
	/// <summary>
	/// OK
	/// </summary>
	public void	PushOK()
	{
		// PushOK and PushCancel map straight onto the web view's forward and back history
		// navigation.
		webViewObj.WebForward();
	}
	/// <summary>
	/// NO
	/// </summary>
	public void	PushCancel()
	{
		webViewObj.WebBack();
	}
	/// <summary>
	/// 閉じる
	/// </summary>
	public void	PushClose()
	{
		// Both the web view and the popup are closed; the back key also ends here when no detail
		// page is open.
		webViewObj.WebClose();
		
		CloseWindow();
	}

	/// <summary>
	/// 詳細時の戻るボタン
	/// </summary>
	public void PushCBack()
	{
		//NEWSとイベントとで分岐
		if( false == _newTab.isEnabled )
			webViewObj.WebOpenLink( DataUserInfo.Data.NewsUrl + "?" + System.Guid.NewGuid().ToString() );
		else
			webViewObj.WebOpenLink( DataUserInfo.Data.EventUrl + "?" + System.Guid.NewGuid().ToString() );
		
		// After the branch above reloads the selected tab's list (news when its tab is disabled,
		// otherwise events), the window leaves detail mode and hides the back button.
		_isDetail = false;

		_backBtn.SetActive( false );

		LanritecSndChannel.Instance.PlaySE( LanritecSndEnum.eName.se_ui_home_003, LanritecSndGroup.eSubGroup.Non );
	}

	/// <summary>
	/// 戻るキー
	/// </summary>
	protected override void OnPushBackKey()
	{
		// The back key mirrors the on-screen buttons: in detail mode it returns to the list like
		// the back button, otherwise it closes the window like the close button.
		if( _isDetail )
			PushCBack();
		else
			PushClose();
	}

	/// <summary>
	/// ポップ開始完了
	/// </summary>
	public void OnFinishedPopup()
	{
		// The web view is laid over this sprite; the sprite and the main camera give the margins
		// set below.
		UISprite s = _transformPopwindow.Find( "Contents/" + "WebViewSprite" ).GetComponent< UISprite >();

		string url;

		//初回時のディスクリプションを見ているか
		if( false == string.IsNullOrEmpty( FirstOpenDetailURL ) )
		{
			// A preset detail URL wins over the news list and puts the window straight into detail
			// mode.
			url = FirstOpenDetailURL;

			ToDetail();
		}
		else
		{
			url = DataUserInfo.Data.NewsUrl + "?" + System.Guid.NewGuid().ToString();

			_backBtn.SetActive( false );
		}

		// If creation fails the method returns before margins and events are set, so the page then
		// has no handlers for the game events.
		if( false == webViewObj.MakeObject( s.gameObject, url ) )
		{
			LanritecDebug.LogError( "WebViewのMake失敗", "?" );
			return;
		}

		webViewObj.SetMarginAtNgui( s, Camera.main );

		webViewObj.TAG_BROWSWEROPEN			= "http";

		// Each name maps a page-triggered event to a handler; "detail" only switches into detail
		// mode, while the others either jump to another game state or, for locked features, show a
		// dialog.
		webViewObj.AddEvent( "home",		MoveToHome );
		webViewObj.AddEvent( "menu",		MoveToMenu );
		webViewObj.AddEvent( "mission",		MoveToMission );
		webViewObj.AddEvent( "campaign",	MoveToCampaign );
		webViewObj.AddEvent( "shop",		MoveToShop );
		webViewObj.AddEvent( "chara",		MoveToChara );
		webViewObj.AddEvent( "gacha",		MoveToGacha );
		webViewObj.AddEvent( "friend",		MoveToFriend );
		webViewObj.AddEvent( "quest",		MoveToQuest );
		webViewObj.AddEvent( "extra",		MoveToExtra );
		webViewObj.AddEvent( "multi",		MoveToMulti );
		webViewObj.AddEvent( "detail",		ToDetail );
	}

	/// <summary>
	/// ポップ終了完了
	/// </summary>
	public void OnFinishedPopdown()
	{
	}

	void ToDetail()
	{
		// Enters detail mode; PushCBack and OnPushBackKey read _isDetail to decide how to go back.
		_isDetail = true;

		_backBtn.SetActive( true );
	}

	/// <summary>
	/// Each unlocked MoveTo handler follows one pattern: check the input gate, close the web view,
	/// play the tap sound, then ask GameManager to finish the current state toward the target
	/// screen.
	/// </summary>
	void MoveToGacha()
	{
		if( false == _syvoraUIEventMgr.IsUIEventAcceptable() )
			return;

		webViewObj.WebClose();

		LanritecSndChannel.Instance.PlaySE( LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non );

		GameManager.FinishGameState( GameManager.eDicideNextGameState.ToGacha );
	}

	void MoveToExtra()
	{
		if( false == _syvoraUIEventMgr.IsUIEventAcceptable() )
			return;

		webViewObj.WebClose();

		LanritecSndChannel.Instance.PlaySE( LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non );

		GameManager.FinishGameState( GameManager.eDicideNextGameState.ToExtraQuest );
	}

	void MoveToCampaign()
	{
		if( false == _syvoraUIEventMgr.IsUIEventAcceptable() )
			return;

		if( false == DataUserInfo.Data.UnlockFlag.campaign )
		{
			// Only this locked branch raises UIEventReject before showing the dialog;
			// OnCloseConfirm lowers it again.
			_syvoraUIEventMgr.UIEventReject = true;

			// The web view is hidden, not closed, so OnCloseConfirm can show the same page again
			// once the dialog goes away.
			webViewObj.WebHide();

			// Both dialog callbacks run OnCloseConfirm, so the web view comes back however the
			// dialog is dismissed; ShopTabText1 is formatted with a per-feature number.
			GameManager.Instance.StartCoroutine( CommonDialogManager.Instance.CrMessageDialog_OK(
				UIHomeManager.GetUIRoot,
				CommonDialogManager.eTitleKind.Confirm,
				LocalizeText.GetLocalizeTextFormat( eLocTextNum.ShopTabText1, 3 ),
				true,
				() =>
				{
					OnCloseConfirm();
				},
				() =>
				{
					OnCloseConfirm();
				},
				false ) );

			return;
		}

		webViewObj.WebClose();

		LanritecSndChannel.Instance.PlaySE( LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non );

		GameManager.FinishGameState( GameManager.eDicideNextGameState.ToCampaign );
	}
	/// <summary>
	/// Multi, shop and friend use the same locked-feature dialog as campaign with a different
	/// format number, but do not set UIEventReject first.
	/// </summary>
	void MoveToMulti()
	{
		if( false == _syvoraUIEventMgr.IsUIEventAcceptable() )
			return;

		if( false == DataUserInfo.Data.UnlockFlag.multi )
		{
			webViewObj.WebHide();

			GameManager.Instance.StartCoroutine( CommonDialogManager.Instance.CrMessageDialog_OK(
				UIHomeManager.GetUIRoot,
				CommonDialogManager.eTitleKind.Confirm,
				LocalizeText.GetLocalizeTextFormat( eLocTextNum.ShopTabText1, 8 ),
				true,
				() =>
				{
					OnCloseConfirm();
				},
				() =>
				{
					OnCloseConfirm();
				},
				false ) );

			return;
		}

		webViewObj.WebClose();

		LanritecSndChannel.Instance.PlaySE( LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non );

		GameManager.FinishGameState( GameManager.eDicideNextGameState.ToMulti );
	}

	void MoveToShop()
	{
		if( false == _syvoraUIEventMgr.IsUIEventAcceptable() )
			return;

		if( false == DataUserInfo.Data.UnlockFlag.shop )
		{
			webViewObj.WebHide();

			GameManager.Instance.StartCoroutine( CommonDialogManager.Instance.CrMessageDialog_OK(
				UIHomeManager.GetUIRoot,
				CommonDialogManager.eTitleKind.Confirm,
				LocalizeText.GetLocalizeTextFormat( eLocTextNum.ShopTabText1, 5 ),
				true,
				() =>
				{
					OnCloseConfirm();
				},
				() =>
				{
					OnCloseConfirm();
				},
				false ) );

			return;
		}

		webViewObj.WebClose();

		LanritecSndChannel.Instance.PlaySE( LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non );

		GameManager.FinishGameState( GameManager.eDicideNextGameState.ToShop );
	}
	void MoveToQuest()
	{
		if( false == _syvoraUIEventMgr.IsUIEventAcceptable() )
			return;

		webViewObj.WebClose();

		LanritecSndChannel.Instance.PlaySE( LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non );

		GameManager.FinishGameState( GameManager.eDicideNextGameState.ToQuest );
	}
	/// <summary>
	/// Shared dialog close path: shows the hidden web view again and re-enables UI input.
	/// </summary>
	void OnCloseConfirm()
	{
		webViewObj.WebShow();

		_syvoraUIEventMgr.UIEventReject = false;
	}
	void MoveToHome()
	{
		if( false == _syvoraUIEventMgr.IsUIEventAcceptable() )
			return;

		webViewObj.WebClose();

		LanritecSndChannel.Instance.PlaySE( LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non );

		GameManager.FinishGameState( GameManager.eDicideNextGameState.ToHome );
	}
	void MoveToMenu()
	{
		if( false == _syvoraUIEventMgr.IsUIEventAcceptable() )
			return;

		webViewObj.WebClose();

		LanritecSndChannel.Instance.PlaySE( LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non );

		GameManager.FinishGameState( GameManager.eDicideNextGameState.ToMenu );
	}
	void MoveToMission()
	{
		if( false == _syvoraUIEventMgr.IsUIEventAcceptable() )
			return;

		webViewObj.WebClose();

		LanritecSndChannel.Instance.PlaySE( LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non );

		GameManager.FinishGameState( GameManager.eDicideNextGameState.ToMission );
	}
	void MoveToChara()
	{
		if( false == _syvoraUIEventMgr.IsUIEventAcceptable() )
			return;

		webViewObj.WebClose();

		LanritecSndChannel.Instance.PlaySE( LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non );

		GameManager.FinishGameState( GameManager.eDicideNextGameState.ToChar );
	}
	void MoveToFriend()
	{
		if( false == _syvoraUIEventMgr.IsUIEventAcceptable() )
			return;

		if( false == DataUserInfo.Data.UnlockFlag.friend )
		{
			webViewObj.WebHide();

			GameManager.Instance.StartCoroutine( CommonDialogManager.Instance.CrMessageDialog_OK(
				UIHomeManager.GetUIRoot,
				CommonDialogManager.eTitleKind.Confirm,
				LocalizeText.GetLocalizeTextFormat( eLocTextNum.ShopTabText1, 1 ),
				true,
				() =>
				{
					OnCloseConfirm();
				},
				() =>
				{
					OnCloseConfirm();
				},
				false ) );

			return;
		}

		webViewObj.WebClose();

		LanritecSndChannel.Instance.PlaySE( LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non );

		GameManager.FinishGameState( GameManager.eDicideNextGameState.ToFriend );
	}
}
