using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SnkpApi;
using DataMaster;
using DataCommon;

/// <summary>
/// バトル前後処理
/// </summary>
public class MissionPrePost : GameMgrPrePostMonoBehaviour
{
    /// <summary>ログのタグ</summary>
    private const string _tagLog = "MissionPrePost";

    public override IEnumerator PreProcess()
    {
        yield return StartCoroutine(SoundUtil.CrBgmDownload(SnkpSndEnum.eName.bgm_002));
        SnkpSndChannel.Instance.PlayBGM(SnkpSndEnum.eName.bgm_002, SnkpSndChannel.eSwicthBgm.Stop, SnkpSndGroup.eSubGroup.Non);

        // ミッションリスト取得
        yield return StartCoroutine(ApiMissionTop());
    }


    public override IEnumerator PostProcess()
    {
        // バンドル開放
        SnkpAssetBundleLoader.ReleaseAssetBundle(DataCommon.InterfaceABCache.eGroup.Bgm);
        yield break;
    }


    /// <summary>
    /// ミッション取得処理
    /// </summary>
    public static IEnumerator ApiMissionTop()
    {
        IEnumerator cr = Api_21001_MissionTop.CrApiComm();
        yield return GameManager.Instance.StartCoroutine(cr);
        SnkpApi.SnkpApiRes res = (SnkpApi.SnkpApiRes)cr.Current;

        switch (res.HandlingCode)
        {
            default:
                {
                    SnkpDebug.LogError("APIのエラーハンドリングが無い", _tagLog);
                }
                break;

            case 0:
                // ミッション情報反映
                yield break;
        }
    }
}
