/*
 * Reads the story scene's parameters and prepares that story before the scene opens. AnalyzeParam
 * turns the scene-stack parameters into a Param. PreProcess uses it to mark the story as read on
 * the server when asked and to load the story data. In two tutorial steps it also fetches helpers,
 * starts a battle and refreshes tutorial progress.
 */
using static LanritecApi;
using static LanritecUtil;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StoryPartPrePost : GameMgrPrePostMonoBehaviour
{
	private const string _tagLog = "StoryPartPrePost";

	public override IEnumerator PreProcess()
	{
		StoryPartPrePost.Param p = StoryPartPrePost.AnalyzeParam();
		if (p.SendApi)
		{
			// The read API is sent only when "api" was passed and the story id is not yet in the
			// local ReadStory list.
			if (!DataQuest.Data.ReadStory.Exists((ApiDef.read_storyData x) => x.story_id == p.StoryId))
			{
				yield return base.StartCoroutine(StoryPartPrePost.CrApiReadStory(p.StoryId));
			}
		}
		StoryBase.CreateStory(null, false);
		yield return base.StartCoroutine(StoryBase.CrLoadStoryData(p.StoryId));
		bool isTutorialStory1 = DataUserInfo.Data.Tutorial.progress == Define.eTutorial.StoryQuest1;
		if (isTutorialStory1)
		{
			yield return base.StartCoroutine(this.CrApiGetHelpers());
			// Uses the first helper's user id, or 0 when HelperData is null.
			yield return base.StartCoroutine(BattlePrePost.ApiBattleStart(1, 1, (DataQuest.Data.HelperData != null) ? DataQuest.Data.HelperData[0].profile_data.UserId : 0, null, null, false));
			yield return GameManager.Instance.StartCoroutine(Api_23001_TutorialProgress.CrApiComm_GeneralPurpose(Define.eTutorial.GetProgress));
		}
		bool isTutorialStory2 = DataUserInfo.Data.Tutorial.progress == Define.eTutorial.StoryQuest2;
		if (isTutorialStory2)
		{
			yield return base.StartCoroutine(this.CrApiGetHelpers());
			yield return base.StartCoroutine(BattlePrePost.ApiBattleStart(4, 1, (DataQuest.Data.HelperData != null) ? DataQuest.Data.HelperData[0].profile_data.UserId : 0, null, null, false));
			yield return GameManager.Instance.StartCoroutine(Api_23001_TutorialProgress.CrApiComm_GeneralPurpose(Define.eTutorial.GetProgress));
		}
		yield break;
	}

	public static StoryPartPrePost.Param AnalyzeParam()
	{
		StoryPartPrePost.Param ret = new StoryPartPrePost.Param();
		// -1 marks a missing or unparsable story id, and it stays -1 when the scene has no
		// parameters.
		ret.StoryId = -1;
		GameMgrSceneStack.SceneData sd = GameManager.SceneData;
		if (1 <= sd.Param.Length)
		{
			if (!LanritecUtilSmallThings.Str2int(sd.Param[0], out ret.StoryId, false))
			{
				ret.StoryId = -1;
				LanritecDebug.LogError("シーンパラメータ解析エラー : ストーリー番号が不正", StoryPartPrePost._tagLog);
			}
		}
		// Parameters after the first are matched without regard to case. For {"12", "API",
		// "battle"} the result is StoryId 12 with SendApi and ToBattle set; unknown words are
		// logged and ignored.
		for (int i = 1; i < sd.Param.Length; i++)
		{
			string r = sd.Param[i].ToLower();
			if (r == "battle")
			{
				ret.ToBattle = true;
				continue;
			}
			if (r == "api")
			{
				ret.SendApi = true;
				continue;
			}
			LanritecDebug.LogError("シーンパラメータ解析エラー : 制御コマンド不正 = " + sd.Param[i], StoryPartPrePost._tagLog);
		}
		return ret;
	}

	public override IEnumerator PostProcess()
	{
		yield break;
	}

	public static IEnumerator CrApiReadStory(int storyId)
	{
		// Repeats the read request until it returns handling code 0. Code 7006001 first shows an
		// error dialog and waits for OK; any other failing code is logged and the request is
		// retried at once.
		for (;;)
		{
			IEnumerator cr = Api_07006_QuestRead.CrApiComm(storyId);
			yield return GameManager.Instance.StartCoroutine(cr);
			LanritecApi.LanritecApiRes res = (LanritecApi.LanritecApiRes)cr.Current;
			if (res.HandlingCode == 0)
			{
				break;
			}
			int handlingCode = res.HandlingCode;
			if (handlingCode == 7006001)
			{
				string text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.CommonErr1, new object[0]);
				yield return GameManager.Instance.StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_OK(null, CommonDialogManager.eTitleKind.Error, text, true, null, null, true));
			}
			else
			{
				LanritecDebug.LogError("APIのエラーハンドリングが無い", "Qst_StoryItem");
			}
		}
		yield break;
	}

	private IEnumerator CrApiGetHelpers()
	{
		IEnumerator cr = Api_07003_QuestHelpers.CrApiComm();
		yield return GameManager.Instance.StartCoroutine(cr);
		yield break;
	}

	/// <summary>
	/// Result of AnalyzeParam; UIStoryManager also reads it to choose the scene that follows the
	/// story.
	/// </summary>
	public class Param
	{
		public int StoryId;

		public bool ToBattle;

		public bool SendApi;
	}
}
