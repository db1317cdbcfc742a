/*
 * Watches for the device back key each frame and reacts by the active scene. On Title it asks
 * whether to quit the app, on the listed main scenes it does nothing, and anywhere else it pops
 * the scene stack. Awake creates the UI event manager and publishes it through a static field that
 * other classes share.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// シーン遷移管理
/// </summary>
public class MetaSceneManager : MonoBehaviour
{
    // オブジェクトのロード等はGameManagerのインスタンス（＝GameManagerのオブジェクト）で呼ぶ必要がある
    // 他のクラス中でシーン遷移をしたくなったらGameManager.FinishGameState(GameManager.GetTargetNextState(eGameState.X), null);
    // ここに書いてあることも考えて理解して使ってね！

    // UI操作抽象化クラス
    public static SyvoraUIEventMgr SyvoraUIEvtMgr;

    void Awake()
    {
        SyvoraUIEvtMgr = SyvoraUIEventMgr.MgrAddComponent(this.gameObject, true);
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (SyvoraUIEvtMgr.CheckPressBackkey(false, false, false))
        {
            var nowScene = LanritecSceneManager.Instance.GetActiveScene();
            // Unlisted scenes fall to default, so any other scene pops back to the previous one
            // unless its name is added to the ignore list.
            switch (nowScene.name)
            {
                case "Title":
                    // UI events are rejected before the dialog opens, so further presses don't
                    // start more exit dialogs; only a Cancel reply in CrExitApp re-enables them.
                    SyvoraUIEvtMgr.UIEventReject = true;
                    StartCoroutine(CrExitApp());
                    break;
                case "Friend":
                case "Shop":
                case "Chara":
                case "Gacha":
                case "Gacha_Direction":
                case "MultiMain":
                case "Quest":
                case "ExtraQuest":
                case "Menu":
                case "Mission":
                case "Battle":
                case "Result":
                case "EntryName":
                case "Home":
                    break;
                default:
                    SyvoraUIEvtMgr.UIEventReject = true;
                    GameManager.FinishGameState(GameManager.eDicideNextGameState.StackPop);
                    break;
            }
        }
    }

    #region プライベートメソッド

    /// <summary>
    /// 端末の「戻る」ボタンを押した
    /// </summary>
    private IEnumerator CrExitApp()
    {
        SyvoraUIEvtMgr.UIEventReject = true;
        IEnumerator crDialog = LanritecErrorEvent.Instance.CrMessageDialog(LocalizeText.GetLocalizeErrTextFormat(26),
            LanritecErrorEvent.eDlgType.AppMessageOkCancel);
        yield return StartCoroutine(crDialog);
        // Cancel restores UI input; any other reply quits the app.
        if ((LanritecErrorEvent.eDlgReply)crDialog.Current == LanritecErrorEvent.eDlgReply.Cancel)
        {
            SyvoraUIEvtMgr.UIEventReject = false;
        }
        else
        {
            Application.Quit();
        }
    }

    #endregion
}
