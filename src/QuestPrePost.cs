/*
 * Prepares and tears down the quest scene through the PreProcess and PostProcess coroutines.
 * PreProcess refreshes tutorial progress where needed and loads the story data for the current
 * tutorial step or the finished tutorial. It then fetches rewards, presents and the quest map
 * before it starts the scene music. When a quest target is set, it also finds the latest quest per
 * difficulty from the map data and raises IsResetTarget. PostProcess reads that flag to clear the
 * target, and it releases the event and BGM asset bundles.
 */
using static LanritecApi;
using static LanritecUtil;
using System.Collections;
using UnityEngine;

public class QuestPrePost : GameMgrPrePostMonoBehaviour
{
	private const string _tagLog = "QuestPrePost";

	public override IEnumerator PreProcess()
	{
		// Progress is read again before every check, so a refresh in an earlier branch can let a
		// later branch match in the same pass.
		if (DataUserInfo.Data.Tutorial.progress == Define.eTutorial.Gacha)
		{
			yield return GameManager.Instance.StartCoroutine(Api_23001_TutorialProgress.CrApiComm_GeneralPurpose(Define.eTutorial.GetProgress));
			yield return base.StartCoroutine(HomePrePost.ApiMyPageTop());
		}
		if (DataUserInfo.Data.Tutorial.progress == Define.eTutorial.Battle2nd || DataUserInfo.Data.Tutorial.progress == Define.eTutorial.Battle3rd)
		{
			yield return GameManager.Instance.StartCoroutine(Api_23001_TutorialProgress.CrApiComm_GeneralPurpose(Define.eTutorial.GetProgress));
		}
		bool isSelectTutorial = DataUserInfo.Data.Tutorial.progress == Define.eTutorial.SelectQuest1;
		if (isSelectTutorial)
		{
			StoryBase.CreateStory(null, false);
			yield return GameManager.Instance.StartCoroutine(StoryBase.CrLoadStoryData(9900));
			yield return GameManager.Instance.StartCoroutine(StoryBase.CrLoadStoryData(9901));
			yield return GameManager.Instance.StartCoroutine(StoryBase.CrLoadStoryData(9902));
			yield return GameManager.Instance.StartCoroutine(StoryBase.CrLoadStoryData(9903));
			yield return GameManager.Instance.StartCoroutine(StoryBase.CrLoadStoryData(9904));
			yield return GameManager.Instance.StartCoroutine(StoryBase.CrLoadStoryData(9905));
			yield return GameManager.Instance.StartCoroutine(StoryBase.CrLoadStoryData(9906));
		}
		bool isLevelUpTutorial = DataUserInfo.Data.Tutorial.progress == Define.eTutorial.LevelUp;
		if (isLevelUpTutorial)
		{
			StoryBase.CreateStory(null, false);
			yield return GameManager.Instance.StartCoroutine(StoryBase.CrLoadStoryData(9910));
		}
		bool isSelectTutorial2 = DataUserInfo.Data.Tutorial.progress == Define.eTutorial.SelectQuest2;
		if (isSelectTutorial2)
		{
			StoryBase.CreateStory(null, false);
			yield return GameManager.Instance.StartCoroutine(StoryBase.CrLoadStoryData(9920));
			yield return GameManager.Instance.StartCoroutine(StoryBase.CrLoadStoryData(9921));
			yield return GameManager.Instance.StartCoroutine(StoryBase.CrLoadStoryData(9922));
			yield return GameManager.Instance.StartCoroutine(StoryBase.CrLoadStoryData(9923));
			yield return GameManager.Instance.StartCoroutine(StoryBase.CrLoadStoryData(9924));
		}
		bool isEvolutionTutorial = DataUserInfo.Data.Tutorial.progress == Define.eTutorial.Evolution;
		if (isEvolutionTutorial)
		{
			StoryBase.CreateStory(null, false);
			yield return GameManager.Instance.StartCoroutine(StoryBase.CrLoadStoryData(9840));
		}
		bool isEnd = DataUserInfo.Data.FinishTutorial;
		if (isEnd)
		{
			StoryBase.CreateStory(null, false);
			yield return GameManager.Instance.StartCoroutine(StoryBase.CrLoadStoryData(9990));
		}
		yield return base.StartCoroutine(HomePrePost.ApiRewardsGet());
		yield return base.StartCoroutine(this.ApiGetPresentList());
		yield return GameManager.Instance.StartCoroutine(QuestPrePost.ApiQuestMap());
		yield return GameManager.Instance.StartCoroutine(SoundUtil.CrBgmDownload(LanritecSndEnum.eName.bgm_003));
		LanritecSndChannel.Instance.PlayBGM(LanritecSndEnum.eName.bgm_003, LanritecSndChannel.eSwicthBgm.Stop, LanritecSndGroup.eSubGroup.Non, 0f);
		if (DataCommon.Data.Quest.TargetItem == null)
		{
			LanritecDebug.LogError("ターゲットがnull", _tagLog);
		}
		else
		{
			// Raising this flag makes PostProcess reset the target. Zeroing LatestDifficultyId
			// lets the loops below treat any non-zero value as a found match.
			DataCommon.Data.Quest.IsResetTarget = true;
			DataQuest.Data.LatestDifficultyId = 0;
			// Tries difficulties 1 to 3 in turn, walking maps and stages in order and stopping at
			// the first stage whose progress_data entry for that difficulty equals 3.
			// LatestQuest(j + 1) keeps the last map and stage visited. For example, if only
			// difficulty 2 has such a stage, LatestQuest(1) ends on the final stage of the final
			// map, LatestQuest(2) ends on the match and LatestQuest(3) is untouched.
			for (int j = 0; j < 3; j++)
			{
				foreach (ApiDef.m_mapData map in DataQuest.Data.MapData)
				{
					DataQuest.Data.GetLatestQuest(j + 1).MapId = map.map_id;
					foreach (ApiDef.t_stageData stage in map.stage)
					{
						DataQuest.Data.GetLatestQuest(j + 1).StageId = stage.stage_id;
						if (stage.progress_data[j].progress == 3)
						{
							DataQuest.Data.LatestDifficultyId = stage.progress_data[j].difficulty_id;
							break;
						}
					}
					if (DataQuest.Data.LatestDifficultyId != 0)
					{
						break;
					}
				}
				if (DataQuest.Data.LatestDifficultyId != 0)
				{
					break;
				}
			}
			if (DataQuest.Data.LatestDifficultyId == 0)
			{
				// With no match at any difficulty the value falls back to 3.
				DataQuest.Data.LatestDifficultyId = 3;
			}
			DataEvent.Master mDat = DataEvent.Instance.GetMasterData();
			if (mDat.CharData != null)
			{
				// Loaded only when the event master has character data; PostProcess calls
				// ABLoaderEvent.ReleaseAssetBundle when the scene ends.
				yield return ABLoaderEvent.CrLoadAssetBundleEffectCharas();
			}
		}
		yield break;
	}

