/*
 * Sets up and tears down the mission screen. PreProcess downloads the bgm_002 sound bundle, starts
 * that track, then waits for the mission list request. PostProcess releases the BGM asset-bundle
 * group loaded here.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static LanritecApi;
using static DataMaster;
using static DataCommon;

/// <summary>
/// バトル前後処理
/// </summary>
public class MissionPrePost : GameMgrPrePostMonoBehaviour
{
    /// <summary>ログのタグ</summary>
    private const string _tagLog = "MissionPrePost";

    public override IEnumerator PreProcess()
    {
        // PlayBGM comes after the download so the track's data is already loaded when it starts.
        yield return StartCoroutine(SoundUtil.CrBgmDownload(LanritecSndEnum.eName.bgm_002));
        LanritecSndChannel.Instance.PlayBGM(LanritecSndEnum.eName.bgm_002, LanritecSndChannel.eSwicthBgm.Stop, LanritecSndGroup.eSubGroup.Non);

        // ミッションリスト取得
        yield return StartCoroutine(ApiMissionTop());
    }


    public override IEnumerator PostProcess()
    {
        // バンドル開放
        LanritecAssetBundleLoader.ReleaseAssetBundle(InterfaceABCache.eGroup.Bgm);
        yield break;
    }


    /// <summary>
    /// ミッション取得処理
    /// </summary>
    public static IEnumerator ApiMissionTop()
    {
        // A static method has no MonoBehaviour of its own, so the request runs on GameManager.
        // Once the request ends, cr.Current holds the last value it yielded, which is read as its
        // response.
        IEnumerator cr = Api_21001_MissionTop.CrApiComm();
        yield return GameManager.Instance.StartCoroutine(cr);
        LanritecApi.LanritecApiRes res = (LanritecApi.LanritecApiRes)cr.Current;

        switch (res.HandlingCode)
        {
            default:
                {
                    LanritecDebug.LogError("APIのエラーハンドリングが無い", _tagLog);
                }
                break;

            case 0:
                // ミッション情報反映
                yield break;
        }
    }
}
