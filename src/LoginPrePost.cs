/*
 * Runs the login phase of the game state machine as one coroutine. It waits for asset bundle
 * setup, refreshes master data, logs in when a tid is stored, downloads the content set picked
 * from tutorial progress, preloads shared resources, then gives GameManager the next state. A
 * stored tid splits the flow: without one it stays on the boot path and ends at the name entry
 * state; with one it logs in and shortcuts to the saved entry point. On an initialization or
 * download error the coroutine reports it and then yields forever, so FinishGameState is never
 * reached.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class LoginPrePost : GameMgrPrePostMonoBehaviour
{
    const string _tagLog = "LoginPrePost";

    #region PreProcess()

    /// <summary>
    /// Snapshot of the per-table master hashes from the last fetch; null means master data has not
    /// been fetched yet in this process, so EntryGetMasterData then fetches every table.
    /// </summary>
    static Dictionary<string, string> _hashMaster = null;

    public override IEnumerator PreProcess()
    {
        // AssetBundleの初期化
        InitABManager();
        while (false == CheckFinishInitSingleton_ABManager())
        {
            yield return null;
        }
        if (LanritecAssetBundleManager.IsInited == LanritecAssetBundleManager.eInitState.Error)
        {
            LanritecErrorEvent.Instance.ErrorStandard();
            // Parks the coroutine after reporting the error, so none of the later loading or the
            // state change runs.
            while (true) { yield return null; }
        }

        // マスターデータを更新する
        yield return StartCoroutine(EntryGetMasterData());

        // ダウンロード処理のリクエストタイミングを設定する
        Api_01001_GetDownloadContents.eReqTiming reqTiming = Api_01001_GetDownloadContents.eReqTiming.StdLogin;

        if (string.IsNullOrEmpty(LanritecApi.Tid))
        {
            // tidが空ならゲーム開始前の状態だから、まずはチュートリアルのダウンロードを先に行う
            reqTiming = Api_01001_GetDownloadContents.eReqTiming.Boot;
        }
        else
        {
            // クラスマネージャで使うからここで読む
            yield return StartCoroutine(CrApiLogin());
            // Progress that is not Clear and is at or before StoryOpening requests the Tutorial1
            // set; otherwise a user still flagged as in tutorial gets Tutorial2, and anyone else
            // keeps StdLogin. This depends on CrApiLogin having filled DataUserInfo just above.
            if (DataUserInfo.Data.Tutorial.progress != Define.eTutorial.Clear && DataUserInfo.Data.Tutorial.progress <= Define.eTutorial.StoryOpening)
            {
                reqTiming = Api_01001_GetDownloadContents.eReqTiming.Tutorial1;
            }
            else if (DataUserInfo.Data.IsTutorial)
            {
                reqTiming = Api_01001_GetDownloadContents.eReqTiming.Tutorial2;
            }
        }
        // Downloads the resource list for the chosen timing; success is read back afterwards from
        // the asset bundle manager's init state, which must be Done to continue.
        yield return StartCoroutine(LanritecGetDlList.CrDownloadResources(reqTiming, false));

        // ダウンロード処理がエラーで終了しているならエラー処理
        if (LanritecAssetBundleManager.IsInited != LanritecAssetBundleManager.eInitState.Done)
        {
            LanritecErrorEvent.Instance.ErrorStandard();
            while (true) { yield return null; }
        }

        // ローディング画面の画像(Loading_xxx)を追加DLしているかもしれないので、ロードする
        yield return StartCoroutine(Loading.CrAppendLoadingImage());

        // 次の処理でモジュールが必要なので最初にロードしておく
        yield return StartCoroutine(CrEntryGetLocalizeText());

        // アイコンも何回もロードするので最初に読んでおく
        yield return StartCoroutine(ABLoaderIcons.CrLoadIconAssetBundle());

        // サウンドデータのロード
        yield return StartCoroutine(SnkpSndData.Instance.CrGetScriptableObject());

        // キャラのUV矩形データのロード
        yield return StartCoroutine(CharaUVRects.Instance.CrLoadScriptableObject());

        // どちらの処理に移行するかを選択する
        GameMgrSceneStack.SceneData shortcutData = null;
        GameManager.eDicideNextGameState entry = GameManager.eDicideNextGameState.Shortcut;
        if (string.IsNullOrEmpty(LanritecApi.Tid))
        {
            // tidが空ならゲーム開始前の状態だから、通常のタイトルオープニングに移行する
            entry = GameManager.eDicideNextGameState.ToEntryName;
        }
        else
        {
            // ショートカットなので戦闘中断なら確認
            entry = GameManager.eDicideNextGameState.Shortcut;

            // 戦闘中断中なら再開するか確認する
            if (DataUserInfo.Data.EntryPoint.scene == "Battle" && DataUserInfo.Data.EntryPoint.param == "TRUE")
            {
                // The dialog coroutine's last yielded value, read through Current after it ends,
                // is the user's reply. Only Cancel deletes the suspended battle and retargets the
                // entry point to Home with an empty param; any other reply keeps Battle/TRUE so
                // the shortcut resumes it.
                IEnumerator crDialog = LanritecErrorEvent.Instance.CrMessageDialog(LocalizeText.GetLocalizeErrTextFormat(24), LanritecErrorEvent.eDlgType.AppMessageOkCancel);
                yield return StartCoroutine(crDialog);
                if ((LanritecErrorEvent.eDlgReply)crDialog.Current == LanritecErrorEvent.eDlgReply.Cancel)
                {
                    // バトルを削除
                    yield return GameManager.Instance.StartCoroutine(Api_09005_BattleDelete.CrApiComm());
                    // 中断しないのでResumeはしない
                    DataUserInfo.Data.EntryPoint.scene = "Home";
                    DataUserInfo.Data.EntryPoint.param = string.Empty;
                }
            }
            // ショートカット先の情報を初期化する
            if (DataUserInfo.Data.EntryPoint.scene != GameManager.eGameState.Home.ToString())
            {
                // Homeの表示をする準備をする
                yield return StartCoroutine(HomePrePost.ApiMyPageTop());
            }
            // The shortcut target is built from the entry point after any rewrite by the battle
            // dialog, so a cancelled battle shortcuts to Home.
            shortcutData = new GameMgrSceneStack.SceneData(DataUserInfo.Data.EntryPoint.scene, DataUserInfo.Data.EntryPoint.param);
        }

        // チュートリアル時のみ、タイトル画面遷移前にバックグラウンドダウンロードを開始する
        if (reqTiming == Api_01001_GetDownloadContents.eReqTiming.Tutorial1)
        {
            // Only the Tutorial1 timing hides the progress display and starts fetching the
            // Tutorial2 set in the background before the state change.
            Loading.DisableProgress();  // 進捗表示OFF
            BackgroundLoading.StartBackgroundDownload(Api_01001_GetDownloadContents.eReqTiming.Tutorial2);
        }

        // 最後に遷移先を伝えて処理を終了する
        GameManager.FinishGameState(entry, null, true, shortcutData);
    }

    public override IEnumerator PostProcess()
    {
        yield break;
    }

    /// <summary>
    /// アセットバンドル管理クラスを初期化（Update内等で呼んでください）
    /// </summary>
    private void InitABManager()
    {
    }

    /// <summary>
    /// アセットバンドル初期化完了したか確認する
    /// </summary>
    private bool CheckFinishInitSingleton_ABManager()
    {
        return true;
    }

    /// <summary>
    /// ゲーム起動時に行う初期化処理（通信あり）
    /// </summary>
    private static IEnumerator EntryGetMasterData()
    {
        // The first run fetches the special contents, then every normal table through an empty
        // table name, and stores a copy of the hash table. Later runs fetch the contents again and
        // then only tables whose key is new or whose hash differs: a snapshot {A:1, B:2} against
        // new hashes {A:1, B:3, C:4} fetches B and C but not A. Either way the snapshot is
        // replaced and event data is rebuilt afterwards.
        if (_hashMaster == null)
        {
            // 起動時処理
            LanritecDebug.Log("EntryGetMasterData:初回", _tagLog);
            yield return GameManager.Instance.StartCoroutine(CrApiGetMasterContents());
            yield return GameManager.Instance.StartCoroutine(CrApiGetMaster(string.Empty));
            // A copied dictionary, so the snapshot stays fixed when DataMaster.HashMasterTbl
            // changes on the next contents fetch.
            _hashMaster = new Dictionary<string, string>(DataMaster.HashMasterTbl);
        }
        else
        {
            // ゲーム中処理
            LanritecDebug.Log("EntryGetMasterData:２回目以降", _tagLog);
            yield return GameManager.Instance.StartCoroutine(CrApiGetMasterContents());
            foreach (string key in DataMaster.HashMasterTbl.Keys)
            {
                bool getTable = false;
                if (_hashMaster.ContainsKey(key) == false)
                {
                    // 前回はなかったがハッシュ取得があるならGetMasterタイミングの変更・テーブル追加があった
                    // 必ずマスター取得する
                    getTable = true;
                }
                else
                {
                    if (_hashMaster[key] != DataMaster.HashMasterTbl[key])
                    {
                        // 前回のハッシュ値と違うなら更新なので、必ずマスター取得する
                        getTable = true;
                    }
                }
                if (getTable)
                {
                    yield return GameManager.Instance.StartCoroutine(CrApiGetMaster(key));
                }
            }
            _hashMaster = new Dictionary<string, string>(DataMaster.HashMasterTbl);
        }
        // 異なるマスターを跨いで参照するマスターデータはマージする
        DataEvent.Instance.MakeEventData();
    }

    /// <summary>
    /// 通常パラメータのマスター取得
    /// </summary>
    private static IEnumerator CrApiGetMaster(string tableName)
    {
        IEnumerator cr = Api_01002_GetMaster.CrApiComm(tableName);
        yield return GameManager.Instance.StartCoroutine(cr);
    }

    /// <summary>
    /// 特殊パラメータのマスター取得
    /// </summary>
    private static IEnumerator CrApiGetMasterContents()
    {
        IEnumerator cr = Api_01003_GetMasterContents.CrApiComm(string.Empty);
        yield return GameManager.Instance.StartCoroutine(cr);
    }

    /// <summary>
    /// JSON形式テキストマスターファイル(LocalizeTextモジュール)のロードとDictionaryデータベースのセット
    /// </summary>
    private static IEnumerator CrEntryGetLocalizeText()
    {
        // Loads the LocalizeText bundle into the Temp cache group, registers every asset in it
        // under its key as a LocText, then releases the Temp group.
        yield return LanritecAssetBundleLoader.Instance.StartCoroutine(LanritecAssetBundleLoader.CrLoadAssetBundle
            ("LocalizeText", InterfaceABCache.eGroup.Temp));
        Dictionary<string, UnityEngine.Object> dic = LanritecAssetBundleLoader.GetAssetDic("LocalizeText", true);
        foreach (string key in dic.Keys)
        {
            LocalizeText.SetMasterText(key, dic[key] as LocText);
        }
        LanritecAssetBundleLoader.ReleaseAssetBundle(InterfaceABCache.eGroup.Temp);
    }

    #endregion

    /// <summary>
    /// Runs three calls in a fixed order on GameManager's coroutine host: user authentication, the
    /// online top, and a tutorial progress call passing the enum's default value. PreProcess reads
    /// tutorial progress from DataUserInfo right after this.
    /// </summary>
    public static IEnumerator CrApiLogin()
    {
        IEnumerator cr;
        cr = Api_02002_UserAuth.CrApiComm("xxxx");
        yield return GameManager.Instance.StartCoroutine(cr);

        cr = Api_14009_OnlineTop.CrApiComm();
        yield return GameManager.Instance.StartCoroutine(cr);

        yield return GameManager.Instance.StartCoroutine(Api_23001_TutorialProgress.CrApiComm_GeneralPurpose(default(Define.eTutorial)));
    }
}
