/*
 * Runs the title screen. Start sets up the UI event manager, the BGM, and the SE and voice volumes
 * from saved config, and may sign in to Google Play. For a user without a tid it also hides the
 * inquiry and cache buttons, shows the transfer prompt and sends the title KPI. Button handlers
 * open dialogs or the browser, clear cached downloads or open the transfer window, most after
 * checking that UI events are acceptable. The start button runs CrStart, which may demand repeated
 * confirmations before using the Master server config, shows the terms dialog for a user without a
 * tid, and finally finishes the state with the default next state.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// タイトル画面の動作を決める
/// </summary>
public class Title : MonoBehaviour
{    
    #region メンバー変数

    [SerializeField]
    private GameObject  _selectScene;
    [SerializeField]
    private GameObject  _textAppInfo;
    [SerializeField]
    private GameObject  _objInquiry;
    [SerializeField]
    private GameObject  _objClearCache;
    [SerializeField]
    private GameObject  _objTransfer;
    [SerializeField]
    private GameObject  _objGooglePlay;
    [SerializeField]
    private GameObject  _objUIRoot;
    [SerializeField]
    private UITakeoverWindow _takeoverPrefab;       // 引き継ぎ画面

    #endregion

    #region プライベートメンバー変数

    private SyvoraUIEventMgr _syvoraUIEventMgr;
    private bool _unityOrDebug;         // エディタ実行かDebug版で起動しているか(通信先切り替え処理に使用)
    private bool _sendTutorialLucky;    // タイトル表示ラッキーKPI送信済みか
    #endregion

    #region MonoBehaviour派生メソッド
    
    void Start()
    {
        _syvoraUIEventMgr = SyvoraUIEventMgr.MgrAddComponent(this.gameObject, false);

        Api_LogManager.EnableGetLog(false);     // タイトル画面では、ログ取得を行わない。

        // Homeボイスのロードを掛ける
        SnkpSndData.Instance.LoadFromResources(LanritecSndEnum.eName.bgm_008);

        // Starts bgm_008 right after loading it; the volume calls below then apply the saved
        // config.
        LanritecSndChannel.Instance.PlayBGM(LanritecSndEnum.eName.bgm_008, LanritecSndChannel.eSwicthBgm.Stop, LanritecSndGroup.eSubGroup.Non, 0.0f);

        // PlayerPrefsに保存されているかで切り替える
		if (PlayerPrefsMgr.GetBool(PlayerPrefsMgr.eKey.Config_BGM, true))
		{
			// The BGM config flag defaults to true when unsaved and sets the BGM group to full or
			// zero volume; the SE flag drives both the SE and VOICE groups.
			LanritecSndChannel.Instance.SetMainGroupVolume(LanritecSndGroup.eMainGroup.BGM, 1.0f);
		}
		else
		{
			LanritecSndChannel.Instance.SetMainGroupVolume(LanritecSndGroup.eMainGroup.BGM, 0.0f);
		}
		if (PlayerPrefsMgr.GetBool(PlayerPrefsMgr.eKey.Config_SE, true))
		{
			LanritecSndChannel.Instance.SetMainGroupVolume(LanritecSndGroup.eMainGroup.SE, 1.0f);
			LanritecSndChannel.Instance.SetMainGroupVolume(LanritecSndGroup.eMainGroup.VOICE, 1.0f);
		}
		else
		{
			LanritecSndChannel.Instance.SetMainGroupVolume(LanritecSndGroup.eMainGroup.SE, 0.0f);
			LanritecSndChannel.Instance.SetMainGroupVolume(LanritecSndGroup.eMainGroup.VOICE, 0.0f);
		}
        // チュートリアル中なら各ボタンを非表示にする
        if (string.IsNullOrEmpty(LanritecApi.Tid))
        {
            _objInquiry.SetActive(false);
            _objClearCache.SetActive(false);
            // 引き継ぎは必ず押させる
            ConfirmTransfer();
        }

        _selectScene.SetActive( false );
        _textAppInfo.SetActive( false );

        // GooglePlayServiceログイン
        if (UnityEngine.PlayerPrefs.GetInt("GPGS CHECK") != 1)
        {
            // A saved "GPGS CHECK" of 1, written when the user logs out through OnGooglePlay,
            // skips the automatic sign-in on later starts.
            if (SingletonMonoBehaviour<GooglePlayManager>.Instance.IsConnected() == false)
            {
                SingletonMonoBehaviour<GooglePlayManager>.Instance.Login();
            }
        }

        if (string.IsNullOrEmpty(LanritecApi.Tid) && _unityOrDebug == false)
        {
            Api_23003_TutorialLucky.ApiComm(Api_23003_TutorialLucky.eKPI.Title, false);
            // Marks the title KPI as sent, so CrStart does not send it a second time.
            _sendTutorialLucky = true;
        }
    }

    void Update()
    {
    }

    #endregion

    #region プライベートメソッド

    /// <summary>
    /// スタート時に引き継ぎを必ず見せる
    /// </summary>
    private void ConfirmTransfer()
    {
        // Only the third callback acts: it opens the transfer window through OnTransfer, which
        // applies its own UI event check.
        StartCoroutine(CommonDialogManager.Instance.CrMessageDialogEx(_objUIRoot,
            CommonDialogManager.eTitleKind.Title_TakeOver,
            LocalizeText.GetLocalizeErrTextFormat(17),
            true,
            () => { /*pass なんも起こんない*/ }, LocalizeText.GetLocalizeErrTextFormat(18),
            () => { /*pass なんも起こんない*/},LocalizeText.GetLocalizeErrTextFormat(19),
            () => { OnTransfer(); /*引き継ぎするよ*/},
			false,
			true));
    }

        /// <summary>    
        /// タイトル画面を閉じる   
        /// </summary> 
    private void FinishTitle()
    {
        // Input stays rejected from here, so no other button can act while the state change runs.
        _syvoraUIEventMgr.UIEventReject = true;
        GameManager.FinishGameState( GameManager.eDicideNextGameState.Default , null, true, null );
    }

    #endregion

    #region パブリックメソッド
    
    /// <summary>
    /// シーン選択画面を開く
    /// </summary>
    public void OnStart()
    {
        // The acceptability check comes first, so a rejected press plays no sound and starts no
        // coroutine.
        if (_syvoraUIEventMgr.IsUIEventAcceptable(true, false) == false) return;

        // SE
        LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_001_s, LanritecSndGroup.eSubGroup.Non);
        
        // スタートしますよダイアログ

        StartCoroutine(CrStart());
    }

    /// <summary>
    /// オンラインTop処理
    /// </summary>
    private IEnumerator CrStart()
    {
        // Each loop pass shows two confirmation dialogs, so three passes mean six confirmations
        // before continuing. The callbacks capture the local flags; every one sets finish, and all
        // but one per dialog also set cancel. In the first dialog only the second callback
        // continues, and in the second dialog only the third does.
        if (_unityOrDebug && InterfaceNetwork.GetServerCfg() == InterfaceNetwork.eServerCfg.Master)
        {
            // エディタ起動かdebug版で起動しているかつ、本番サーバに行こうとしている場合は確認ダイアログを出す
            string message = "UnityEditorまたはデバッグ版で\n本番サーバに接続します。\n[ffaaaa]本番データやKPIに影響を与えるので\n必要な場合以外は接続しないで下さい。\n[33ff33]接続しますか？\n[0000aa]6回繰り返すと接続します。";
            for( int i = 0; i < 3; ++i )
            {
                bool cancel = false;
                bool finish = false;
                StartCoroutine( CommonDialogManager.Instance.CrMessageDialogEx( _objUIRoot, 
                                                                                CommonDialogManager.eTitleKind.Confirm, 
                                                                                message, true,
                                                                                ()=>{ finish = true; cancel = true;}, "接続する",
                                                                                ()=>{ finish = true;},         "出直します",
                                                                                ()=>{ finish = true; cancel = true;},
                                                                                false,
                                                                                true ) );
                // Polls once per frame until one of the dialog's callbacks has run.
                while( finish == false )
                {
                    yield return null;
                } // ダイアログが表示されている間ループ
                if( cancel == true )
                {
                    // Cancelling re-enables UI events before leaving, so the title buttons work
                    // again.
                    _syvoraUIEventMgr.UIEventReject = false;
                    yield break;
                }

                cancel = false;
                finish = false;
                StartCoroutine( CommonDialogManager.Instance.CrMessageDialogEx( _objUIRoot, 
                                                                                CommonDialogManager.eTitleKind.Confirm, 
                                                                                message, true,
                                                                                ()=>{ finish = true; cancel = true;}, "帰ります",
                                                                                ()=>{ finish = true; cancel = true;},"必要です",
                                                                                ()=>{ finish = true;},
                                                                                false,
                                                                                true ) );
                while( finish == false )
                {
                    yield return null;
                } // ダイアログが表示されている間ループ
                if( cancel == true )
                {
                    _syvoraUIEventMgr.UIEventReject = false;
                    yield break;
                }
            }
        }
        // 利用規約同意ダイアログ表示(チュートリアル中のみ)
        if (string.IsNullOrEmpty(LanritecApi.Tid))
        {
            // Sends the title KPI only if Start did not, then the terms KPI, before showing the
            // terms dialog.
            if (_sendTutorialLucky == false)
            {
                Api_23003_TutorialLucky.ApiComm(Api_23003_TutorialLucky.eKPI.Title, false);
            }
            bool cancel = false;
            bool finish = false;
            Api_23003_TutorialLucky.ApiComm(Api_23003_TutorialLucky.eKPI.UserTerms, false);
            // Only the second callback lets the flow continue to FinishTitle. The third opens the
            // terms page in the browser and cancels, so the user must press start again after
            // reading. Every callback re-enables UI events.
            StartCoroutine(CommonDialogManager.Instance.CrMessageDialogEx(_objUIRoot,
                                                                            CommonDialogManager.eTitleKind.Title_AgreeTerms,
                                                                            LocalizeText.GetLocalizeErrTextFormat(20),
                                                                            true,
                                                                            () => { finish = true; cancel = true; _syvoraUIEventMgr.UIEventReject = false; }, LocalizeText.GetLocalizeErrTextFormat(21),
                                                                            () => { finish = true; _syvoraUIEventMgr.UIEventReject = false;}, LocalizeText.GetLocalizeErrTextFormat(22),
                                                                            () => { OnUserTerms(); finish = true; cancel = true; _syvoraUIEventMgr.UIEventReject = false;},
                                                                            false,
                                                                            true));
            while (finish == false)
            {
                yield return null;
            } // ダイアログが表示されている間ループ
            if (cancel == true)
            {
                yield break;
            }
        }
        // Reached when no confirmation was needed or every one was passed; a user with a tid skips
        // the terms dialog.
        FinishTitle();
    }

    /// <summary>
    ///　利用規約
    /// </summary>
    public void OnUserTerms()
    {
        if (_syvoraUIEventMgr.IsUIEventAcceptable(true, false) == false) return;

		LanritecUtilSmallThings.BootBrowser("https://www.publisher.example/official/game/terms/");
    }

    /// <summary>
    ///　お問い合わせ
    /// </summary>
    public void OnInquiry()
    {
        if (_syvoraUIEventMgr.IsUIEventAcceptable(true, false) == false) return;

        LanritecUtilSmallThings.BootBrowser("https://www.publisher.example/inquiry/");
    }

    /// <summary>
    ///　キャッシュクリア
    /// </summary>
    public void OnClearCache()
    {
        if (_syvoraUIEventMgr.IsUIEventAcceptable(true, false) == false) return;

        LanritecDebug.Log("キャッシュクリア");

        // データ削除ダイアログ
        StartCoroutine(CommonDialogManager.Instance.CrMessageDialogEx(_objUIRoot,
                                                                        CommonDialogManager.eTitleKind.Title_CacheClear,
                                                                        LocalizeText.GetLocalizeErrTextFormat(14),
                                                                     true,
                                                                        () => { }, LocalizeText.GetLocalizeErrTextFormat(15),
                                                                        () => { }, LocalizeText.GetLocalizeErrTextFormat(5),
                                                                        () => {
            // キャッシュをクリアする
            Caching.CleanCache();
            // Together with the Unity cache cleared just above, this removes the whole base
            // download folder; the app then restarts through the error event's restart coroutine.
            LanritecStorage.DeleteFolder( InterfaceFileIO.eUse.BaseDownload, string.Empty );
            LanritecSndChannel.Instance.PlaySE( LanritecSndEnum.eName.se_ui_home_001_s, LanritecSndGroup.eSubGroup.Non ); // ポン
            StartCoroutine( LanritecErrorEvent.Instance.CrRestartApp() );
        },
			false,
			true));
    }

    /// <summary>
    ///　引き継ぎ
    /// </summary>
    public void OnTransfer()
    {
        if (_syvoraUIEventMgr.IsUIEventAcceptable(true, false) == false) return;
        // 引き継ぎ画面へ
        // ラグ対策も兼ねて先読みした
        if (_takeoverPrefab == null)
        {
            // The serialized prefab is used when set; otherwise it is loaded from Resources once
            // and kept in the field, so later opens reuse it.
            _takeoverPrefab = Resources.Load<UITakeoverWindow>
                ("Prefabs/MetaGame/Home/Menu/UITakeOverWindow");
        }
        var obj = NGUITools.AddChild(_objUIRoot, _takeoverPrefab.gameObject);
        obj.name = _takeoverPrefab.name;
    }

    /// <summary>
    /// 選択画面へのリンク
    /// </summary>
    public void OnSelectScene()
    {
    }

    /// <summary>
    /// GooglePlayリンク
    /// </summary>
    public void OnGooglePlay()
    {
        if (_syvoraUIEventMgr.IsUIEventAcceptable(true, false) == false) return;
        // When connected, the dialog's third callback logs out and saves "GPGS CHECK" as 1 so
        // Start stops signing in automatically; when not connected, the button signs in directly.
        if (SingletonMonoBehaviour<GooglePlayManager>.Instance.IsConnected() == true) {

            StartCoroutine(CommonDialogManager.Instance.CrMessageDialogEx(this._objUIRoot,
                                                                            CommonDialogManager.eTitleKind.Confirm,
                                                                            LocalizeText.GetLocalizeErrTextFormat(34),
                                                                         true,
                                                                            () => { }, LocalizeText.GetLocalizeErrTextFormat(15),//キャンセル
                                                                            () => { }, LocalizeText.GetLocalizeErrTextFormat(5),
                                                                            () => {
                                                                                SingletonMonoBehaviour<GooglePlayManager>.Instance.Logout();
                                                                                UnityEngine.PlayerPrefs.SetInt("GPGS CHECK", 1);
                                                                            },
											   false,
											    true));

		} else {
			SingletonMonoBehaviour<GooglePlayManager>.Instance.Login();
		}
    }

    #endregion

    #region Debug用

    /// <summary>
    ///　削除
    /// </summary>
    public static void DeleteUserData()
    {
        LanritecApi.Tid = LanritecApi.Sid = string.Empty;
        InterfaceNetwork.eServerCfg svConfig = InterfaceNetwork.GetServerCfg();
        // Clearing Tid and Sid and deleting every PlayerPrefs entry, the sign-in flag included,
        // makes the restarted app boot as a user without a tid.
        PlayerPrefs.DeleteAll();
        // The method is static, so the restart coroutine runs on GameManager's instance.
        GameManager.Instance.StartCoroutine(LanritecErrorEvent.Instance.CrRestartApp());
    }

    #endregion

}
