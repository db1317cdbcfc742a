/*
 * Shows the player's present box as a scrolling grid of items, with a history mode that reuses the
 * same grid under a taller, simpler layout. UpdateScrollVeiw clears the grid, sets the mode's
 * layout, then fetches the list through ApiGetPresentList and fills the grid in the success
 * callback. Receiving goes through ShowConfirm, which spawns a confirm window and fills
 * ReceiveItemList for it. The stamina snapshot and confirm object it stores let Update show a
 * rank-up popup after that window is gone, when isLvupCheck is set. Update also routes the back
 * key.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIPresentBoxWindow : SnkpPopWindow
{
	[SerializeField]	GameObject		_itemPref			= null;
	[SerializeField]	GameObject		_confirmWindowPref	= null;

	[SerializeField]	UISprite		_titleSpr			= null;
	[SerializeField]	UISprite		_viewBox			= null;
	[SerializeField]	GameObject		_allRcvBtn			= null;
	[SerializeField]	GameObject		_historyBtn			= null;
	[SerializeField]	GameObject		_gridObj			= null;
	[SerializeField]	UILabel			_dscLabel			= null;
	[SerializeField]	GameObject		_noPresentObj		= null;
	[SerializeField]	UIScrollBar		_bar				= null;
	[SerializeField]	GameObject		_rankUpPrefab		= null;
	/// <summary>
	/// Set by ShowConfirm; Update waits until Unity reports this object destroyed before running
	/// the level-up check.
	/// </summary>
	GameObject		_confirmWindowObj	= null;

	/// <summary>
	/// View box heights per mode; the SCBB and SCBF pairs are applied as widths to the scrollbar's
	/// background and foreground.
	/// </summary>
	private readonly int HEIGHT_PBOX		= 384;
	private readonly int HEIGHT_HSTR		= 440;
	private readonly int HEIGHT_SCBB_PBOX	= 336;		//ScrollViewのバー
	private readonly int HEIGHT_SCBB_HSTR	= 400;
	private readonly int HEIGHT_SCBF_PBOX	= 330;		//プレゼントボックス時の実バー
	private readonly int HEIGHT_SCBF_HSTR	= 390;

	/// <summary>
	/// When true, Update runs a single level-up check once the confirm window has closed, then
	/// clears this flag.
	/// </summary>
	public  bool					isLvupCheck				= false;
	/// <summary>
	/// Stamina captured in ShowConfirm before receiving, passed to the rank-up popup.
	/// </summary>
	private int						_stamina				= 0;
	/// <summary>
	/// True while the history list is shown; it drives the layout, the fetch type and what closing
	/// does.
	/// </summary>
	private bool					_isHst					= false;
	/// <summary>
	/// Presents the confirm window will receive: either all current presents or a single one.
	/// </summary>
	public  List< ApiDef.t_presentData > ReceiveItemList	= new List< ApiDef.t_presentData >();


	// NGUI制御マネージャ
	public SyvoraUIEventMgr SyvoraUIEvtMgr
	{
		get{ return _syvoraUIEventMgr; }
	}
	/// <summary>
	/// 毎フレーム
	/// </summary>
	void Update()
	{
		// 戻るボタン
		if( _syvoraUIEventMgr.CheckPressBackkey( true, true ) )
		{
			// 奥にPopup余裕があるかチェック
			List< GameObject > _lstwin = SyvoraUIEventMgr.FindAllExistSnkpPopWindow();
			// If any other pop window's panel is deeper than this one, that window is on top and
			// owns the back key; returning here also skips the level-up check for this frame.
			foreach (GameObject tmp in _lstwin)
			{
				SnkpPopWindow objTmpWin = tmp.GetComponent< SnkpPopWindow >();
				if (objTmpWin != null && tmp.GetComponent< UIPanel >().depth > gameObject.GetComponent< UIPanel >().depth)
					return;
			}

			// 閉じるボタンがある時だけ
			if( _transformPopwindow.Find( "Button/" + "Close" ).gameObject.activeSelf )
				PushClose();
		}

		//初回起動時
		if (isLvupCheck && _confirmWindowObj == null)
		{
			// The rank-up popup is spawned only when the server flagged a level-up; the menu bar,
			// home buttons, rank and user info are then refreshed, each skipped when its tagged
			// object is missing.
			if (DataUserInfo.Data.user_levelup != null && DataUserInfo.Data.user_levelup.is_levelup != 0)
			{
				//UIHomeManagerのUIRootを取得
				GameObject uiRoot = GameObject.FindGameObjectWithTag ("UIRoot");
				GameObject rankUp = NGUITools.AddChild (uiRoot, _rankUpPrefab);
				rankUp.GetComponent<UICommon_RankUpPopup> ().Init (UICommon_RankUpPopup.Type.PRESENT, _stamina);

				GameObject menuBar = GameObject.FindGameObjectWithTag ("MenuBar");
				if (menuBar != null)
					menuBar.GetComponent<UIMenuBar>().Start();

				GameObject manager = GameObject.FindGameObjectWithTag ("UIManager");
				if (manager != null) 
				{
					UIHomeManager homeManager = manager.GetComponent<UIHomeManager> ();
					if (homeManager != null) 
					{
						homeManager.SetBtnsUnlock ();
						homeManager.UpdateRank ();
					}
				}
					
				GameObject uiUserWindow = GameObject.FindGameObjectWithTag("UIUserInfo");
				if (uiUserWindow != null)
					uiUserWindow.GetComponent<UIUserInfo>().InitUserInfo();	
			}
			// Cleared whether or not a level-up happened, so the check runs once per receive.
			isLvupCheck = false;
		}

	}

	/// <summary>
	/// ウインドウ固有の処理
	/// </summary>
	protected override void	InitWindow()
	{
		//  テキスト
		_transformPopwindow.Find( "Contents/" + "History Btn" + "/Label" ).gameObject.GetComponent< UILabel >().text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.PresentText1 );	//履歴
		_transformPopwindow.Find( "Contents/" + "All Receive Btn" + "/Label" ).gameObject.GetComponent< UILabel >().text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.PresentText3 );	//全て受け取る
		
		_dscLabel.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.PresentText2 );	//所持上限の制限について

		// The list is built before the window becomes visible; with the present tutorial flag set,
		// the window is shown only after the tutorial story has been loaded and started.
		UpdateScrollVeiw();

		if( DataUserInfo.Data.StartTutorialFlag.present )
			StartCoroutine( CrTutorial9730() );
		else
			_transformPopwindow.gameObject.SetActive( true );
	}

	/// <summary>
	/// 端チュートリアル開始
	/// </summary>
	/// <returns>The tutorial9730.</returns>
	IEnumerator CrTutorial9730()
	{
		// Input is blocked and a loading indicator shown while the story data loads and the
		// tutorial start is saved.
		_syvoraUIEventMgr.UIEventReject = true;
		
		Loading.StartConnecting( false );

		StoryBase.CreateStory( null, true );
		
		yield return GameManager.Instance.StartCoroutine( StoryBase.CrLoadStoryData( 9730 ) );

		//このチュートリアルを開始したことをAPI通信
		yield return GameManager.Instance.StartCoroutine( Api_23002_TutorialSave.CrApiComm_GeneralPurpose( 3 ) );

		Loading.FinishConnecting();

		//親決め
		if( GameManager.Instance.GetNowState() == GameManager.eGameState.Home )
			StoryBase.SetUIObjectParent( UIHomeManager.GetUIRoot );
		else if( GameManager.Instance.GetNowState() == GameManager.eGameState.Quest )
		{
			// In the quest state the story is parented to the quest manager's UI root, and no
			// parent is set if that manager is missing; Home uses the home root and any other
			// state uses this popup's parent.
			GameObject mgrObj = GameObject.FindGameObjectWithTag( "UIManager" );
			if( null != mgrObj )
			{
				UIQuestManager qMgr = mgrObj.GetComponent< UIQuestManager >();
				if( null != qMgr )
					StoryBase.SetUIObjectParent( qMgr.GetUIRoot );
			}
		}
		else
			StoryBase.SetUIObjectParent( _transformPopwindow.parent.gameObject );

		_syvoraUIEventMgr.UIEventReject = false;
		
		//ストーリー開始
		GameManager.Instance.StartCoroutine( StoryBase.CrStartStory( 9730, null, null ) );
		// The window is activated right after the story coroutine starts, without waiting for the
		// story to end.
		_transformPopwindow.gameObject.SetActive( true );
	}

	/// <summary>
	/// 一度消してから再表示
	/// </summary>
	public void UpdateScrollVeiw()
	{
		// Destroy only takes effect at the end of the frame, so DetachChildren removes the old
		// items from the grid at once and the new ones are not mixed with them.
		foreach( Transform tr in _gridObj.transform )
			Destroy( tr.gameObject );

		_gridObj.transform.DetachChildren();

		if( !_isHst )	//通常メニューのとき
		{
			_allRcvBtn.SetActive ( true );
			_historyBtn.SetActive ( true );
			_dscLabel.gameObject.SetActive ( true );
			
			_titleSpr.spriteName = "midashi_txt_prebox";
			_viewBox.height = HEIGHT_PBOX;

			_bar.backgroundWidget.width	= HEIGHT_SCBB_PBOX;
			_bar.foregroundWidget.width	= HEIGHT_SCBF_PBOX;
		}
		else
		{
			_allRcvBtn.SetActive ( false );
			_historyBtn.SetActive ( false );
			_dscLabel.gameObject.SetActive ( false );
			
			_titleSpr.spriteName = "midashi_txt_uketoririreki";
			_viewBox.height = HEIGHT_HSTR;

			_bar.backgroundWidget.width	= HEIGHT_SCBB_HSTR;
			_bar.foregroundWidget.width	= HEIGHT_SCBF_HSTR;

			//履歴の場合はあるかどうかのHit文は無効
			_noPresentObj.SetActive ( false );
		}

		// Resizes the title sprite to the native size of its newly set image.
		_titleSpr.MakePixelPerfect();

		bool hasPresent = false;


		// The grid stays empty until the fetch succeeds; the callback then fills it from Present
		// or PresentHistory, according to _isHst at the time it runs.
		StartCoroutine( this.ApiGetPresentList( _isHst, () => {

		if( !_isHst )	//通常メニューのとき
		{
			//**************************************************
			//現在のリスト内ループ
			foreach( ApiDef.t_presentData tmp in DataUserInfo.Data.Present )
			{
				GameObject item = NGUITools.AddChild( _gridObj, _itemPref );
				item.GetComponent< UIPresentItem >().Init( tmp, _isHst, this );

				hasPresent = true;
			}
			
			// Reposition lays out the newly added children in grid order.
			_gridObj.GetComponent< UIGrid >().Reposition();
			
			//**************************************************
			//あるかないかのHit文
			if( hasPresent )
			{
				//あったときは受け取るボタンを有効にする
				_allRcvBtn.GetComponent< LanritecUIButton >().isEnabled		= true;
				// With presents the receive-all button is enabled; with none it is disabled and
				// the empty-box message is shown. History mode never shows that message.
				_noPresentObj.SetActive ( false );
			}
			else
			{
				//無いときは無効テキストを表示ボタンを無効にする
				_allRcvBtn.GetComponent< LanritecUIButton >().isEnabled		= false;
				_noPresentObj.SetActive ( true );
			}
		}
		else
		{
			//**************************************************
			//履歴時のループ
			foreach( ApiDef.t_presentData	tmp	in DataUserInfo.Data.PresentHistory )
			{
				GameObject item = NGUITools.AddChild( _gridObj, _itemPref );
				item.GetComponent< UIPresentItem >().Init( tmp, _isHst, this );

				hasPresent = true;
			}
			
			_gridObj.GetComponent< UIGrid >().Reposition();
		}

		}));
	}

	/// <summary>
	/// プレゼント一覧取得API
	/// </summary>
	/// <returns></returns>
	IEnumerator	ApiGetPresentList( bool isHistory, System.Action action )
	{
		// Input stays blocked and the loading indicator is shown for the whole request; both are
		// released before the result is handled.
		Loading.StartConnecting( false );
		_syvoraUIEventMgr.UIEventReject = true;

		IEnumerator cr;

		cr = Api_10001_PresentTop.CrApiComm( isHistory );

		yield return GameManager.Instance.StartCoroutine( cr );

		// Once the API coroutine has finished, Current holds the last value it yielded, read here
		// as the response.
		LanritecApi.LanritecApiRes res = (LanritecApi.LanritecApiRes)cr.Current;

		Loading.FinishConnecting();
		_syvoraUIEventMgr.UIEventReject = false;

		int handlingCode	= res.HandlingCode;

		// Only NORMAL_FINISH runs the callback; any other code logs an error and leaves the grid
		// empty.
		switch( handlingCode )
		{
		default:
			LanritecDebug.LogError( "APIのエラーハンドリングが無い", "UIPresentBoxWindow" );
			break;

		//通信成功
		case ( int )LanritecApi.HC.NORMAL_FINISH:
			action();
			break;
		}
	}

	/// <summary>
	/// 履歴
	/// </summary>
	public void	OnPushHistory()
	{
		if( false == _syvoraUIEventMgr.IsUIEventAcceptable() )
			return;

		// Switching to history rebuilds the grid; PushClose switches back.
		_isHst = true;

		UpdateScrollVeiw();
		
		LanritecSndChannel.Instance.PlaySE( LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non );	//YESのタップ効果音
	}

	/// <summary>
	/// プレゼント全受け取り
	/// </summary>
	public void OnPushAllReceive()
	{
		if( false == _syvoraUIEventMgr.IsUIEventAcceptable() )
			return;
		
		ShowConfirm();
	}

	/// <summary>
	/// 確認メッセージ表示
	/// </summary>
	/// <param name="soloItem">プレゼントがある時、そのプレゼントのアイテムをリストに入れる</param>
	public void ShowConfirm( ApiDef.t_presentData soloItem = null )
	{
		// The confirm window is added beside this popup under the same parent and linked back
		// through PresentBox.
		GameObject obj = NGUITools.AddChild( _transformPopwindow.parent.gameObject, _confirmWindowPref );
		obj.GetComponent< UIPresentConfirmWindow >().PresentBox = this;

		// Stamina before receiving, later handed to the rank-up popup by Update.
		_stamina		= DataUserInfo.Data.User.Stamina;
		_confirmWindowObj = obj;

		// Cleared first so a confirm never keeps items from an earlier one.
		ReceiveItemList.Clear();
		
		if( null == soloItem )
		{
			//リストごとクリアしてから今ある分で上書き
			ReceiveItemList.AddRange( DataUserInfo.Data.Present );
		}
		else
		{
			// A single receive also passes the present's id; the receive-all path does not set
			// PresentId.
			obj.GetComponent< UIPresentConfirmWindow >().PresentId = soloItem.PresentId;
			ReceiveItemList.Add( soloItem );
		}
	}

	/// <summary>
	/// 奥行きセット
	/// </summary>
	/// <param name="addDepth">Add depth.</param>
	protected override void	SetDepth( int addDepth )
	{
		// The scroll view has its own UIPanel, so its depth is shifted too to keep its order
		// relative to the window body.
		_transformPopwindow.GetComponent< UIWidget >().depth += addDepth;
		_transformPopwindow.FindChild( "Contents/Scroll View" ).GetComponent< UIPanel >().depth += addDepth;
	}

	/// <summary>
	/// 閉じる 
	/// </summary>
	public void	PushClose()
	{
		// Closing from history returns to the present list with a different sound; only from the
		// list does it close the window.
		if( _isHst )	//軌跡メニューのとき
		{
			_isHst = false;
			UpdateScrollVeiw();

			LanritecSndChannel.Instance.PlaySE( LanritecSndEnum.eName.se_ui_home_003, LanritecSndGroup.eSubGroup.Non );	//YESのタップ効果音
		}
		else
			CloseWindow();
	}

	/******************************************************************************
	・説明
	引数付きのイベントが付けられないボタン用にコード上から直接実行するため
	パブリックにしておく親が同じなら何処からでも呼ぼすことが可能
	******************************************************************************/
	/// <summary>
	/// OK
	/// </summary>
	public	void	PushOK()
	{
		CloseWindow();
	}
	/// <summary>
	/// キャンセル 
	/// </summary>
	public	void	PushCancel()
	{
		CloseWindow();
	}

	/// <summary>
	/// 背面タッチ
	/// </summary>
	public void PushBackMask()
	{
		CloseWindow();
	}
	
	/// <summary>
	/// ポップ開始完了
	/// </summary>
	public void OnFinishedPopup()
	{
	}
	/// <summary>
	/// ポップ終了完了
	/// </summary>
	public void OnFinishedPopdown()
	{
	}
}
