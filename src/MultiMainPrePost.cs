/*
 * Prepares and tears down the multiplayer screen. PreProcess runs in a fixed order: it drops any
 * existing Photon connection, reconnects and waits for the lobby, calls the online top and quest
 * APIs, loads one asset bundle per listed quest, and then downloads and plays the screen's BGM.
 * PostProcess releases those bundles and the portrait cache. It then disconnects and clears the
 * stored room ID unless a room manager reports that a multi quest load has started.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static LanritecApi;

public class MultiMainPrePost : GameMgrPrePostMonoBehaviour
{
    private const string _tagLog = "MultiMainPrePost";

    /// <summary>
    /// 前処理
    /// </summary>
    public override IEnumerator PreProcess()
    {
        // Reconnection starts only after PhotonNetwork.connected turns false, so the connect call
        // below begins from a disconnected client.
        yield return StartCoroutine(WaitPhotonDisconnected());

        // フォトン
        GameObject.FindWithTag("PhotonManager").GetComponent<PhotonManager>().PhotonNetworkConnect("1.1.0.05");
        bool isWaitPhotonAuthenticationSuccess = false;
        // On timeout the wait coroutine never finishes, so the API and asset steps below run only
        // after the client has joined the lobby.
        yield return StartCoroutine(WaitPhotonAuthentication((a) => { isWaitPhotonAuthenticationSuccess = a; }));

        // オンラインデータ取得API
        yield return StartCoroutine(ApiOnlineTop());
        yield return StartCoroutine(ApiQuestInfo());

        // ABロード
        yield return StartCoroutine(CrLoadMultiAB());

        // bgm
        yield return StartCoroutine(SoundUtil.CrBgmDownload(LanritecSndEnum.eName.bgm_024));
        LanritecSndChannel.Instance.PlayBGM(LanritecSndEnum.eName.bgm_024, LanritecSndChannel.eSwicthBgm.Stop, LanritecSndGroup.eSubGroup.Non, 0f);
    }

    /// <summary>
    /// 後処理
    /// </summary>
    public override IEnumerator PostProcess()
    {
        // ABのリリース
        ABLoaderMultiQuest.ReleaseAssetBundle();
        LanritecAssetBundleLoader.ReleaseAssetBundle(InterfaceABCache.eGroup.Bgm);

        // キャラ画像のアセットバンドルの解放
        ABLoaderCharaPortrait.ReleaseDic();

        // フォトンをLobby状態に戻す
        GameObject RoomManager = GameObject.FindWithTag("RoomManager");
        if (RoomManager != null)
        {
            // When a room manager exists and a multi quest load has started, the connection and
            // room ID are kept. Otherwise, including when no room manager is found, the client
            // disconnects and forgets the room.
            if (!RoomManager.GetComponent<PhotonRoomManager>().isMultiQuestLoadStart)
            {
                GameObject.FindWithTag("PhotonManager").GetComponent<PhotonManager>().PhotonNetworkDisconnect();
                DataOnline.Data.RoomID = null;
            }
        }
        else
        {
            GameObject.FindWithTag("PhotonManager").GetComponent<PhotonManager>().PhotonNetworkDisconnect();
            DataOnline.Data.RoomID = null;
        }

        yield break;
    }

    private IEnumerator ApiOnlineTop()
    {
        IEnumerator cr = Api_14009_OnlineTop.CrApiComm();
        yield return StartCoroutine(cr);
        var res = (LanritecApiRes)cr.Current;
        // Only handling code 0 counts as success. Any other code is logged and preprocessing still
        // continues.
        switch (res.HandlingCode)
        {
            case 0:
                break;

            default:
                LanritecDebug.LogError("APIのエラーハンドリングが無い", _tagLog);
                break;
        }
    }

    private IEnumerator ApiQuestInfo()
    {
        IEnumerator cr = Api_14002_OnlineQuest.CrApiComm();
        yield return StartCoroutine(cr);
        var res = (LanritecApiRes)cr.Current;
        switch (res.HandlingCode)
        {
            case 0:
                break;

            default:
                LanritecDebug.LogError("APIのエラーハンドリングが無い", _tagLog);
                break;
        }
    }

    private IEnumerator CrLoadMultiAB()
    {
        // クエストのABロード
        foreach (ApiDef.quest_infoData questinfo in DataOnline.Data.QuestList)
        {
            foreach (ApiDef.t_questData quest in questinfo.quest_list)
            {
                // Bundles load one at a time, keyed by each quest's banner_list_id. Two groups
                // holding 3 and 2 quests give five loads in sequence.
                yield return ABLoaderMultiQuest.CrLoadAssetBundle(quest.banner_list_id);
            }
        }
    }

    /// <summary>
    /// フォトンの認証待ち
    /// </summary>
    private IEnumerator WaitPhotonAuthentication(Action<bool> isSuccess)
    {
        //認証の待ち
        float TimeOutTime = 30f;
        // Polls once per frame against a 30-second budget drained by frame time. At 60 fps, about
        // 1800 frames pass before the timeout branch runs.
        while (PhotonNetwork.connectionStateDetailed != ClientState.JoinedLobby)
        {
            TimeOutTime -= Time.deltaTime;
            if (TimeOutTime <= 0)
            {
                StartCoroutine(PhotonNetworkError());
                isSuccess(false);
                PhotonNetwork.Disconnect();
                // Yielding forever after the error handling stops PreProcess from getting past the
                // authentication wait.
                while (true)
                {
                    yield return null;
                }
            }
            yield return null;
        }
        isSuccess(true);
    }

    /// <summary>
    /// フォトンとの接続がないか確認して、あるなら接続を止めさせる
    /// </summary>
    private IEnumerator WaitPhotonDisconnected()
    {
        PhotonNetwork.Disconnect();
        // Polls each frame until the disconnect above completes. If no connection existed, the
        // loop exits at once.
        while (PhotonNetwork.connected)
        {
            yield return null;
        }
    }

    private IEnumerator PhotonNetworkError()
    {
        yield return GameManager.Instance.StartCoroutine(LanritecErrorEvent.Instance.CrErrorReset("通信エラー"));
    }
}
