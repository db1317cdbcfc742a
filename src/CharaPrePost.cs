/*
 * Prepares and tears down the character screen around a scene change. PreProcess checks the user's
 * tutorial progress and awake flag, creates the story and loads the matching story data one set at
 * a time, then downloads BGM bgm_002 and starts it. PostProcess releases the portrait cache and
 * the BGM bundles, unloads the Chara_PowerUp and Chara_Team sub scenes if they are loaded and no
 * scene load is in progress, frees unused assets and finally sends the deck change request.
 */
using UnityEngine;
using System.Collections;

public class CharaPrePost : GameMgrPrePostMonoBehaviour
{
    readonly string _tagLog = "CharaPrePost";

    public override IEnumerator PreProcess()
    {
        // キャラ強化の最初のチュートリアルが始まる
        if (DataUserInfo.Data.Tutorial.progress == Define.eTutorial.LevelUp)
        {
            // Each load is awaited before the next one starts, so the story data sets arrive in
            // order.
            StoryBase.CreateStory(null, false);
            // ロード画面の表示が完了するまで待つ
            yield return GameManager.Instance.StartCoroutine(StoryBase.CrLoadStoryData(9911));
            // ロード画面の表示が完了するまで待つ
            yield return GameManager.Instance.StartCoroutine(StoryBase.CrLoadStoryData(9912));
            // ロード画面の表示が完了するまで待つ
            yield return GameManager.Instance.StartCoroutine(StoryBase.CrLoadStoryData(9913));
        }


        //進化のチュートリアル
        if (DataUserInfo.Data.Tutorial.progress == Define.eTutorial.Evolution)
        {
            StoryBase.CreateStory(null, false);

            // ロード画面の表示が完了するまで待つ
            yield return GameManager.Instance.StartCoroutine(StoryBase.CrLoadStoryData(9841));

            // ロード画面の表示が完了するまで待つ
            yield return GameManager.Instance.StartCoroutine(StoryBase.CrLoadStoryData(9842));

            // ロード画面の表示が完了するまで待つ
            yield return GameManager.Instance.StartCoroutine(StoryBase.CrLoadStoryData(9843));

            // ロード画面の表示が完了するまで待つ
            yield return GameManager.Instance.StartCoroutine(StoryBase.CrLoadStoryData(9844));
        }

        //覚醒のチュートリアル
        if (DataUserInfo.Data.StartTutorialFlag.awake)
        {
            // This check reads a separate flag rather than progress, so it can run after one of
            // the two blocks above; here CreateStory gets true instead of false.
            StoryBase.CreateStory(null, true);

            // ロード画面の表示が完了するまで待つ
            yield return GameManager.Instance.StartCoroutine(StoryBase.CrLoadStoryData(9710));
        }

        // The download is awaited so the BGM is present before PlayBGM starts it.
        yield return GameManager.Instance.StartCoroutine(SoundUtil.CrBgmDownload(LanritecSndEnum.eName.bgm_002));

        // 依存関係によりBGMが最初に書けているので、起動する
        LanritecSndChannel.Instance.PlayBGM(LanritecSndEnum.eName.bgm_002, LanritecSndChannel.eSwicthBgm.Stop, LanritecSndGroup.eSubGroup.Non, 0.0f);
    }

    public override IEnumerator PostProcess()
    {
        ABLoaderCharaPortrait.ReleaseDic();
        LanritecAssetBundleLoader.ReleaseAssetBundle(InterfaceABCache.eGroup.Bgm);

        //サブシーンからの飛び先を書いた後開くと動かなくなる場合があるため
        if (!LanritecSceneManager.Instance.IsLoading)
        {
            if (LanritecSceneManager.Instance.GetSceneByName("Chara_PowerUp").isLoaded)
            {
                LanritecSceneManager.Instance.UnLoadSubScene("Chara_PowerUp", false);
            }
            if (LanritecSceneManager.Instance.GetSceneByName("Chara_Team").isLoaded)
            {
                LanritecSceneManager.Instance.UnLoadSubScene("Chara_Team", false);
            }
        }

        // Runs after the releases and sub-scene unloads so the assets they held can be freed.
        Resources.UnloadUnusedAssets();
        //デッキチェンジAPIを呼ぶ
        yield return ApiDeckChange();
    }

    private IEnumerator ApiDeckChange()
    {

        IEnumerator cr = Api_20001_DeckChange.CrApiComm();

        yield return GameManager.Instance.StartCoroutine(cr);

        // After the coroutine ends, Current still holds its last yielded value; this cast relies
        // on that value being the API response.
        LanritecApi.LanritecApiRes res = (LanritecApi.LanritecApiRes)cr.Current;

        eLocTextNum text = eLocTextNum.CommonErr1;

        switch (res.HandlingCode)
        {
            // Code 0 ends the method with nothing logged.
            case 0:
                yield break;
            case 20001001:      //20001001:指定したデッキ番号が不正です
                text = eLocTextNum.CommonErr1;
                break;
            case 20001002:      //20001002:指定したキャラを所有していません
                text = eLocTextNum.CommonErr1;
                break;
            case 20001003:      //20001003:編成キャラが重複しています
                text = eLocTextNum.CommonErr1;
                break;
            case 20001004:      //20001004:指定したキャラが必要かLvに達していません
                text = eLocTextNum.CommonErr1;
                break;
            case 20001005:      //20001005:おにまるが登録されていません
                text = eLocTextNum.CommonErr1;
                break;
        }

        // Every non-zero code, listed or not, reaches this log with CommonErr1, because text
        // starts at that value and each listed case sets it again; no retry or dialog follows.
        LanritecDebug.LogError(LocalizeText.GetLocalizeTextFormat(text), _tagLog);

    }
}
