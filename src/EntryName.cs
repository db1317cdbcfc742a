/*
 * Runs the name-entry screen. Start puts a random localized name in the input field and sets the
 * labels. The random button swaps in another random name. The OK button copies the field into
 * DataUserInfo.Data.User.Name and starts CrEntryName, which checks the name locally, registers it
 * with the server, and then either leaves the game state or shows a localized error balloon. UI
 * input is rejected from the OK press until the error path releases it, so a second press cannot
 * start a second registration.
 */
using UnityEngine;
using System.Collections;


/// <summary>
/// 名前決定画面
/// </summary>
public class EntryName : MonoBehaviour
{
    [SerializeField] private GameObject _uiRoot;
    [SerializeField] private UIInput _inputForm;

    private SyvoraUIEventMgr _syvoraUIEventMgr;
    /// <summary>
    /// Set by every GetRandomName call, so an error restores the last random name rather than the
    /// text the player typed.
    /// </summary>
    private string _defaultName = string.Empty;     // エラー時に入力欄へ戻す名前文字列


    private void Start()
    {
        _syvoraUIEventMgr = SyvoraUIEventMgr.MgrAddComponent(this.gameObject, true);

        _inputForm.value = GetRandomName();

        // Find uses these child paths as written; if "Description Lbl" or "OK Btn/Label" is
        // renamed under the UI root, Find returns null and Start throws here.
        _uiRoot.transform.Find("Description Lbl").GetComponent<UILabel>().text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.EntryNameText1);
        _uiRoot.transform.Find("OK Btn/Label").GetComponent<UILabel>().text     = LocalizeText.GetLocalizeTextFormat(eLocTextNum.EntryNameText4);

        Api_23003_TutorialLucky.ApiComm(Api_23003_TutorialLucky.eKPI.NameEntry);
    }

    /// <summary>
    /// 「これにけってい！」ボタンの入力受付。
    /// </summary>
    public void OnPushOK()
    {
        // 画面切り替え中などは反応しない
        if (!_syvoraUIEventMgr.IsUIEventAcceptable(true, false))
            return;
        // Stays set during the registration and is cleared only on the error path at the end of
        // CrEntryName; on success the screen is left with it still set.
        _syvoraUIEventMgr.UIEventReject = true;

        DataUserInfo.Data.User.Name = _inputForm.value;

        StartCoroutine(CrEntryName());
    }

    /// <summary>
    /// 「ランダムに決める」ボタンの入力受付。
    /// </summary>
    public void OnPushRandom()
    {
        // 画面切り替え中などは反応しない
        if (!_syvoraUIEventMgr.IsUIEventAcceptable(true, false))
            return;

        string t_name = string.Empty;
        t_name = GetRandomName();

        LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002);
        _inputForm.value = t_name;
    }

    /// <summary>
    /// ランダムな名前文字列を取得する。
    /// </summary>
    /// <returns>ランダムな名前文字列。重複はありうる。</returns>
    string GetRandomName()
    {
        // Random.Range with int arguments excludes the upper bound, so with a count of 5 it
        // returns 1 to 5, which numbers the localized entries from 1.
        _defaultName = LocalizeText.GetLocalizeText( eLocalizeText.LocRandomName, UnityEngine.Random.Range( 1, LocalizeText.GetLocalizeTextCount( eLocalizeText.LocRandomName ) + 1 ) );

        return _defaultName;
    }

    /// <summary>
    /// APIでお名前を登録しにいく。
    /// </summary>
    IEnumerator CrEntryName()
    {
        int t_errorCode = 0;
        // 念のためクライアント側でもチェック。
        if( string.IsNullOrEmpty( DataUserInfo.Data.User.Name ) )
            t_errorCode = 2001001;          // クライアント側で見てわかる間違い
        // Runs after the empty check, so when both checks match, the whitespace code 2001004 is
        // the one kept.
        if (LanritecUtilSmallThings.IsNullOrWhiteSpace(DataUserInfo.Data.User.Name))
            t_errorCode = 2001004;          // 文字入力欄が空白

        if (t_errorCode == 0)
        {
            // サーバーに登録と妥当性チェックをさせる。
            IEnumerator t_cr = Api_02001_UserRegist.CrApiComm(DataUserInfo.Data.User.Name, DataUserInfo.Data.User.Region);
            yield return GameManager.Instance.StartCoroutine(t_cr);

            // コールの結果情報取得。
            LanritecApi.LanritecApiRes t_res = (LanritecApi.LanritecApiRes)t_cr.Current;
            t_errorCode = t_res.HandlingCode;
        }

        eLocTextNum t_eLocTextNum = eLocTextNum.EntryNameErr1;

        switch (t_errorCode)
        {
            case 0:
                LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002);
                GameManager.FinishGameState(GameManager.eDicideNextGameState.Default, new GameMgrSceneStack.SceneData(), false);
                yield break;
            case 2001001:
                t_eLocTextNum = eLocTextNum.EntryNameErr1;
                break;
            case 2001002:    // 禁止単語
                t_eLocTextNum = eLocTextNum.EntryNameErr2;
                break;
            case 2001003:
                t_eLocTextNum = eLocTextNum.EntryNameErr3;
                break;
            case 2001004:    // 文字入力欄が空白
                t_eLocTextNum = eLocTextNum.EntryNameErr4;
                break;
            case 2001006:
                t_eLocTextNum = eLocTextNum.EntryNameErr1;
                break;
            case 2001007:
                t_eLocTextNum = eLocTextNum.EntryNameErr7;
                break;
            // Logs, then yields every frame with no end, so input stays rejected and the balloon
            // below is never reached.
            default: // それ以外は処理を止める。
                LanritecDebug.LogError(LocalizeText.GetLocalizeTextFormat(eLocTextNum.CommonErr2), GetType().Name);
                while (true)
                    yield return null;
        }

        LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_003);
        // Shows the message over the input field for 1.5 seconds, centered; the steps after it
        // restore the name and accept input again.
        CommonDialogManager.Instance.ShowBalloonPopup(_inputForm.gameObject, Vector3.zero, LocalizeText.GetLocalizeTextFormat(t_eLocTextNum), 1.5f, NGUIText.Alignment.Center);
        _inputForm.value = _defaultName;
        _syvoraUIEventMgr.UIEventReject = false;
    }
}
