using System.Collections;
using UnityEngine;

/// <summary>
/// ホーム前後処理
/// </summary>
public class HomePrePost : GameMgrPrePostMonoBehaviour
{
	/// <summary>ホーム背景のアセットバンドル名</summary>
	private const string HOME_BG_AB_NAME = "home_bg";

	/// <summary>ホームで読み込む背景アセットバンドル（UIHomeManagerがここから背景テクスチャを引く）</summary>
	public static string _loadhomeBG = HOME_BG_AB_NAME;

	private const string _tagLog = "HomePrePost";

	public override IEnumerator PreProcess()
	{
		// マイページ情報（ユーザー、キャラ、デッキ、バナー、ログインボーナス...）
		yield return StartCoroutine(ApiMyPageTop());
		// チュートリアル経過（オープニングストーリー後はガチャへ進め、そのストーリーを読む）
		yield return StartCoroutine(UIHomeManager.InitLoadTutorial());
		// ミッション・キャンペーンの赤ポチ
		yield return StartCoroutine(ApiRewardsGet());

		// ホームを歩く生徒
		UIHomeManager.LoadHomeSpine = DataStudent.Instance.GetStudents();
		System.Collections.Generic.List<int> spineIds = new System.Collections.Generic.List<int>();
		foreach (DataStudent.Student student in UIHomeManager.LoadHomeSpine)
		{
			spineIds.Add(student.MCharId);
		}
		yield return StartCoroutine(ABLoaderSpineChar.CrLoadAssetBundleID(spineIds));

		// プロフィールキャラの立ち絵と背景
		yield return StartCoroutine(ABLoaderCharaHome.CrLoadAssetBundle(DataUserInfo.Data.User.Profile_t_char_id));
		yield return StartCoroutine(ABLoaderHome.CrLoadAssetBundle(_loadhomeBG));
		// イベントバナー
		yield return StartCoroutine(ABLoaderEventNews.CrLoadEventNewsArray(DataUserInfo.Data.Banners));

		yield return StartCoroutine(SoundUtil.CrBgmDownload(LanritecSndEnum.eName.bgm_002));
		LanritecSndChannel.Instance.PlayBGM(LanritecSndEnum.eName.bgm_002, LanritecSndChannel.eSwicthBgm.Stop, LanritecSndGroup.eSubGroup.Non);

		// 独り言のログ取得（タイトルで止めたポーリングを、設定に従って再開する）
		Api_LogManager.EnableGetLog(PlayerPrefsMgr.GetBool(PlayerPrefsMgr.eKey.Config_Soliloquy, true));
	}

	public override IEnumerator PostProcess()
	{
		ABLoaderHome.ReleaseDic();
		ABLoaderCharaHome.ReleaseDic();
		ABLoaderSpineChar.ReleaseAssetBundle();
		ABLoaderEventNews.ReleaseAssetBundle();
		LanritecAssetBundleLoader.ReleaseAssetBundle(InterfaceABCache.eGroup.Bgm);
		Resources.UnloadUnusedAssets();
		yield break;
	}

	/// <summary>
	/// マイページ情報取得
	/// </summary>
	public static IEnumerator ApiMyPageTop()
	{
		IEnumerator cr = Api_04001_MyPageTop.CrApiComm();
		yield return GameManager.Instance.StartCoroutine(cr);
		LanritecApi.LanritecApiRes res = (LanritecApi.LanritecApiRes)cr.Current;

		switch (res.HandlingCode)
		{
		case 0:
			yield break;
		default:
			LanritecDebug.LogError("APIのエラーハンドリングが無い", _tagLog);
			break;
		}
	}

	/// <summary>
	/// 受け取れる報酬の状況取得（ミッション・キャンペーン：ホームとメニュードックの赤ポチ用）と、ヘッダー「＋」のスタミナ・コインショップ
	/// </summary>
	public static IEnumerator ApiRewardsGet()
	{
		yield return GameManager.Instance.StartCoroutine(ShopPrePost.ApiShopTop());
		if (DataUserInfo.Data.UnlockFlag.mission)
		{
			yield return GameManager.Instance.StartCoroutine(MissionPrePost.ApiMissionTop());
		}
		// キャンペーンの解放（UnlockFlag.campaign）は開催中キャンペーンの一覧から決まるので、先に取得する
		yield return GameManager.Instance.StartCoroutine(UICampaignManager.ApiCampaignTop());
	}
}