	public override IEnumerator PostProcess()
	{
		if (DataCommon.Data.Quest.IsResetTarget)
		{
			// TargetItem is not null-checked here; PreProcess raises IsResetTarget only in its
			// non-null TargetItem branch.
			DataCommon.Data.Quest.TargetItem.Reset();
			DataCommon.Data.Quest.TargetGroupId = 0;
			DataCommon.Data.Quest.TargetDifficultId = 0;
			DataCommon.Data.Quest.TargetQuestId = 0;
		}
		DataCommon.Data.Quest.IsNewQuest = false;
		ABLoaderEvent.ReleaseAssetBundle();
		LanritecAssetBundleLoader.ReleaseAssetBundle(InterfaceABCache.eGroup.Bgm);
		yield break;
	}

	private static IEnumerator ApiQuestMap()
	{
		IEnumerator cr = Api_07001_QuestMain.CrApiComm();
		yield return GameManager.Instance.StartCoroutine(cr);
		// Once the coroutine has finished, Current holds its last yielded value, and that value is
		// read as the API response.
		LanritecApi.LanritecApiRes res = (LanritecApi.LanritecApiRes)cr.Current;
		int handlingCode = res.HandlingCode;
		// A non-zero handling code is only logged, and scene setup continues either way.
		if (handlingCode == 0)
		{
			yield break;
		}
		LanritecDebug.LogError("APIのエラーハンドリングが無い", _tagLog);
		yield break;
	}

	private IEnumerator ApiGetPresentList()
	{
		IEnumerator cr = Api_10001_PresentTop.CrApiComm(false);
		yield return GameManager.Instance.StartCoroutine(cr);
		LanritecApi.LanritecApiRes res = (LanritecApi.LanritecApiRes)cr.Current;
		int handlingCode = res.HandlingCode;
		if (handlingCode == 0)
		{
			yield break;
		}
		LanritecDebug.LogError("APIのエラーハンドリングが無い", "UIPresentBoxWindow");
		yield break;
	}
}
