/*
 * Sets up and tears down the friend screen as coroutines run on GameManager. PreProcess waits for
 * the friend-top API, then downloads and plays a BGM, and when the friend tutorial flag is on it
 * loads story 9741 for UIFriendManager to start. PostProcess releases the Bgm asset bundle group.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// フレンド画面の前処理・後処理
/// </summary>
public class FriendPrePost : GameMgrPrePostMonoBehaviour
{
    private const string _tagLog = "FriendPrePost";

    /// <summary>
    /// 前処理
    /// </summary>
    public override IEnumerator PreProcess()
    {
        yield return GameManager.Instance.StartCoroutine(ApiFriendTop());

        //BGM
        yield return GameManager.Instance.StartCoroutine(SoundUtil.CrBgmDownload(LanritecSndEnum.eName.bgm_002));
        // Playback starts only after the download coroutine above has finished.
        LanritecSndChannel.Instance.PlayBGM(LanritecSndEnum.eName.bgm_002, LanritecSndChannel.eSwicthBgm.Stop, LanritecSndGroup.eSubGroup.Non, 0f);

        //チュートリアル
        if (DataUserInfo.Data.StartTutorialFlag.friend)
        {
            StoryBase.CreateStory(null, false);
            yield return GameManager.Instance.StartCoroutine(StoryBase.CrLoadStoryData(9741));
        }
    }

    /// <summary>
    /// 後処理
    /// </summary>
    public override IEnumerator PostProcess()
    {
        LanritecAssetBundleLoader.ReleaseAssetBundle(InterfaceABCache.eGroup.Bgm);
        yield break;
    }

    /// <summary>
    /// フレンドトップAPI
    /// </summary>
    public static IEnumerator ApiFriendTop()
    {
        IEnumerator cr;
        cr = Api_11001_FriendTop.CrApiComm();
        yield return GameManager.Instance.StartCoroutine(cr);
    }
}
