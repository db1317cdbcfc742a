/*
 * Prepares and tears down the battle scene, and wraps the battle start, end and revival server
 * calls. PreProcess first runs AnalyzeParam, which fills the static ModeDetail and _restart fields
 * from the scene parameter. It then picks battle-start arguments by mode, tells the room manager
 * when this client is host, and loads event effect characters for normal battles. PostProcess
 * releases battle assets and sound and resets time scale. Each static Api method runs its request
 * on GameManager, reads the response from the finished coroutine's Current, returns on handling
 * code 0, and otherwise logs the code and waits on the error reset coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// @NOTE バトルシーンの前後処理(基底クラスを差し替えると制作するので念の為シングルトンにはしない)
public class BattlePrePost : GameMgrPrePostMonoBehaviour
{
    /// <summary>
    /// Log tag used by ApiBattleStart and ApiBattleEnd; ApiBattleRivival passes its own tag string
    /// instead.
    /// </summary>
    private const string _tagLog = "BattlePrePost";

    public enum eMode
    {
        Normal,
        Multi,
        Tutorial1,
        Tutorial2,
        Tutorial3,
    }
    /// <summary>
    /// Static, so the value survives scene changes and can be read elsewhere until the next
    /// AnalyzeParam overwrites it.
    /// </summary>
    public static eMode ModeDetail = eMode.Normal;

    // @NOTE 再起動であり、再従事かを取得
    private static bool _restart = false;
    /// <summary>
    /// Clears _restart first so a previous battle's flag never carries over. Example: "tutorial2"
    /// upper-cases to "TUTORIAL2", giving Tutorial2 with _restart true and the Battle2nd_Start KPI
    /// sent. "TUTORIAL2FIRST" gives Tutorial2 with neither.
    /// </summary>
    private void AnalyzeParam()
    {
        _restart = false;

        GameMgrSceneStack.SceneData sceneData = GameManager.SceneData;

        // Without scene data the battle is treated as a normal first attempt.
        if (sceneData == null)
        {
            ModeDetail = eMode.Normal;
            return;
        }

        // Param must hold a non-null first entry, since it is indexed and upper-cased without a
        // check.
        switch (sceneData.Param[0].ToUpper())
        {
            case "TUTORIAL1":
                ModeDetail = eMode.Tutorial1;
                Api_23003_TutorialLucky.ApiComm(Api_23003_TutorialLucky.eKPI.Battle1st, false);
                break;
            case "TUTORIAL2FIRST":
                ModeDetail = eMode.Tutorial2;
                break;
            case "TUTORIAL2":
                ModeDetail = eMode.Tutorial2;
                _restart = true;
                Api_23003_TutorialLucky.ApiComm(Api_23003_TutorialLucky.eKPI.Battle2nd_Start, false);
                break;
            case "TUTORIAL3FIRST":
                ModeDetail = eMode.Tutorial3;
                break;
            case "TUTORIAL3":
                ModeDetail = eMode.Tutorial3;
                _restart = true;
                Api_23003_TutorialLucky.ApiComm(Api_23003_TutorialLucky.eKPI.Battle3rd_Start, false);
                break;
            // Sets only the restart flag and leaves ModeDetail at whatever value it already held.
            case "TRUE":
                _restart = true;
                break;
            case "MULTI":
                ModeDetail = eMode.Multi;
                break;
            default:
                ModeDetail = eMode.Normal;
                break;
        }

    }

    /// <summary>
    /// AnalyzeParam must run first because every branch below reads ModeDetail or _restart.
    /// </summary>
    public override IEnumerator PreProcess()
    {
        AnalyzeParam();

        // @NOTE チュートリアルなら進捗を通知
        if (ModeDetail == eMode.Tutorial1)
        {
            yield return StartCoroutine(Api_23001_TutorialProgress.CrApiComm_GeneralPurpose(Define.eTutorial.Battle1st));
        }

        // 協力バトル処理を追記
        bool api = true;
        // The first tutorial skips the battle-start API entirely.
        if (ModeDetail == eMode.Tutorial1)
        {
            api = false;
        }

        if (api)
        {
            int cntQuestID = DataCommon.Data.Quest.QuestId;
            int cntDeckNo = 0;
            int cntHelpID = 0;
            string cntRoomID = null;
            int[] cntPlayers = null;
            bool cntRestartFlg = false;

            // @NOTE [再起動防止対策]に再挑戦だったら
            if (_restart)
            {
                // @NOTE quest_idをAPI制作者様に送らないように
                cntDeckNo = DataUserInfo.Data.ActiveDeckNo;
                // A restart sends quest id 0 with no helper, room or players and the restart flag
                // set. Only the active deck number is kept.
                cntQuestID = 0;
                cntHelpID = 0;
                cntRoomID = null;
                cntPlayers = null;
                cntRestartFlg = true;
            }
            else
            {
                // @NOTE ミッション選択画面でクエストIDを一時保存しておく、出現確認したクエストと戦闘の結果を反映させるクエストを同じにしておかないとジエン
                if (ModeDetail == eMode.Multi)
                {
                    // Cooperative battles send no deck or helper, only the room id and player list
                    // from the online data.
                    cntDeckNo = 0;
                    cntHelpID = 0;
                    cntRoomID = DataOnline.Data.RoomID;
                    cntPlayers = DataOnline.Data.PlayerList;
                }
                else
                {
                    // This branch covers normal battles and the first runs of tutorials 2 and 3.
                    cntDeckNo = DataUserInfo.Data.ActiveDeckNo;
                    cntHelpID = DataCommon.Data.Quest.HelpUserID;
                    cntRoomID = null;
                    cntPlayers = null;

					// ダメージ補正の設定
					if (DataCommon.Data.Quest.ExtraQuestData != null)
					{
						// Written only when extra quest data exists, so otherwise the previously
						// stored coefficient remains in PlayerPrefs.
						PlayerPrefs.SetFloat("damage_coefficient", DataCommon.Data.Quest.ExtraQuestData.damage_coefficient);
					}
                }

            }
            // Waits for the start request, including any error reset it triggers, before going on.
            yield return StartCoroutine(ApiBattleStart(cntQuestID, cntDeckNo, cntHelpID, cntRoomID, cntPlayers, cntRestartFlg));
        }
        // @NOTE 続けて戦闘開始するのでこの場所で、そうでないなら役割が無いのでこの場所ではなく
        // 主人が何方なのか
        GameObject phMgrObj = GameObject.FindWithTag("PhotonManager");
        // Runs in every mode, including the first tutorial. Only the master client inside a room
        // marks the host API call as finished.
        if (phMgrObj != null)
        {
            PhotonManager phMgr = phMgrObj.GetComponent<PhotonManager>();
            if (phMgr != null)
            {
                if (phMgr.GetinRoom && phMgr.GetisMasterClient)
                {
                    GameObject rmObj = GameObject.FindWithTag("RoomManager");
                    PhotonRoomManager rmMgr = rmObj.GetComponent<PhotonRoomManager>();
                    rmMgr.isHostAPICallEnd = true;
                }
            }
        }

        // @MEMO協力バトルではロードしない
        DataEvent.Master mDat = DataEvent.Instance.GetMasterData();
        // Event effect characters load only for Normal mode, so cooperative battles and tutorials
        // skip this load.
        if ( mDat.CharData != null && ModeDetail == eMode.Normal )
        {
            yield return ABLoaderEvent.CrLoadAssetBundleEffectCharas();
        }
    }

    /// <summary>
    /// Finishes on its first step with no waiting. The release calls and UnloadUnusedAssets are
    /// started here without being awaited.
    /// </summary>
    public override IEnumerator PostProcess()
    {
        // @NOTE ボイスデータの開放
        VoiceController.Instance.UnloadVoiceData();

        // @NOTE 戦闘C.T.Seのアセットバンドルの開放
        ABLoaderEvent.ReleaseAssetBundle();

        // @NOTE spine,ボイス,背景,bgm,の開放
        LanritecAssetBundleLoader.ReleaseAssetBundle(InterfaceABCache.eGroup.SpineChar);
        LanritecAssetBundleLoader.ReleaseAssetBundle(InterfaceABCache.eGroup.CharSeVo);
        LanritecAssetBundleLoader.ReleaseAssetBundle(InterfaceABCache.eGroup.StageBG);
        LanritecAssetBundleLoader.ReleaseAssetBundle(InterfaceABCache.eGroup.Bgm);
        LanritecSndChannel.Instance.StopMainGroup(LanritecSndGroup.eMainGroup.SE);

        // @MEMO 開放していないフォントデータ、リソースを開放　どこで開放するのが有効なのかわからないのでこの場所で
        LanritecTimeScale.Instance.SetTimeScale(1f);
        Resources.UnloadUnusedAssets();

        
        yield break;
    }

    /// <summary>
    /// The request runs on GameManager rather than this component. Its last yielded value must be a
    /// LanritecApiRes, because the result is cast from cr.Current after completion.
    /// </summary>
    public static IEnumerator ApiBattleStart(
            int quest_id,
            int deck_no,
            int help_user_id,
			string room_id, 
			int[] players,
            bool is_restart
        )
    {
        IEnumerator cr = Api_09001_BattleStart.CrApiComm(quest_id, deck_no, help_user_id, room_id, players, is_restart);
        yield return GameManager.Instance.StartCoroutine(cr);
        LanritecApi.LanritecApiRes res = (LanritecApi.LanritecApiRes)cr.Current;

        // Every listed code maps to BattleErr1, so the shown text is the same for all of them.
        // Unlisted codes also log that handling is missing, then use the same text.
        eLocTextNum textNum = eLocTextNum.BattleErr1;
        switch (res.HandlingCode)
        {
            case 0: yield break;
            case 9001001: textNum = eLocTextNum.BattleErr1; break;
            case 9001002: textNum = eLocTextNum.BattleErr1; break;
            case 9001003: textNum = eLocTextNum.BattleErr1; break;
            case 9001004: textNum = eLocTextNum.BattleErr1; break;
            case 9001005: textNum = eLocTextNum.BattleErr1; break;
            case 9001006: textNum = eLocTextNum.BattleErr1; break;
            case 9001007: textNum = eLocTextNum.BattleErr1; break;
            case 9001008: textNum = eLocTextNum.BattleErr1; break;
            case 9001009: textNum = eLocTextNum.BattleErr1; break;
            case 9001010: textNum = eLocTextNum.BattleErr1; break;
            case 9001011: textNum = eLocTextNum.BattleErr1; break;
            case 9001012: textNum = eLocTextNum.BattleErr1; break;
            case 9001013: textNum = eLocTextNum.BattleErr1; break;
            case 9001014: textNum = eLocTextNum.BattleErr1; break;
            case 80000001: textNum = eLocTextNum.BattleErr1; break;
            default:
                LanritecDebug.LogError("APIのエラーハンドリングが無い", _tagLog); break;

        }
        // Example message: code 9001003 logs "[9001003]" followed by the localized BattleErr1
        // text.
        LanritecDebug.LogErrorContinue("[" + res.HandlingCode + "]" + LocalizeText.GetLocalizeTextFormat(textNum), _tagLog);

        // @NOTE エラー発生時はArg.HandlingCode、ハンドリングコード
        yield return GameManager.Instance.StartCoroutine(LanritecErrorEvent.Instance.CrErrorReset("通信エラー"));

    }

    /// <summary>
    /// Sends the fields of DataCommon.Data.ToBattleEnd, which must be filled before this is called.
    /// Unlisted codes get no missing-handling message but still log and reset.
    /// </summary>
    public static IEnumerator ApiBattleEnd()
    {
        IEnumerator cr = Api_09002_BattleEnd.CrApiComm(DataCommon.Data.ToBattleEnd.quest_id, DataCommon.Data.ToBattleEnd.battle_result,
                                                        DataCommon.Data.ToBattleEnd.star, DataCommon.Data.ToBattleEnd.hp, DataCommon.Data.ToBattleEnd.endure_count,
                                                        DataCommon.Data.ToBattleEnd.damage_coin_num, DataCommon.Data.ToBattleEnd.BoxNum_g, DataCommon.Data.ToBattleEnd.BoxNum_b,
                                                        DataCommon.Data.ToBattleEnd.BoxNum_w, DataCommon.Data.ToBattleEnd.room_id);
        yield return GameManager.Instance.StartCoroutine(cr);
        LanritecApi.LanritecApiRes res = (LanritecApi.LanritecApiRes)cr.Current;

        eLocTextNum textNum = eLocTextNum.BattleErr1;
        switch (res.HandlingCode)
        {
            case 0: yield break;
            case 9002001: textNum = eLocTextNum.BattleErr1; break;
            case 9002002: textNum = eLocTextNum.BattleErr1; break;
            case 9002003: textNum = eLocTextNum.BattleErr1; break;
            case 9002004: textNum = eLocTextNum.BattleErr1; break;
            case 9002005: textNum = eLocTextNum.BattleErr1; break;
            case 9002006: textNum = eLocTextNum.BattleErr1; break;
            // This code ends the coroutine like success, with no log and no error reset.
            case 9002007: textNum = eLocTextNum.BattleErr1; yield break;
            case 9002008: textNum = eLocTextNum.BattleErr1; break;
            case 9002009: textNum = eLocTextNum.BattleErr1; break;
        }
        LanritecDebug.LogErrorContinue("[" + res.HandlingCode + "]" + LocalizeText.GetLocalizeTextFormat(textNum), _tagLog);

        // @NOTE エラー発生時はArg.HandlingCode、ハンドリングコード
        yield return GameManager.Instance.StartCoroutine(LanritecErrorEvent.Instance.CrErrorReset("通信エラー"));

    }

    /// <summary>
    /// Takes no arguments and logs under the "BattleRevivalApiWait" tag rather than _tagLog.
    /// </summary>
    public static IEnumerator ApiBattleRivival()
    {
        IEnumerator cr = Api_09003_BattleRevival.CrApiComm();
        yield return GameManager.Instance.StartCoroutine(cr);
        LanritecApi.LanritecApiRes res = (LanritecApi.LanritecApiRes)cr.Current;

        eLocTextNum textNum = eLocTextNum.BattleErr1;
        // Code 0 returns at once. Any other code logs, then waits on the error reset, as in
        // ApiBattleStart.
        switch (res.HandlingCode)
        {
            case 0: yield break;
            case 9003001: textNum = eLocTextNum.BattleErr1; break;
            case 9003002: textNum = eLocTextNum.BattleErr1; break;
            case 9003003: textNum = eLocTextNum.BattleErr1; break;
            default:
                LanritecDebug.LogError("APIのエラーハンドリングが無い", "BattleRevivalApiWait"); break;

        }
        LanritecDebug.LogErrorContinue("[" + res.HandlingCode + "]" + LocalizeText.GetLocalizeTextFormat(textNum), "BattleRevivalApiWait");

        // @NOTE エラー発生時はArg.HandlingCode、ハンドリングコード
        yield return GameManager.Instance.StartCoroutine(LanritecErrorEvent.Instance.CrErrorReset("通信エラー"));

    }  



}
