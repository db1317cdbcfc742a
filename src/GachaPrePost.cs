/*
 * Prepares and tears down the gacha scene for the game manager. PreProcess loads two story scripts
 * while the tutorial is at the gacha step, then fetches the gacha top data from the API and loads
 * a bundle for each gacha. It then rebuilds the event character list from that data and downloads
 * and plays the BGM. PostProcess releases the gacha and BGM bundles and unloads unused assets.
 */
using System.Collections;

public class GachaPrePost : GameMgrPrePostMonoBehaviour
{
	private readonly string _tagLog = "GachaPrePost";

	public override IEnumerator PreProcess()
	{
		if (DataUserInfo.Data.Tutorial.progress == Define.eTutorial.Gacha)
		{
			StoryBase.CreateStory();
			// The story loads run on GameManager's coroutine runner, not on this component.
			yield return GameManager.Instance.StartCoroutine(StoryBase.CrLoadStoryData(9811));
			yield return GameManager.Instance.StartCoroutine(StoryBase.CrLoadStoryData(9812));
		}
		yield return StartCoroutine(ApiGachaTop());
		yield return StartCoroutine(CrLoadGachaTopAB());
		MakeEventCharaList();
		yield return StartCoroutine(SoundUtil.CrBgmDownload(LanritecSndEnum.eName.bgm_002));
		LanritecSndChannel.Instance.PlayBGM(LanritecSndEnum.eName.bgm_002, LanritecSndChannel.eSwicthBgm.Stop, LanritecSndGroup.eSubGroup.Non);
	}

	public override IEnumerator PostProcess()
	{
		ABLoaderGacha.ReleaseAssetBundle();
		LanritecAssetBundleLoader.ReleaseAssetBundle(InterfaceABCache.eGroup.Bgm);
		UnityEngine.Resources.UnloadUnusedAssets();
		yield break;
	}

	private IEnumerator ApiGachaTop()
	{
		IEnumerator cr = Api_15001_GachaTop.CrApiComm();
		yield return StartCoroutine(cr);
		// When the API coroutine finishes, the last value it yielded is read as the response.
		LanritecApi.LanritecApiRes lanritecApiRes = (LanritecApi.LanritecApiRes)cr.Current;
		int ret = lanritecApiRes.HandlingCode;
		// A handling code of zero returns at once. Any other code only logs an error, and
		// PreProcess then continues.
		if (ret != 0)
		{
		}
		else
		{
			yield break;
		}
		LanritecDebug.LogError("APIのエラーハンドリングが無い", _tagLog);
	}

	private IEnumerator CrLoadGachaTopAB()
	{
		foreach (ApiDef.m_gachaData gacha in DataGacha.Data.GachaList)
		{
			// Bundles load one at a time, in GachaList order.
			yield return ABLoaderGacha.CrLoadAssetBundleGachaTop(gacha.id);
		}
	}

	private void MakeEventCharaList()
	{
		// The list is cleared first, so repeated runs rebuild it. An item marked for_event is
		// added once for each time it appears in any step of any gacha.
		DataGacha.Data.EventCharaList.Clear();
		foreach (ApiDef.m_gachaData gacha in DataGacha.Data.GachaList)
		{
			foreach (ApiDef.m_gacha_stepData gachaStep in gacha.steps)
			{
				foreach (ApiDef.m_gacha_itemData gachaItem in gachaStep.items)
				{
					if (gachaItem.for_event == 1)
					{
						DataGacha.Data.EventCharaList.Add(gachaItem.item_id);
					}
				}
			}
		}
	}
}
