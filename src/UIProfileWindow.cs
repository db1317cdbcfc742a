/*
 * Shows a profile popup in one of two modes: the player's own profile, with a settings tab, or
 * another player's profile, with block, friend and message buttons. One of the Init overloads must
 * run first, to store the other player's data and whether the settings tab should open. InitWindow
 * then works out which mode applies, fills the localized captions and the profile fields, and
 * starts the card-loading coroutine. The window stays at alpha 0 until that coroutine sets it to
 * 1. Each button handler first checks that the shared UI event manager will accept input. It then
 * either opens another popup beside this one or runs an API coroutine. These coroutines bracket
 * the request with Loading.StartConnecting/FinishConnecting and map the returned HandlingCode to a
 * localized message. The sound and soliloquy buttons write PlayerPrefs and apply the change at
 * once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.Events;

/// <summary>
/// Overrides InitWindow and SetDepth of SnkpPopWindow; the public On/Set/Push methods are the
/// targets of button and toggle events.
/// </summary>
public class UIProfileWindow : SnkpPopWindow
{
	// 外部より適宜設定されるデータ
	private ApiDef.profileData			_otherProf				= null;						// 他人のプロフィール情報（外部より設定されるデータ）
	/// <summary>
	/// Read by InitWindow to pick which tab starts selected on the own-profile path; OnChangeTab
	/// rewrites it whenever the user switches tabs.
	/// </summary>
	private bool						_isConfig				= false;					// 設定画面で起動したか		

	#region 定数

	/// <summary>
	/// Passed to UINameChangeWindow.Init as the input length limit for a new name.
	/// </summary>
	private readonly int INPUT_NAME_LIMIT = 8;


	/// <summary> 初期起動時にウィンドウ高さ調整にて使用（あとでしようすることがないとは思うが） </summary>
	private readonly int WINDOW_HEIGHT_USER = 437;
	/// <summary>
	/// OnChangeTab writes these into _back.height. The user height is applied only when the profile
	/// tab is chosen on the own profile; the other height is applied whenever the settings tab is
	/// chosen.
	/// </summary>
	private readonly int WINDOW_HEIGHT_OTHER = 482;


	#endregion
	#region SerializeField
	#region 編集子が設定する各パーツ類
	//--------------------
	// 自分のプロフィールウインドウへの設定
	//--------------------
	[SerializeField] private GameObject					_profNameInputWdwPref;		// 名前入力ポップアップのresource
	/// <summary>
	/// The popup prefabs in this group are instantiated with NGUITools.AddChild under
	/// transform.parent, so each new window is a sibling of this one rather than a child of it.
	/// </summary>
	[SerializeField] private GameObject					_messageLogWdwPref;			// 他者宛メッセージポップアップのresource
	[SerializeField] private GameObject					_profDiaInfoWdwPref;		// ダイヤ詳細ウィンドウのresource
	[SerializeField] private GameObject					_charaSelectWdwPred;		// キャラ選択ウィンドウのresource
	[SerializeField] private GameObject					_bbsIconSelWdwPref;			// BBSアイコン選択ウィンドウのresource

	[Header("--- プロフィールタブ ---")]
	[SerializeField] private UIToggle					_profileTab				= null;//「ユーザー情報」ボタン UIToggle
	[SerializeField] private UILabel					_profIDLbl				= null;//プロフ欄：友達ID
	[SerializeField] private UILabel					_profNameLbl			= null;//プロフ欄：名前
	[SerializeField] private UILabel					_profRankLbl			= null;//プロフ欄：ランク
	[SerializeField] private UILabel					_profFriendLbl			= null;//プロフ欄：フレンド数
	[SerializeField] private UILabel					_profNextExpLbl			= null;//プロフ欄：次のランクに必要な経験値
	[SerializeField] private UILabel					_profDiamondLbl			= null;//プロフ欄：持っているダイヤ
	[SerializeField] private UILabel					_profCoinLbl			= null;//プロフ欄：持っているコイン
	[SerializeField] private UILabel					_profCommentLbl			= null;//プロフ欄：コメント
	/// <summary>
	/// Holds the m_char id of the character currently on the card. CrCharaSelect compares the
	/// dialog's choice against it to decide whether anything needs sending.
	/// </summary>
	[CheckOnly]
	[SerializeField]private int							_profCharMID;			// お気に入りキャラのm_char.mID
	[SerializeField] private UnitCard					_profCharCard			= null;	// お気に気りキャラ表示
	[SerializeField] private GameObject					_playerProfObj			= null;//「自分のプロフィールを開いた時」に親となるオブジェクト
	/// <summary>
	/// On a failed comment update, the error balloon is anchored to this input and its text is
	/// reset to the stored comment.
	/// </summary>
	[SerializeField] private UIInput					_commentInput			= null;//プロフィールのコメント変更時に参照、メッセージバルーン用
	[SerializeField] private GameObject					_otherProfObj			= null;//「他人のプロフィールを開いた時」に親となるオブジェクト
	[SerializeField] private GameObject					_blockBtn				= null;//「ブロックする」ボタン
	[SerializeField] private GameObject					_friendBtn				= null;//「友達申請」ボタン
	[SerializeField] private GameObject					_messageBtn				= null;//「メッセージ送信」ボタン
	/// <summary>
	/// Hidden at the start of the other-player path and shown only when that player is found in the
	/// friends list.
	/// </summary>
	[SerializeField] private GameObject					_friendCancelBtn		= null;//「友達解消」ボタン

	[Header("--- 設定タブ ---")]
	[SerializeField] private UIToggle					_configTab				= null;//「設定」ボタン UIToggle
	/// <summary>
	/// Each On/Off pair shows the current setting by disabling the button for the state already in
	/// force. For example, with BGM on, the On button is disabled and the Off button is enabled.
	/// </summary>
	[SerializeField] private LanritecUIButton				_confBgmOnBtn			= null;//「BGM（オン）」ボタン
	[SerializeField] private LanritecUIButton				_confBgmOffBtn			= null;//「BGM（オフ）」ボタン
	[SerializeField] private LanritecUIButton				_confSeOnBtn			= null;//「SE（オン）」ボタン
	[SerializeField] private LanritecUIButton				_confSeOffBtn			= null;//「SE（オフ）」ボタン
	/// <summary>
	/// Icon sprite for the bulletin-board avatar. The frame and sparkle sprites below are shown
	/// only for item icons whose type is outside the plain list in InitWindow and CrBbsIconSelect.
	/// </summary>
	[SerializeField] private UISprite					_confBbsIcon			= null;//「掲示板ユーザーアイコン」
	[SerializeField] private UISprite					_confBbsFrame			= null;//アイコン背景枠
	[SerializeField] private UISprite					_confBbsKira			= null;//枠背景キラ
	[SerializeField] private LanritecUIButton				_confSolOnBtn			= null;//「独り言（オン）」ボタン
	[SerializeField] private LanritecUIButton				_confSolOffBtn			= null;//「独り言（オフ）」ボタン

	[SerializeField]
	[Header("--- 以下ローカライズ用 ---")]
	private UILabel										_locPlayerParam			= null;
	[SerializeField] private UILabel					_locIDLbl				= null;
	[SerializeField] private UILabel					_locNameLbl				= null;
	[SerializeField] private UILabel					_locRankLbl				= null;
	[SerializeField] private UILabel					_locFriendLbl			= null;
	[SerializeField] private UILabel					_locNextExpLbl			= null;
	[SerializeField] private UILabel					_locBlBtnLbl			= null;
	[SerializeField] private UILabel					_locFrBtnLbl			= null;
	[SerializeField] private UILabel					_locSmBtnLbl			= null;
	[SerializeField] private UILabel					_locSndTtlLbl			= null;
	[SerializeField] private UILabel					_locBgmLbl				= null;
	[SerializeField] private UILabel					_locBgmOnLbl			= null;
	[SerializeField] private UILabel					_locBgmOffLbl			= null;
	[SerializeField] private UILabel					_locSeLbl				= null;
	[SerializeField] private UILabel					_locSeOnLbl				= null;
	[SerializeField] private UILabel					_locSeOffLbl			= null;
	[SerializeField] private UILabel					_locBbsTtlLbl			= null;
	[SerializeField] private UILabel					_locBbsbtnLbl			= null;
	[SerializeField] private UILabel					_locSolTtlLbl			= null;
	[SerializeField] private UILabel					_locSolLbl				= null;
	[SerializeField] private UILabel					_locSolOnLbl			= null;
	[SerializeField] private UILabel					_locSolOffLbl			= null;

	#endregion
	#endregion

	/// <summary>
	/// Found by tag at the end of InitWindow and used as the parent for confirmation and error
	/// dialogs, so it is null until InitWindow has reached its last line.
	/// </summary>
	private UnityEngine.GameObject				_uiroot = null;
	/// <summary>
	/// Background sprite under "Mat/Back"; its height is the only thing OnChangeTab resizes.
	/// </summary>
	private UISprite							_back	= null;

	#region 初期化処理
	/// <summary>
	/// Init。自分のプロフィールを見る時はこちら
	/// </summary>
	/// <param name="isConfig">true：設定ボタンから開いた時に使用。設定ボタンを表示状態で初期化する</param>
	public void Init( bool isConfig = false )
	{
		// Leaves _otherProf as it is, so this overload opens the player's own profile only if the
		// other overload has not been called on this instance.
		_isConfig	= isConfig;
		
	}

	/// <summary>
	/// Init。他プレイヤーのプロフィールを確認する時はこちらを呼び出す
	/// </summary>
	/// <param name="otherProf">他プレイヤーのプロフィール情報</param>
	public void Init( ApiDef.profileData otherProf )
	{
		// Any profile is accepted. If it turns out to be the player's own, InitWindow still takes
		// the own-profile path.
		_otherProf = otherProf;

		// The settings tab never opens first for another player's profile.
		_isConfig	= false;
	}

	/// <summary>
	/// ウィンドウリソース準備完了後に呼び出す
	/// </summary>
	protected override void InitWindow()
	{
		// The root widget is made invisible until CrSetCharaCard has loaded the card and sets
		// alpha back to 1, so the window does not appear half filled.
		_back = _transformPopwindow.Find("Mat/Back").GetComponent<UISprite>();
		
		// 一度は透明化する
		_transformPopwindow.GetComponent<UIWidget>().alpha = 0;
		

		// A non-null _otherProf whose UserId differs from DataUserInfo.Data.User.Id is the only
		// case that leaves isPlayer false.
		bool isPlayer = false;


		if( _otherProf == null )
		{// 他人のプロフィール情報が入っていないので、プレイヤー自身のプロフィールを開いている
			isPlayer = true;
		}else
		{
			if( _otherProf.UserId == DataUserInfo.Data.User.Id )
			{// IDが同じならプレイヤー自身のプロフィールを開いている
				isPlayer = true;
			}
		}

		//ローカライズ
		_locPlayerParam.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.ProfileText1 ) ;
		// Captions come from the localization table. The three On/Off pairs all reuse the common
		// CommonBtnOn/CommonBtnOff texts.
		_locIDLbl.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.ProfileText2 ) ;
		_locNameLbl.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.ProfileText3 ) ;
		_locRankLbl.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.ProfileText4 ) ;
		_locFriendLbl.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.ProfileText5 ) ;
		_locNextExpLbl.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.ProfileText15 ) ;
		_locBlBtnLbl.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.ProfileText6 ) ;
		_locFrBtnLbl.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.ProfileText7 ) ;
		_locSmBtnLbl.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.ProfileText8 ) ;
		_locSndTtlLbl.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.ProfileText9 ) ;
		_locBgmLbl.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.ProfileText10 ) ;
		_locBgmOnLbl.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.CommonBtnOn ) ;
		_locBgmOffLbl.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.CommonBtnOff ) ;
		_locSeLbl.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.ProfileText11 ) ;
		_locSeOnLbl.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.CommonBtnOn ) ;
		_locSeOffLbl.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.CommonBtnOff ) ;
		_locBbsTtlLbl.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.ProfileText12 ) ;
		_locBbsbtnLbl.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.ProfileText16 ) ;
		_locSolTtlLbl.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.ProfileText13 ) ;
		_locSolLbl.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.ProfileText14 ) ;
		_locSolOnLbl.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.CommonBtnOn ) ;
		_locSolOffLbl.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.CommonBtnOff ) ;

		
		// The two branches fill the same profile labels from different sources. Each branch also
		// starts CrSetCharaCard, which is what eventually makes the window visible.
		if( isPlayer )
		{// プレイヤー自身のプロフィールを開いている時
			#region プレイヤープロフィールの情報を各テキストへ
			// The ID label shows OpenId, while the own/other test above and the friend lookups
			// compare User.Id/UserId.
			_profIDLbl.text			= DataUserInfo.Data.User.OpenId.ToString();
			_profNameLbl.text		= DataUserInfo.Data.User.Name;
			_profRankLbl.text		= DataUserInfo.Data.User.Level.ToString();

			// Only one of the two button groups is active: own-profile editing controls here, and
			// other-player actions in the else branch.
			_playerProfObj.SetActive(true);
			_otherProfObj.SetActive(false);

			// The friend count is the size of the local friends list. The next-rank text is the
			// level table's exp for Level+1 minus the current Exp. For example, Level 10 with Exp
			// 450 and a table value of 500 shows 50. From level 70 upward it shows "-".
			_profFriendLbl.text		= DataUserInfo.Data.Friends.Count.ToString();

			// 次のレベルまでの必要経験値
			if( DataUserInfo.Data.User.Level < 70 )
				_profNextExpLbl.text= ( DataMaster.GetLevelInfo( 1, DataUserInfo.Data.User.Level + 1 ).exp - DataUserInfo.Data.User.Exp ).ToString();
			else
				_profNextExpLbl.text = "-";

			// Diamonds and coins are read through getters on the cached user data, not from the
			// server.
			_profDiamondLbl.text	= DataUserInfo.Data.GetDiaNum().ToString();
			_profCoinLbl.text		= DataUserInfo.Data.GetCoinNum().ToString();

			_profCommentLbl.text	= DataUserInfo.Data.User.Comment;

			// キャラカード
			DataUserInfo.CharDtatRef orgDat = DataUserInfo.GetCharDtatRef( DataUserInfo.Data.User.Profile_t_char_id ) ;
			// The card's character is the owned character referenced by Profile_t_char_id. Its
			// master id is kept in _profCharMID, and the asset load then runs in a coroutine.
			_profCharMID			= orgDat.m_char.id;
			StartCoroutine( CrSetCharaCard( orgDat.m_char, orgDat.t_char ) );

			// サウンドメニュー初期化
			bool soundOn;
			// BGM設定
			soundOn = PlayerPrefsMgr.GetBool( PlayerPrefsMgr.eKey.Config_BGM, true );
			// Each setting defaults to on (true) when no preference has been stored yet.
			_confBgmOnBtn.isEnabled = !soundOn;
			_confBgmOffBtn.isEnabled = soundOn;
			// SE設定
			soundOn = PlayerPrefsMgr.GetBool( PlayerPrefsMgr.eKey.Config_SE, true );
			_confSeOnBtn.isEnabled = !soundOn;
			_confSeOffBtn.isEnabled = soundOn;
			// 独り言設定
			soundOn = PlayerPrefsMgr.GetBool( PlayerPrefsMgr.eKey.Config_Soliloquy, true );
			_confSolOnBtn.isEnabled = !soundOn;
			_confSolOffBtn.isEnabled = soundOn;
			// 掲示板用アイコン設定
			if( DataUserInfo.Data.User.bbs_m_char_id != 0  )
			{//キャラクターアイコン
				// A nonzero bbs_m_char_id selects a character icon, which never shows a frame or
				// sparkle. Otherwise the icon is built from the icon-item master entry whose id
				// equals bbs_m_icon_item_id.
				DataCommon.Data.SetIcon_Chara( ref _confBbsIcon, DataUserInfo.Data.User.bbs_m_char_id );
				_confBbsIcon.MakePixelPerfect();
				_confBbsFrame.gameObject.SetActive( false );
				_confBbsKira.gameObject.SetActive( false );
			}else
			{//つづった文字アイコン
				// Find returns null when no entry matches bbs_m_icon_item_id.
				DataMaster.IconItem iconItem = DataMaster.mIconItem.Find( x=> x.id == DataUserInfo.Data.User.bbs_m_icon_item_id );
			
				DataCommon.Data.SetIcon_Item( ref _confBbsIcon, iconItem.m_item_id, iconItem.m_item_type_id );
				_confBbsIcon.MakePixelPerfect();

				// Item types listed in the cases show only the icon. Any other type gets a frame
				// and sparkle chosen by its item type and rarity.
				switch( iconItem.m_item_type_id )
				{
				case 50:		//フキダシ白
				case 51:		//フキダシ黄
				case 52:		//フキダシ赤
				case 53:		//フキダシ青
				case 54:		//フキダシ白・レア
				case 101:		//丸
				case 102:		//四角
				case 103:		//比較
				case 200:		//バルーン/シロ
				case 201:		//バルーン/キ
					
				
					_confBbsFrame.gameObject.SetActive( false );
					_confBbsKira.gameObject.SetActive( false );
					break;
				default:
					DataMaster.Item srcItem = DataMaster.GetItemData( iconItem.m_item_type_id, iconItem.m_item_id );
					// Returning here ends InitWindow early, so the initial tab selection and the
					// _uiroot lookup below are not performed. The card coroutine has already been
					// started above.
					if( srcItem == null )	return;
					// Frame and sparkle sprite names depend on both the item type and the item's
					// rarity from the item master.
					_confBbsFrame.spriteName	= DataCommon.Data.GetFrameName( iconItem.m_item_type_id, srcItem.m_rare_id );
					_confBbsFrame.MakePixelPerfect();
					_confBbsKira.spriteName		= DataCommon.Data.GetKiraName( iconItem.m_item_type_id, srcItem.m_rare_id );
							
					break;
				}
	
			}
			

			// 設定画面から開いたとき用の設定適用
			if( _isConfig == false )
				_profileTab.value = true;
			else
				_configTab.value = true;

			#endregion
				}else
		{// 他プレイヤーのプロフィールを開いている
			#region 他人のプロフィールを確認する時に各値をテキストへ
			// Another player's profile shows only ID, name, rank and comment. The friend count,
			// next exp, diamond and coin labels are not written on this path.
			_profIDLbl.text			= _otherProf.open_id.ToString();
			_profNameLbl.text		= _otherProf.Name;
			_profRankLbl.text		= _otherProf.Level.ToString();
			_profCommentLbl.text	= _otherProf.Comment;

			_playerProfObj.SetActive(false);
			_otherProfObj.SetActive(true);

			// 友達解消ボタンの表示を制御
			_friendCancelBtn.SetActive(false);

			//フレンドかどうか。フレンドであれば「友達申請」「ブロックをする」ボタンを非表示にする
			if( DataUserInfo.Data.Friends.Exists( x => x.profile_data.UserId == _otherProf.UserId ) == true )
			{// プレイヤーの友達内に、同じIDを持っているユーザーがいればそいつはフレンド
				// For a friend, the block and request buttons are hidden and the cancel button is
				// shown. The message button is then moved to x = 0 and the cancel button to x =
				// 211, keeping the y and z of each.
				_blockBtn.SetActive(false);
				_friendBtn.SetActive(false);
				_friendCancelBtn.SetActive(true);
				Vector3 pos = _messageBtn.transform.localPosition;
				pos.x = 0.0f;
				_messageBtn.transform.localPosition = pos;
				pos = _friendCancelBtn.transform.localPosition;
				pos.x = 211.0f;
				_friendCancelBtn.transform.localPosition = pos;
			}

			// キャラカード更新
			_profCharMID	= _otherProf.profile_char.CharId;
			// The master character is looked up by the other player's CharId, and their own
			// character data is passed to the card so that it shows their copy.
			DataMaster.Char mChara = DataMaster.GetCharaInfo( _profCharMID );
			StartCoroutine( CrSetCharaCard( mChara, _otherProf.profile_char ) );

			//他人のプロフィールを設定画面から確認する事はないので、設定ボタンは削除しておく
			_configTab.gameObject.SetActive(false);
			// The settings tab is hidden for other players, so the profile tab is always the one
			// selected.
			_profileTab.value = true;
			
			#endregion
		}
		//各ポップアップ表示用にルート取得
		_uiroot = GameObject.FindGameObjectWithTag("UIRoot");

	}
	protected override void SetDepth( int addDepth )
	{
		// Shifts the root widget's depth by the given offset relative to its current value, so
		// calling it twice adds twice.
		_transformPopwindow.GetComponent<UIWidget>().depth	+= addDepth;
	}

	#endregion

	#region 自分のプロフィール内の機能
	/// <summary>
	/// "名前変更"ボタンのイベント
	/// </summary>
	public void OnPushChangeName()
	{
		// プレイヤーアイコンパネル（or キャラカードパネル）の下に、入力用ポップアップを表示する
		if( _syvoraUIEventMgr.IsUIEventAcceptable() == false )	return;//二重起動防止

		// The name window is created next to this one and given the current name, a localized
		// prompt, INPUT_NAME_LIMIT and a yes callback; passing null for the no callback means
		// cancelling only closes it. On yes, the static UINameChangeWindow.InputValue is sent. The
		// input's GameObject anchors any error balloon.
		UINameChangeWindow wnd = NGUITools.AddChild( transform.parent.gameObject, _profNameInputWdwPref ).GetComponent<UINameChangeWindow>();
		wnd.Init( DataUserInfo.Data.User.Name,
				  LocalizeText.GetLocalizeTextFormat( eLocTextNum.EntryNameText2, 300 ),
				  INPUT_NAME_LIMIT,
				delegate()
				{// はいボタンが押された時のイベント
					// On success the name window is closed. On failure its input is reset to the
					// stored name and the window stays open for another attempt.
					StartCoroutine( CrEntryName( UINameChangeWindow.InputValue,
												 wnd.Input.gameObject,
												  delegate()
													  {// 成功時
														  wnd.CloseWindow();
													  },
													  delegate()
													  {// 失敗時
														  wnd.Input.value	= DataUserInfo.Data.User.Name;// 内容リセット
													  } ) );// API接続（名前変更）
				},
				null // いいえボタンが押された時のイベント
				);

	}

	/// <summary>
	/// コメント欄を修正して変更するボタンが押された時
	/// </summary>
	public void ChangeComment( UIInput input )
	{
		if( _syvoraUIEventMgr.IsUIEventAcceptable() == false )	return;//二重起動防止

		// The sound effect plays as soon as the request starts, whether or not the update later
		// succeeds.
		StartCoroutine( CrEntryComment( input.value ) );
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
	}

	/// <summary>
	/// キャラ選択ボタン
	/// </summary>
	public void OnPushChangeChara()
	{
		if( _syvoraUIEventMgr.IsUIEventAcceptable() == false )	return;//二重起動防止

		// Runs as a coroutine because it waits over several frames for the selection dialog.
		StartCoroutine( CrCharaSelect() );
	}
	private IEnumerator CrCharaSelect()
	{
		// Further UI events are rejected while the selection dialog is open. Every exit path below
		// sets this back to false.
		_syvoraUIEventMgr.UIEventReject = true;
	
		GameObject		dlg = NGUITools.AddChild( transform.parent.gameObject, _charaSelectWdwPred );
		CharaSelectWindow	dlgClass = dlg.GetComponent<CharaSelectWindow>();
		DataUserInfo.CharDtatRef		cd   = DataUserInfo.GetCharDtatRef( DataUserInfo.Data.User.Profile_t_char_id );
		dlgClass.Init( CharaSelectWindow.sTitleType.ChangeHero, false, cd.m_char.id );	// キャラ変更
	
		while( dlgClass.SelectMCharaId == 0 )		yield return null;
	
		// The loop above waits until the dialog reports a nonzero character id. Picking the
		// character already shown skips every request and only clears the reject flag.
		if( _profCharMID != dlgClass.SelectMCharaId )
		{// 選択キャラが更新されている！
			// m_char.id 再度格納 !!!
			_profCharMID = dlgClass.SelectMCharaId;
	
			if( _profCharMID == 0 )// 正直絶対ここに来る事はないと思うが。。。
			{
				LanritecDebug.LogError( "選択キャラが不正", "PrfCharaSel" );// 処理できない
				Loading.FinishConnecting();
				_syvoraUIEventMgr.UIEventReject = false;	// イベントリジェクト解除
				yield break;
			}
	
			// The owned-character record is found by CharId, and its Id (not the master id) is
			// what the profile API receives.
			Loading.StartConnecting(false);
			DataMaster.Char        mChara =      DataMaster.GetCharaInfo( _profCharMID );
			ApiDef.t_charData tChara = DataUserInfo.Data.CharList.Find( x => x.CharId == _profCharMID );
	
			// The steps run in order: the profile API first, then the card reload, which opens and
			// closes its own connecting count inside this outer pair. If the API call fails, its
			// error dialog must be dismissed before the card update continues.
			yield return StartCoroutine( CrSetProfileChara( tChara.Id ) );// プロフィールに設定したキャラパラメータのセット処理
			yield return StartCoroutine( CrSetCharaCard( mChara, tChara ) );// カードUIへのセット処理
			Loading.FinishConnecting();
	
			// ホームキャラ更新
			GameObject		manager =  GameObject.FindGameObjectWithTag( "UIManager" );
			// The home screen character is refreshed only when a GameObject tagged "UIManager"
			// exists and carries a UIHomeManager component.
			if( manager != null && manager.GetComponent<UIHomeManager>() != null )
				yield return manager.GetComponent<UIHomeManager>().SetHomeChara();
	
			yield return null;
		}
	
		_syvoraUIEventMgr.UIEventReject = false;	// イベントリジェクト解除
	}


	/// <summary>
	/// ダイヤ詳細ウィンドウを開く
	/// </summary>
	public void OnPushDiamondDetail()
	{
		if( _syvoraUIEventMgr.IsUIEventAcceptable() == false )	return;//二重起動防止

		// Opens the diamond detail window beside this one; this window stays open.
		NGUITools.AddChild( transform.parent.gameObject, _profDiaInfoWdwPref );
	}

	#endregion

	#region 他人のプロフィールを見るときのボタン
	/// <summary>
	/// ブロックするボタン
	/// </summary>
	public void OnPushBlackList()
	{
		//二重起動防止
		if( _syvoraUIEventMgr.IsUIEventAcceptable() == false )	return;
		
		//本当にブロックリストに入れるかどうかの確認
		StartCoroutine( CommonDialogManager.Instance.CrMessageDialogEx( _uiroot, CommonDialogManager.eTitleKind.Confirm,
													LocalizeText.GetLocalizeTextFormat( eLocTextNum.FriendText5 ), true,
													null,
													LocalizeText.GetLocalizeTextFormat( eLocTextNum.CommonBtnCancel ),
													null,
													LocalizeText.GetLocalizeTextFormat( eLocTextNum.CommonBtnOk ),
													delegate() {
															// The block request runs on GameManager.Instance
															// rather than this window, so it keeps going even if
															// this window's GameObject is destroyed first.
															GameManager.Instance.StartCoroutine( ApiBlockAdd( _otherProf.UserId ) );
													} ) );
	}

	/// <summary>
	/// 友達申請ボタンが押された時
	/// </summary>
	public void OnPushFriendRequest()
	{
		if( _syvoraUIEventMgr.IsUIEventAcceptable() == false )	return;//二重起動防止

		// The confirmation names the other player through FriendText4. Only OK sends the request;
		// Cancel has no callback.
		StartCoroutine( CommonDialogManager.Instance.CrMessageDialogEx( _uiroot, CommonDialogManager.eTitleKind.Friend_Request,
													LocalizeText.GetLocalizeTextFormat( eLocTextNum.FriendText4, _otherProf.Name ), true,
													null,
													LocalizeText.GetLocalizeTextFormat( eLocTextNum.CommonBtnCancel ) ,
													null,
													LocalizeText.GetLocalizeTextFormat( eLocTextNum.CommonBtnOk ),
													delegate() {
															// ApiSendRequest belongs to UIFriendManager and is
															// run on GameManager.Instance, like the block
															// request.
															GameManager.Instance.StartCoroutine( UIFriendManager.ApiSendRequest( _otherProf.UserId  ) );
													} ) );
	}

	/// <summary>
	/// 友達解消ボタンが押された時
	/// </summary>
	public void OnPushFriendCancel()
	{
		if( _syvoraUIEventMgr.IsUIEventAcceptable() == false )	return;//二重起動防止

		StartCoroutine( CommonDialogManager.Instance.CrMessageDialogEx( _uiroot, CommonDialogManager.eTitleKind.Friend_Cancel,
													LocalizeText.GetLocalizeTextFormat( eLocTextNum.FriendText13, _otherProf.Name ), true,
													null,
													LocalizeText.GetLocalizeTextFormat( eLocTextNum.CommonBtnCancel ) ,
													null,
													LocalizeText.GetLocalizeTextFormat( eLocTextNum.CommonBtnOk ),
													delegate() {
															// On success ApiFriendDel closes this window itself;
															// on failure it shows an error dialog and the window
															// stays open.
															GameManager.Instance.StartCoroutine( ApiFriendDel( _otherProf.UserId, this  ) );
													} ) );
	}

	/// <summary>
	/// メッセージ送信ボタンが押された時
	/// </summary>
	public void OnPushSendMessage()
	{
		if( _syvoraUIEventMgr.IsUIEventAcceptable() == false )	return;//二重起動防止

		// The message log window opens for this player's UserId and name, and this profile window
		// is then closed.
		UIMessageLogWindow wnd = NGUITools.AddChild( transform.parent.gameObject, _messageLogWdwPref ).GetComponent<UIMessageLogWindow>();
		wnd.Init(_otherProf.UserId, _otherProf.Name);
		CloseWindow();
	}

	/// <summary>
	/// Changes the player's name through the profile-set API. Both callbacks are optional;
	/// onSuccess runs only for code 0, and onFailed runs after the balloon for every other code.
	/// </summary>
	private IEnumerator CrEntryName( string msg, GameObject BalloonParent,
									 System.Action onSuccess, System.Action onFailed )
	{
		//APIアクセスカウント（処理中くるくらアイコンの表示処理に影響）
		Loading.StartConnecting(false);
		
		//API入力受付禁止（不正動作防止処理）
		_syvoraUIEventMgr.UIEventReject = true;
		
		//システムAPI呼び出し
		System.Collections.IEnumerator cr = Api_13002_ProfileSet.CrApiComm( msg, -1 ,-1 , null);
		// The API coroutine is run on GameManager.Instance and awaited to completion. Only the
		// name slot is filled; -1 and null go in the slots used by the comment and character
		// updates.
		yield return GameManager.Instance.StartCoroutine( cr );
		// The result is the API enumerator's last yielded value, taken from Current once the
		// coroutine has finished.
		LanritecApi.LanritecApiRes		ret = (LanritecApi.LanritecApiRes)cr.Current;

		//API入力受付再開
		Loading.FinishConnecting();
		// Input is re-enabled before the result is examined, so the success path and the balloon
		// both run with UI events accepted again.
		_syvoraUIEventMgr.UIEventReject = false;

		//ハンドリングコードによってエラーメッセージを表示
		eLocTextNum textNum = eLocTextNum.SetProfileErr1;
		// textNum starts as SetProfileErr1, so an unlisted code is logged and still shows that
		// generic message.
		switch( ret.HandlingCode )
		{
		case     0:// 変更成功
			// Both labels are re-read from DataUserInfo after the call. The diamond label is
			// refreshed too because a name change can involve diamonds, as the 13002014 case
			// shows.
			_profNameLbl.text = DataUserInfo.Data.User.Name;	// プロフィール名変更
			_profDiamondLbl.text = DataUserInfo.Data.GetDiaNum().ToString();

			GameObject manager =  GameObject.FindGameObjectWithTag( "UIManager" );
			if( manager != null && manager.GetComponent<UIHomeManager>() != null )
				manager.GetComponent<UIHomeManager>().UpdateName();

			// The success callback runs last, after the labels and the home name have been
			// updated.
			if( onSuccess != null )	onSuccess.Invoke();
			
			// Ending here skips the balloon and the failure callback below.
			yield break;
		case 13002001:// 文字数オーバー
			textNum = eLocTextNum.EntryNameErr2;
			break;
		case 13002002:// 変更不可文字
			textNum = eLocTextNum.EntryNameErr3;
			break;
		case 13002003:// 同一プロフィール名NG
			textNum = eLocTextNum.EntryNameErr4;
			break;
		case 13002004:// パラメタなし
			textNum = eLocTextNum.SetProfileErr1;
			break;
		case 13002005:// メンテ中
			textNum = eLocTextNum.SetProfileErr2;
			break;
		case 13002006:// プロフィール変更不可（管理者によるもの）
			textNum = eLocTextNum.SetProfileErr3;
			break;
		case 13002007:// パラメタ不正 ユーザー情報
			textNum = eLocTextNum.SetProfileErr4;
			break;
		case 13002008:// パラメタ不正：テーブル
			textNum = eLocTextNum.SetProfileErr5;
			break;
		case 13002009:// パラメタ不正：テーブルＩＤなし
			textNum = eLocTextNum.SetProfileErr5;
			break;
		// The codes are not in numeric order: 13002014 sits between 13002009 and 13002010. Adding
		// a case by number should not assume the list is sorted.
		case 13002014:// 無料ガチャ時にダイヤ消費不可、つまるところあと1000ダイヤ以上もっていないと変更できない
			textNum = eLocTextNum.EntryNameErr6;
			break;
		case 13002010:// DB接続エラー
			textNum = eLocTextNum.SetProfileErr6;
			break;
		case 13002011:// DB変更エラー
			textNum = eLocTextNum.SetProfileErr7;
			break;
		case 13002012:// DB接続エラー(TRANSACTION)
			textNum = eLocTextNum.SetProfileErr8;
			break;
		case 13002013:// DB変更エラー(TRANSACTION)
			textNum = eLocTextNum.SetProfileErr9;
			break;

		case 13002015:// コメント URL付与不可
			textNum = eLocTextNum.SendSoliloquyErr9;
			break;
		// Both comment-content codes share one message.
		case 13002016:// コメント 改行文字過多（8行以上不可）
			textNum = eLocTextNum.SendSoliloquyErr9;
			break;
			
		default:
			// Logs an empty message tagged with this class's name; the generic text chosen above
			// is then shown.
			LanritecDebug.LogError( string.Empty,  GetType().Name );
			break;
		}
		// The balloon appears at the anchor's own position (zero offset) with the localized text,
		// and 1.5 is passed as the duration argument.
		CommonDialogManager.Instance.ShowBalloonPopup( BalloonParent, Vector3.zero, LocalizeText.GetLocalizeTextFormat( textNum ),  1.5f );

		// The failure callback runs after the balloon has been requested.
		if( onFailed != null )	onFailed.Invoke();// 失敗時はコールバック発動
		
	}

	/// <summary>
	/// コメント更新時のAPIアクセス
	/// </summary>
	private IEnumerator CrEntryComment( string msg )
	{
		//APIアクセスカウント（処理中くるくらアイコンの表示処理に影響）
		Loading.StartConnecting(false);
		
		//API入力受付禁止（不正動作防止処理）
		_syvoraUIEventMgr.UIEventReject = true;

		//システムAPI呼び出し
		System.Collections.IEnumerator cr = Api_13002_ProfileSet.CrApiComm( null, -1 ,-1 , msg);
		// Same flow as CrEntryName, but only the last argument (the comment) is filled, so the
		// name slot stays null.
		yield return GameManager.Instance.StartCoroutine( cr );
		LanritecApi.LanritecApiRes		ret = (LanritecApi.LanritecApiRes)cr.Current;

		//API入力受付再開
		Loading.FinishConnecting();
		_syvoraUIEventMgr.UIEventReject = false;

		//ハンドリングコードによってエラーメッセージを表示
		eLocTextNum textNum = eLocTextNum.SetProfileErr1;
		switch( ret.HandlingCode )
		{
		case 0:// 変更成功
			// On success the label shows DataUserInfo's comment rather than the text typed in, so
			// it reflects what the data actually holds after the call.
			_profCommentLbl.text = DataUserInfo.Data.User.Comment;
			yield break;
		case 13002001:// 文字数オーバー
			textNum = eLocTextNum.EntryNameErr2;
			break;
		case 13002002:// 変更不可文字
			textNum = eLocTextNum.EntryNameErr3;
			break;
		case 13002003:// 同一プロフィール名NG
			textNum = eLocTextNum.EntryNameErr4;
			break;
		case 13002004:// パラメタなし
			textNum = eLocTextNum.SetProfileErr1;
			break;
		case 13002005:// メンテ中
			textNum = eLocTextNum.SetProfileErr2;
			break;
		case 13002006:// プロフィール変更不可（管理者によるもの）
			textNum = eLocTextNum.SetProfileErr3;
			break;
		case 13002007:// パラメタ不正 ユーザー情報
			textNum = eLocTextNum.SetProfileErr4;
			break;
		case 13002008:// パラメタ不正：テーブル
			textNum = eLocTextNum.SetProfileErr5;
			break;
		case 13002009:// パラメタ不正：テーブルＩＤなし
			textNum = eLocTextNum.SetProfileErr5;
			break;
		case 13002014:// 無料ガチャ時にダイヤ消費不可、つまるところあと1000ダイヤ以上もっていないと変更できない
			textNum = eLocTextNum.EntryNameErr6;
			break;
		case 13002010:// DB接続エラー
			textNum = eLocTextNum.SetProfileErr6;
			break;
		case 13002011:// DB変更エラー
			textNum = eLocTextNum.SetProfileErr7;
			break;
		case 13002012:// DB接続エラー(TRANSACTION)
			textNum = eLocTextNum.SetProfileErr8;
			break;
		case 13002013:// DB変更エラー(TRANSACTION)
			textNum = eLocTextNum.SetProfileErr9;
			break;

		case 13002015:// コメント URL付与不可
			textNum = eLocTextNum.SendSoliloquyErr9;
			break;
		case 13002016:// コメント 改行文字過多（8行以上不可）
			textNum = eLocTextNum.SendSoliloquyErr9;
			break;
			
		default:
			LanritecDebug.LogError( "想定外のエラー",  GetType().Name );
			break;
		}
		// The comment balloon is shifted 338 units left of the input. The Vector2 converts
		// implicitly to a Vector3 with z = 0.
		CommonDialogManager.Instance.ShowBalloonPopup( _commentInput.gameObject, (Vector2)new Vector2(-338, 0), LocalizeText.GetLocalizeTextFormat( textNum ),  1.5f );
		// Resetting to the stored comment discards the rejected text.
		_commentInput.value	= DataUserInfo.Data.User.Comment;// 内容リセット
	}
	
	/// <summary>
	/// Removes a friend. Unlike the other API coroutines it does not set UIEventReject, and it is
	/// started on GameManager.Instance from OnPushFriendCancel.
	/// </summary>
	public IEnumerator ApiFriendDel( int userID ,SnkpPopWindow closeObj )
	{
		//■１．APIアクセスカウント（処理中くるくらアイコンの表示処理に影響）
		Loading.StartConnecting(false);
		
		System.Collections.IEnumerator cr = Api_11007_FriendDelete.CrApiComm( userID );
		yield return GameManager.Instance.StartCoroutine( cr );
		LanritecApi.LanritecApiRes		ret = (LanritecApi.LanritecApiRes)cr.Current;

		//■２．ローディング解除
		Loading.FinishConnecting();

		//■４．ハンドリングコードによってエラーメッセージを表示
		eLocTextNum textNum = eLocTextNum.FriendErr10;
		switch( ret.HandlingCode )
		{
		case 0:// 友達解消成功
			// Closing on success returns the user to whatever lies beneath this window.
			CloseWindow();
			yield break;
		case 11007001:// 解消処理エラー（DB操作失敗）
			textNum = eLocTextNum.FriendErr10;
			break;
		case 11007002:// 解消エラー(DB操作失敗(PlayA))
			textNum = eLocTextNum.FriendErr17;
			break;
		default:
			LanritecDebug.LogError( "APIのエラーハンドリングが無い",  "UIPresentBoxWindow" );	while( true ){ yield return null; }
		}

		// The error dialog is opened with a null parent and awaited on GameManager.Instance.
		yield return GameManager.Instance.StartCoroutine( CommonDialogManager.Instance.CrMessageDialog_OK( null, CommonDialogManager.eTitleKind.Error , 
						LocalizeText.GetLocalizeTextFormat( textNum ), true
						) );

	}

	
	#endregion


	/// <summary>
	/// Loads the character's asset bundle by master id and sets up the card with both the master
	/// and owned data. It then releases the loader's cache and makes the window visible. Because
	/// InitWindow starts this on both paths, it is what ends the window's initial invisibility.
	/// </summary>
	private IEnumerator CrSetCharaCard(DataMaster.Char mChara, ApiDef.t_charData tChara)
	{
		Loading.StartConnecting(false);
		yield return StartCoroutine(ABLoaderCharaCard.CrLoadAssetBundle(mChara.id));

		// The card is set up only after the bundle load has finished; 0 is passed as the third
		// argument.
		_profCharCard.SetUp(mChara, tChara, 0);

		// メモリ解放
		ABLoaderCharaCard.ReleaseDic();

		Loading.FinishConnecting();

		// キャラ準備完了したので、ウィンドウが見えるようにしておく
		_transformPopwindow.GetComponent<UIWidget>().alpha = 1;
	}

	/// <summary>
	/// プロフィールに設定したキャラパラメータのセットAPI
	/// </summary>
	/// <param name="profileTCharaId"> "ユーザーキャラID"が欲しかったが・・・APIが数値ではなく文字列で来てしまう・・・orz</param>
	/// <param name="action">コールバック関数</param>
	/// <returns></returns>
	private IEnumerator CrSetProfileChara(int profileTCharaId,
		System.Action action = null)
	{
 
		// Sends the owned character's Id in the second slot, with -1 and null in the others, so
		// only the profile character changes.
		System.Collections.IEnumerator cr = Api_13002_ProfileSet.CrApiComm(null, profileTCharaId,-1, null);
		yield return GameManager.Instance.StartCoroutine(cr);
		LanritecApi.LanritecApiRes ret = (LanritecApi.LanritecApiRes)cr.Current;

		eLocTextNum textNum = eLocTextNum.SetProfileErr1;
		switch (ret.HandlingCode)
		{
			// The callback is optional; CrCharaSelect passes none.
			case 0:     //更新成功
				if (action != null)
				{
					action.Invoke();
				}
				yield break;
			case 13002001:// 文字数オーバー
				textNum = eLocTextNum.EntryNameErr2;
				break;
			case 13002002:// 変更不可文字
				textNum = eLocTextNum.EntryNameErr3;
				break;
			case 13002003:// 同一プロフィール名NG
				textNum = eLocTextNum.EntryNameErr4;
				break;
			case 13002004:// パラメタなし
				textNum = eLocTextNum.SetProfileErr1;
				break;
			case 13002005:// メンテ中
				textNum = eLocTextNum.SetProfileErr2;
				break;
			case 13002006:// プロフィール変更不可（管理者によるもの）
				textNum = eLocTextNum.SetProfileErr3;
				break;
			case 13002007:// パラメタ不正 ユーザー情報
				textNum = eLocTextNum.SetProfileErr4;
				break;
			case 13002008:// パラメタ不正：テーブル
				textNum = eLocTextNum.SetProfileErr5;
				break;
			case 13002009:// パラメタ不正：テーブルＩＤなし
				textNum = eLocTextNum.SetProfileErr5;
				break;
			case 13002014:// 無料ガチャ時にダイヤ消費不可、つまるところあと1000ダイヤ以上もっていないと変更できない
				textNum = eLocTextNum.EntryNameErr6;
				break;
			case 13002010:// DB接続エラー
				textNum = eLocTextNum.SetProfileErr6;
				break;
			case 13002011:// DB変更エラー
				textNum = eLocTextNum.SetProfileErr7;
				break;
			case 13002012:// DB接続エラー(TRANSACTION)
				textNum = eLocTextNum.SetProfileErr8;
				break;
			case 13002013:// DB変更エラー(TRANSACTION)
				textNum = eLocTextNum.SetProfileErr9;
				break;

			case 13002015:// コメント URL付与不可
				textNum = eLocTextNum.SendSoliloquyErr9;
				break;
			case 13002016:// コメント 改行文字過多（8行以上不可）
				textNum = eLocTextNum.SendSoliloquyErr9;
				break;
			default:
				LanritecDebug.LogError("想定外のエラー", GetType().Name);
				break;
		}
		// The error dialog is awaited, so the caller resumes only after the user dismisses it.
		yield return StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_OK(_uiroot, CommonDialogManager.eTitleKind.Error,
						LocalizeText.GetLocalizeTextFormat(textNum), true
						));
	}

	/// <summary>
	/// ブロック追加ボタンが押されたときのイベント
	/// </summary>
	/// <param name="userId">ブロックしたいプレイヤーのユーザーID</param>
	/// <returns></returns>
	private IEnumerator ApiBlockAdd( int userId )
	{
		//■１．APIアクセスカウント（処理中くるくらアイコンの表示処理に影響）
		Loading.StartConnecting(false);
		
		//■２．API入力受付禁止（不正動作防止処理）
		_syvoraUIEventMgr.UIEventReject = true;

		//■３．システムAPI呼び出し
		System.Collections.IEnumerator cr = Api_12001_BlockAdd.CrApiComm( userId );
		// As in the other API coroutines, the result is read from cr.Current after the API
		// coroutine has finished on GameManager.Instance.
		yield return GameManager.Instance.StartCoroutine( cr );
		LanritecApi.LanritecApiRes		ret = (LanritecApi.LanritecApiRes)cr.Current;

		//■４．API入力受付再開
		Loading.FinishConnecting();
		_syvoraUIEventMgr.UIEventReject = false;

		//■５．ハンドリングコードによってエラーメッセージを表示
		eLocTextNum textNum = eLocTextNum.BlockErr1;
		switch( ret.HandlingCode )
		{
		case 0:// ブロック完了
			// The success dialog is started without being awaited, so the coroutine ends at once.
			// Its message is a fixed string, not a localization key.
			StartCoroutine( CommonDialogManager.Instance.CrMessageDialog_OK( _uiroot, CommonDialogManager.eTitleKind.Confirm,
						"申請しました", false ) );
			yield break;
		case 12001001:// ブロック不可アカウント（申請可能アカウント不足）
			textNum = eLocTextNum.BlockErr1;
			break;
		case 12001002:// ブロック不可（対戦相手）
			textNum = eLocTextNum.BlockErr2;
			break;
		case 12001003:// すでにブロック済みのアカウント
			textNum = eLocTextNum.BlockErr3;
			break;
		case 12001004:// DB操作エラー
			textNum = eLocTextNum.BlockErr4;
			break;
		case 12001005:// ブロックテーブルエラー（これ以上追加できません）
			textNum = eLocTextNum.BlockErr5;
			break;
		case 12001006:// パラメータ不足
			textNum = eLocTextNum.BlockErr6;
			break;
		default:
			LanritecDebug.LogError( string.Empty, GetType().Name );
			break;
		}
		// Every non-success code, including unlisted ones, which fall back to BlockErr1, ends in
		// an awaited error dialog.
		yield return StartCoroutine( CommonDialogManager.Instance.CrMessageDialog_OK( _uiroot, CommonDialogManager.eTitleKind.Error,
						LocalizeText.GetLocalizeTextFormat( textNum ), true
						) );
	}

	#region 設定

	#region 設定画面内機能
	/// <summary>
	/// メインメニューのトグル切り替え
	/// </summary>
	public void OnChangeTab( UIToggle tab )
	{
		//トグルがオンの時以外
		if( tab.value == false )
		{
			// Change events arrive for the toggle being switched off as well; only the newly
			// selected one is handled.
			return;
		}
		
		//切り替え先がプロフィールだったら
		if( tab.gameObject.name == "ProfileTab")
		{
			//設定画面を閉じる
			_isConfig = false;
			//プロフィールを自分のデータにする場合
			if( _otherProf == null)
			{
				//ウィンドウ高さを調整
				_back.height = WINDOW_HEIGHT_USER;
			}
		}else
		{//切り替え先が設定
			// Any tab not named "ProfileTab" counts as the settings tab. The profile branch
			// resizes _back only for the player's own profile, so for another player the height is
			// left as it was.
			_isConfig = true;
			_back.height = WINDOW_HEIGHT_OTHER;
		}

		//SE鳴動
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
	}

	/// <summary>
	/// Bgmオンにするボタンが押された時の動作
	/// </summary>
	public void SetBgmOn()
	{
		// 二重起動防止用
		if( _syvoraUIEventMgr.IsUIEventAcceptable() == false )	return;
				
		// PlayerPrefs変更
		PlayerPrefsMgr.SetBool( PlayerPrefsMgr.eKey.Config_BGM , true);
		
		//サウンド即反映
		LanritecSndChannel.Instance.SetMainGroupVolume(LanritecSndGroup.eMainGroup.BGM,1.0f );
		
		//トグル切り替え
		_confBgmOnBtn.isEnabled = false;
		// Toggle state is shown by disabling the button that matches the new setting and enabling
		// the opposite one.
		_confBgmOffBtn.isEnabled = true;
		
		//決定SE
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
	}
	
	/// <summary>
	/// Bgmオフにするボタンが押された時の動作
	/// </summary>
	public void SetBgmOff()
	{
		// 二重起動防止用
		if( _syvoraUIEventMgr.IsUIEventAcceptable() == false )	return;
				
		// PlayerPrefs変更
		PlayerPrefsMgr.SetBool( PlayerPrefsMgr.eKey.Config_BGM, false );
		
		//サウンド即反映
		LanritecSndChannel.Instance.SetMainGroupVolume(LanritecSndGroup.eMainGroup.BGM,0.0f );
	
		//トグル切り替え
		_confBgmOnBtn.isEnabled = true;
		// Turning BGM off sets the BGM group volume to 0 and plays the cancel sound, not the
		// confirm sound.
		_confBgmOffBtn.isEnabled = false;
		
		//キャンセルSE
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_003, LanritecSndGroup.eSubGroup.Non);
	}
	
	/// <summary>
	/// Seオンにするボタンが押された時の動作
	/// </summary>
	public void SetSeOn()
	{
		// 二重起動防止用
		if( _syvoraUIEventMgr.IsUIEventAcceptable() == false )	return;
				
		// PlayerPrefs変更
		PlayerPrefsMgr.SetBool( PlayerPrefsMgr.eKey.Config_SE,true);
		
		//サウンド即反映
		LanritecSndChannel.Instance.SetMainGroupVolume(LanritecSndGroup.eMainGroup.SE,1.0f );
	
		//トグル切り替え
		_confSeOnBtn.isEnabled = false;
		// The SE volume is raised to 1 before the confirm sound plays, so the sound is heard right
		// away.
		_confSeOffBtn.isEnabled = true;
		
		//決定SE
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
	}
	
	/// <summary>
	/// Seオフにするボタンが押された時の動作
	/// </summary>
	public void SetSeOff()
	{
		// 二重起動防止用
		if( _syvoraUIEventMgr.IsUIEventAcceptable() == false )	return;
				
		// PlayerPrefs変更
		PlayerPrefsMgr.SetBool( PlayerPrefsMgr.eKey.Config_SE, false );
		
		//サウンド即反映
		LanritecSndChannel.Instance.SetMainGroupVolume(LanritecSndGroup.eMainGroup.SE,0.0f );
		// Unlike the other Off handlers, this one plays no sound; with the SE volume just set to 0
		// it would not be heard in any case.
		_confSeOnBtn.isEnabled = true;
		_confSeOffBtn.isEnabled = false;
	}

	/// <summary>
	/// 独り言オンにするボタンが押された時の動作
	/// </summary>
	public void SetSolOn()
	{
		// 二重起動防止用
		if( _syvoraUIEventMgr.IsUIEventAcceptable() == false )	return;
				
		// PlayerPrefs変更
		PlayerPrefsMgr.SetBool( PlayerPrefsMgr.eKey.Config_Soliloquy , true);
		
		//トグル切り替え
		_confSolOnBtn.isEnabled = false;
		_confSolOffBtn.isEnabled = true;

		// Turning soliloquy on re-enables it in the menu bar and resumes log polling, and
		// SetSolOff reverses both steps.
		UIMenuBar.SetSoliloquyEnable(true);	// 独り言の取得許可/拒否を変更
		Api_LogManager.EnableGetLog( true );	// ログポーリング再開
		
		//決定SE
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
	}
	
	/// <summary>
	/// 独り言オフにするボタンが押された時の動作
	/// </summary>
	public void SetSolOff()
	{
		// 二重起動防止用
		if( _syvoraUIEventMgr.IsUIEventAcceptable() == false )	return;
				
		// PlayerPrefs変更
		PlayerPrefsMgr.SetBool( PlayerPrefsMgr.eKey.Config_Soliloquy, false );
		
		//トグル切り替え
		_confSolOnBtn.isEnabled = true;
		_confSolOffBtn.isEnabled = false;
		
		// These two calls must stay paired with the ones in SetSolOn so that the menu bar and log
		// polling agree.
		UIMenuBar.SetSoliloquyEnable(false);	// 独り言の取得許可/拒否を変更
		Api_LogManager.EnableGetLog( false );	// ログポーリング停止

		//キャンセルSE
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_003, LanritecSndGroup.eSubGroup.Non);
	}

	/// <summary>
	/// アイコンを変更するボタンが押された時に表示する、「BBSアイコン変更」選択肢ウィンドウの表示
	/// </summary>
	public void OnPushIconChange()
	{
		if( _syvoraUIEventMgr.IsUIEventAcceptable() == false )	return;//二重起動防止

		// Runs as a coroutine because it waits over several frames for the icon selection dialog.
		StartCoroutine( CrBbsIconSelect() );
	}
	private IEnumerator CrBbsIconSelect()
	{
		// Input stays rejected from here until the final line or the early exit in the default
		// case.
		_syvoraUIEventMgr.UIEventReject = true;

		// The selection dialog is created as a sibling of this window under transform.parent.
		GameObject		dlg = NGUITools.AddChild( transform.parent.gameObject, _bbsIconSelWdwPref );
		BbsIconSelectWindow dlgClass = dlg.GetComponent<BbsIconSelectWindow>();

		//キャラ選択/文字パーツ選択が成されるまで待機
		while( dlgClass.Select_bbsItemId == 0
			&& dlgClass.Select_mCharaId == 0 )		yield return null;

		//APIアクセスカウント（処理中くるくらアイコンの表示処理に影響）
		Loading.StartConnecting(false);
		
		// The loop above waits until either id becomes nonzero. An item choice is recognized only
		// when Select_mCharaId is -1; any other value takes the character branch.
		if( dlgClass.Select_mCharaId != -1 )
		{//キャラ選択の場合
			// The owned character with the chosen CharId supplies the Id sent to the API. The icon
			// is then redrawn from bbs_m_char_id as read back from DataUserInfo.
			ApiDef.t_charData tChar = DataUserInfo.Data.CharList.Find( x => x.CharId == dlgClass.Select_mCharaId );
			yield return StartCoroutine( CrSetBBSChara( tChar.Id, -1 ) );
			DataCommon.Data.SetIcon_Chara( ref _confBbsIcon, DataUserInfo.Data.User.bbs_m_char_id );
			_confBbsIcon.MakePixelPerfect();
			_confBbsFrame.gameObject.SetActive(false);
			_confBbsKira.gameObject.SetActive(false);

		}else
		{//文字パーツの場合
			// -1 in the character slot and the chosen item id in the item slot update only the
			// icon item.
			yield return StartCoroutine( CrSetBBSChara( -1, dlgClass.Select_bbsItemId ) );	// 選択キャラに成っているキャラのユーザーキャラIDが欲しかったが・・・APIが数値ではなく文字列で来てしまう・・・orz
		
			// The icon is rebuilt from bbs_m_icon_item_id as stored in DataUserInfo after the
			// call, not directly from the dialog's selection.
			DataMaster.IconItem item = DataMaster.mIconItem.Find( x=> x.id == DataUserInfo.Data.User.bbs_m_icon_item_id );
			DataCommon.Data.SetIcon_Item( ref _confBbsIcon, item.m_item_id, item.m_item_type_id );
			_confBbsIcon.MakePixelPerfect();
			// Frame and sparkle are shown first; the switch below hides them again for the plain
			// item types.
			_confBbsFrame.gameObject.SetActive(true);
			_confBbsKira.gameObject.SetActive(true);
			switch( item.m_item_type_id )
			{	
			case 50:		//フキダシ白
			case 51:		//フキダシ黄
			case 52:		//フキダシ赤
			case 53:		//フキダシ青
			case 54:		//フキダシ白・レア
			case 101:		//丸
			case 102:		//四角
			case 103:		//比較
			case 200:		//バルーン/シロ
			case 201:		//バルーン/キ
			
			
				_confBbsFrame.gameObject.SetActive( false );
				_confBbsKira.gameObject.SetActive( false );
				break;
			
			default:
				DataMaster.Item mItem = DataMaster.GetItemData( item.m_item_type_id,item.m_item_id );
				//不正なパラメータの場合は処理しない
				if( mItem == null )
				{
					// This early exit undoes both the connecting count and the reject flag, as the
					// normal end of the coroutine does.
					Loading.FinishConnecting();
					_syvoraUIEventMgr.UIEventReject = false;
					yield break;
				}
		
			
				_confBbsFrame.spriteName	= DataCommon.Data.GetFrameName( item.m_item_type_id, mItem.m_rare_id );
				_confBbsFrame.MakePixelPerfect();
				_confBbsKira.spriteName		= DataCommon.Data.GetKiraName( item.m_item_type_id, mItem.m_rare_id );
				break;
			}		

			
			
		}
	
		// The normal exit for both branches closes the connecting count and re-enables UI events.
		Loading.FinishConnecting();
		_syvoraUIEventMgr.UIEventReject = false;	// イベントリジェクト解除
	}
	
	
	/// <summary>
	/// プロフィールに設定したBBS用のキャラor文字パーツのセットAPI 
	/// </summary>
	/// <param name="bbsTCharaId"> "ユーザーキャラID"が欲しかったが・・・APIが数値ではなく文字列で来てしまう・・・orz</param>
	/// <param name="bbsItemId"> プレイヤーが揃える文字パーツ群のIDが入る</param>
	private IEnumerator CrSetBBSChara( int bbsTCharaId,int bbsItemId )
	{
		// Uses the five-argument overload of the profile-set API, passing the character and item
		// ids in separate slots with the other slots left null or -1.
		System.Collections.IEnumerator cr = Api_13002_ProfileSet.CrApiComm(null, -1,bbsTCharaId, bbsItemId, null);
		yield return GameManager.Instance.StartCoroutine(cr);
		LanritecApi.LanritecApiRes ret = (LanritecApi.LanritecApiRes)cr.Current;

		eLocTextNum textNum = eLocTextNum.SetProfileErr1;
		switch (ret.HandlingCode)
		{
			case         0:// 変更完了
				// Success returns with no dialog; the caller redraws the icon itself.
				yield break;
			case 13002001:// 文字数オーバー
				textNum = eLocTextNum.EntryNameErr2;
				break;
			case 13002002:// 変更不可文字
				textNum = eLocTextNum.EntryNameErr3;
				break;
			case 13002003:// 同一プロフィール名NG
				textNum = eLocTextNum.EntryNameErr4;
				break;
			case 13002004:// パラメタなし
				textNum = eLocTextNum.SetProfileErr1;
				break;
			case 13002005:// メンテ中
				textNum = eLocTextNum.SetProfileErr2;
				break;
			case 13002006:// プロフィール変更不可（管理者によるもの）
				textNum = eLocTextNum.SetProfileErr3;
				break;
			case 13002007:// パラメタ不正 ユーザー情報
				textNum = eLocTextNum.SetProfileErr4;
				break;
			case 13002008:// パラメタ不正：テーブル
				textNum = eLocTextNum.SetProfileErr5;
				break;
			case 13002009:// パラメタ不正：テーブルＩＤなし
				textNum = eLocTextNum.SetProfileErr5;
				break;
			case 13002014:// 無料ガチャ時にダイヤ消費不可、つまるところあと1000ダイヤ以上もっていないと変更できない
				textNum = eLocTextNum.EntryNameErr6;
				break;
			case 13002010:// DB接続エラー
				textNum = eLocTextNum.SetProfileErr6;
				break;
			case 13002011:// DB変更エラー
				textNum = eLocTextNum.SetProfileErr7;
				break;
			case 13002012:// DB接続エラー(TRANSACTION)
				textNum = eLocTextNum.SetProfileErr8;
				break;
			case 13002013:// DB変更エラー(TRANSACTION)
				textNum = eLocTextNum.SetProfileErr9;
				break;

			case 13002015:// コメント URL付与不可
				textNum = eLocTextNum.SendSoliloquyErr9;
				break;
			case 13002016:// コメント 改行文字過多（8行以上不可）
				textNum = eLocTextNum.SendSoliloquyErr9;
				break;
			default:
				LanritecDebug.LogError("想定外のエラー", GetType().Name);
				break;
		}
        // Non-success codes end in an awaited error dialog. CrBbsIconSelect then goes on to redraw
        // the icon from whatever DataUserInfo holds.
        yield return StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_OK(_uiroot, CommonDialogManager.eTitleKind.Error,
						LocalizeText.GetLocalizeTextFormat(textNum), true
						));
	}
	#endregion

	#endregion


	#region 何かボタンが押されたとき用
	/// <summary>
	/// OK and Cancel both only close the window.
	/// </summary>
	public void  PushOK(){ CloseWindow(); }	// ボタン処理
	public void PushCancel(){ CloseWindow(); /* ※ここでは何もせずにウィンドウを閉じるだけ */ }	// ボタン処理
	#endregion

	#region ウィンドウ表示完了、ウィンドウ消し始めのコールバック
	/// <summary>
	/// Popup animation callbacks with empty bodies.
	/// </summary>
	public void  OnFinishedPopup()	{}	// ウィンドウ表示完了
	public void  OnFinishedPopdown(){}	// ウィンドウ消し始め
	#endregion
}
