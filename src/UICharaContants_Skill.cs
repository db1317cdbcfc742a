/*
 * Fills the character enhancement menu's four skill slots and routes each slot's enhance, change
 * and tamaka requests to popups and server calls. UpdateParam looks up the owned skill data for
 * the current character's equipped skill ids and initializes each slot item with callbacks bound
 * to that slot's number. Main slots get all three callbacks; sub slots get only enhance and
 * change. The enhance and tamaka coroutines run the API call, map the returned handling code to a
 * localized error text and run a caller action. A successful tamaka starts the effect and
 * refreshes the slots.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// キャラ強化メニュー用スキル内容
/// </summary>
public class UICharaContants_Skill : UICharaContants {

	#region インスペクタパラメータ
	[SerializeField]
	private UIChara_SkillItem[] _skills;					// スロット内スキル
	[SerializeField]
	private GameObject[] _slot;								// スキルスロット
	[SerializeField]
	GameObject _tamakaEffPref;								// 玉化演出用エフェクト
	[SerializeField]
	GameObject _powupWindowPref;							// 強化ウインドウ用プレハブ
	[SerializeField]
	GameObject _changeWindowPref;							// 変更ウインドウ用プレハブ
	[SerializeField]
	UIChara_SkillResult _resultWindowPref;					// 結果ウインドウ用プレハブ
	[SerializeField]
	GameObject _touchJammer;								// 強化演出用ジャマー

	[Header("--- チュートリアル -------")]
	[SerializeField]
    private GameObject _objUIRoot;
	#endregion
    #region メンバ変数

    #endregion
	#region プロパティ
	#endregion
    #region デリゲート型
    #endregion


	public UICharaContants_Skill ()
	{
	}

	// 初期設定
	public override void SetParam() 
	{
        // When the skill tutorial flag is set, the story coroutine is started on GameManager and
        // UpdateParam below still runs at once.
        if (DataUserInfo.Data.StartTutorialFlag.skill)
        {
            GameManager.Instance.StartCoroutine(CrTutorial9720());
        }
		UpdateParam();
	}
	// 内部パラメータを更新
	public override void UpdateParam ()
	{
		// 装着スキルから該当する持ちスキルを検索
		int slotNo = 0;
		// Slots 0-1 are main and 2-3 are sub; an entry is null when the equipped id has no match
		// in SkillList.
		ApiDef.t_skillData[] tSkills = new ApiDef.t_skillData[4];
		tSkills[0] = DataUserInfo.Data.SkillList.Find(x => x.Id == _cMgr.CurrentTChar.Skill[0]);
		tSkills[1] = DataUserInfo.Data.SkillList.Find(x => x.Id == _cMgr.CurrentTChar.Skill[1]);
		tSkills[2] = DataUserInfo.Data.SkillList.Find(x => x.Id == _cMgr.CurrentTChar.Skill[2]);
		tSkills[3] = DataUserInfo.Data.SkillList.Find(x => x.Id == _cMgr.CurrentTChar.Skill[3]);

		// メインスキル
		_skills[0].Init(ApiDef.eSkillMaster.Active, _cMgr.CurrentMChar.skill[0], tSkills[0], Define.eSkillType.Main, _cMgr.CurrentTChar.AwakeId,
			(tSkill) =>
			{	// 強化コールバック
				SkillPowup(tSkill, (int)Define.eSkillType.Main1);
			},
			(tSkill) =>
			{	// 変更コールバック
				SkillChange(tSkill, (int)Define.eSkillType.Main1);
			},
			(tSkill) =>
			{	// 玉化コールバック
				SkillTamaka(tSkill, (int)Define.eSkillType.Main1);
			});
		_skills[1].Init(ApiDef.eSkillMaster.Passive, _cMgr.CurrentMChar.skill[1], tSkills[1], Define.eSkillType.Main, _cMgr.CurrentTChar.AwakeId,
			(tSkill) =>
			{	// 強化コールバック
				SkillPowup(tSkill, (int)Define.eSkillType.Main2);
			},
			(tSkill) =>
			{	// 変更コールバック
				SkillChange(tSkill, (int)Define.eSkillType.Main2);
			},
			(tSkill) =>
			{	// 玉化コールバック
				SkillTamaka(tSkill, (int)Define.eSkillType.Main2);
			});
		// サブスキル
		slotNo = (tSkills[2] == null) ? 0 : tSkills[2].SkillId;
		// Sub slots take their id from the owned skill, with 0 for an empty slot, while the main
		// slots above take theirs from the master character's skill list.
		_skills[2].Init(ApiDef.eSkillMaster.Active, slotNo, tSkills[2], Define.eSkillType.Sub, _cMgr.CurrentTChar.AwakeId, 
			(tSkill) => 
			{	// 強化コールバック
				SkillPowup(tSkill, (int)Define.eSkillType.Sub1);
			},
			(tSkill) => 
			{	// 変更コールバック
				SkillChange(tSkill, (int)Define.eSkillType.Sub1);
			});
		slotNo = (tSkills[3] == null) ? 0 : tSkills[3].SkillId;
		_skills[3].Init(ApiDef.eSkillMaster.Passive, slotNo, tSkills[3], Define.eSkillType.Sub, _cMgr.CurrentTChar.AwakeId,
			(tSkill) =>
			{	// 強化コールバック
				SkillPowup(tSkill, (int)Define.eSkillType.Sub2);
			},
			(tSkill) =>
			{	// 変更コールバック
				SkillChange(tSkill, (int)Define.eSkillType.Sub2);
			});
	}

    private IEnumerator CrTutorial9720()
    {
        // Input is rejected while the tutorial save call and the story data load run, and it is
        // allowed again just before the story starts.
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
        Loading.StartConnecting();
        yield return GameManager.Instance.StartCoroutine(Api_23002_TutorialSave.CrApiComm_GeneralPurpose(2));
        Loading.FinishConnecting();
        StoryBase.CreateStory(null, true);
        yield return GameManager.Instance.StartCoroutine(StoryBase.CrLoadStoryData(9720));
        StoryBase.SetUIObjectParent(_objUIRoot);
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
        GameManager.Instance.StartCoroutine(StoryBase.CrStartStory(9720));
    }
	/************************************
	 * スキル強化
	 ************************************/
	// スキル強化指示
	public void SkillPowup (ApiDef.t_skillData tSkill, int slotNo)
	{
		// A new popup is added under _rootObj on every enhance request.
		UIChara_SkillUpPopup pop = NGUITools.AddChild (_rootObj, _powupWindowPref).GetComponent<UIChara_SkillUpPopup> ();
		pop.Init (tSkill, slotNo, this);
	}

	/************************************
	 * スキル玉化
	 ************************************/
	public void SkillTamaka (ApiDef.t_skillData tSkill, int slotNo)
	{
		// Yes sends the tamaka request and starts the effect only on a success code; the cancel
		// and hide callbacks only re-enable UI input.
		GameManager.Instance.StartCoroutine (CommonDialogManager.Instance.CrMessageDialog_YesNo (
			_rootObj, CommonDialogManager.eTitleKind.Confirm, 
			LocalizeText.GetLocalizeTextFormat(eLocTextNum.HeroText26),
			true,
			() =>
			{   // キャンセルのコールバック
				MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
			},
			() =>
			{   // 了解のコールバック
				PowupChara_SkillTamaka(slotNo, () =>
				{
					StartTamaka(tSkill, slotNo);
				});
			},
			() =>
			{	// YesNo表示を隠すコールバック
				MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
			}
			));
	}

	// スキル変更指示
	public void SkillChange (ApiDef.t_skillData tSkill, int slotNo)
	{
		// Relies on sub slot values being at least Sub1 in Define.eSkillType; lower values, the
		// main slots, fall to the balloon below.
		if(slotNo >= (int)Define.eSkillType.Sub1)
		{
            // サブスキルを変更
            UIChara_SkillChangePopup pop = NGUITools.AddChild(_rootObj, _changeWindowPref).GetComponent<UIChara_SkillChangePopup>();
            int firstKey = 0;
            int secondKey = 0;
            // firstKey is 1 for Sub1 and 2 for Sub2, and secondKey is the current awakening's
            // equip stage for that slot. Any other slot value logs an error and returns before
            // Init.
            switch (slotNo)
            {
                case (int) Define.eSkillType.Sub1:
                    firstKey = 1;
                    secondKey = DataMaster.GetAwakeInfo(_cMgr.CurrentTChar.AwakeId).equip_m_skill_stage_1;
                    break;
                case (int) Define.eSkillType.Sub2:
                    firstKey = 2;
                    secondKey = DataMaster.GetAwakeInfo(_cMgr.CurrentTChar.AwakeId).equip_m_skill_stage_2;
                    break;
                default:
                    LanritecDebug.LogError("スロット番号不正 " + slotNo);
                    return;
            }
            pop.Init(tSkill, firstKey, secondKey, _cMgr.CurrentTChar.Id, this);
		}
		else
		{
			CommonDialogManager.Instance.ShowBalloonPopup(this.gameObject, Vector3.zero, "メインスキルは変更できません",
				 1.5f, NGUIText.Alignment.Center);
		}
	}

	/************************************
	 * Api通信
	 ************************************/
	// HeroSkillStrengthen通信
	public void PowupChara_Skill (int skillSlot, List<ApiDef.tItemNum> items, UIChara_SkillUpPopup pop, Action action)
	{
		StartCoroutine(ApiSkillUp(_cMgr.CurrentTChar.Id, skillSlot, items, pop, action));
	}
	private IEnumerator ApiSkillUp(int tCharaID, int skillSlot, List<ApiDef.tItemNum> items, UIChara_SkillUpPopup pop, Action act = null)
	{
		pop.SyvoraUIEvtMgr.UIEventReject = true;
		Loading.StartConnecting ();

		// The level is read before the request, so a change can be detected afterwards by
		// comparing it with GetNowLv.
		int prev_lv = pop.GetNowLv();

		IEnumerator cr = Api_06001_SkillStrengthen.CrApiComm(tCharaID, skillSlot, items);
		yield return GameManager.Instance.StartCoroutine (cr);

		// cr.Current holds the last value the API coroutine yielded, and it is read as the
		// response.
		LanritecApi.LanritecApiRes res = (LanritecApi.LanritecApiRes)cr.Current;

		Loading.FinishConnecting ();

		// Any code not listed below keeps this generic CommonErr2 text.
		eLocTextNum textNum = eLocTextNum.CommonErr2;
		switch (res.HandlingCode)
		{
			case 0: // 成功
				// On success act runs first. If the level then differs, the level-up effect plays
				// and after 1.5 seconds a result window opens with the old level.
				if (act != null)
					act ();
				if(prev_lv != pop.GetNowLv ()){
					// LVが上がっていればメッセージウインドウ出力
					pop.LevelUpEffect ();
					yield return new WaitForSeconds (1.5f);
					UIChara_SkillResult result = NGUITools.AddChild (
						_rootObj, _resultWindowPref.gameObject).GetComponent<UIChara_SkillResult> ();
					result.Init (pop.GetTSkill (), prev_lv, this);
				}
				pop.SyvoraUIEvtMgr.UIEventReject = false;
				yield break;
			case 6001001:
				textNum = eLocTextNum.CharaErr11;
				break;
			case 6001002:
				textNum = eLocTextNum.CharaErr12;
				break;
			case 6001003:
				textNum = eLocTextNum.CharaErr13;
				break;
			case 6001004:
				textNum = eLocTextNum.CharaErr14;
				break;
			case 6001005:
				textNum = eLocTextNum.CharaErr15;
				break;
			case 6001006:
				textNum = eLocTextNum.CharaErr3;
				break;
			case 6001007:
				textNum = eLocTextNum.CharaErr4;
				break;
			case 6001008:
				textNum = eLocTextNum.CharaErr6;
				break;
			case 6001009:
				textNum = eLocTextNum.CharaErr3;
				break;
			case 6001010:
				textNum = eLocTextNum.ShopErr2;
				break;
			case 6001011:
				textNum = eLocTextNum.CharaErr6;
				break;
		}
		
		// On failure input is re-enabled before the OK dialog, and act still runs after the dialog
		// closes, so act runs on both paths.
		pop.SyvoraUIEvtMgr.UIEventReject = false;
		yield return GameManager.Instance.StartCoroutine (CommonDialogManager.Instance.CrMessageDialog_OK (_cMgr.RootObj,
			CommonDialogManager.eTitleKind.Error,
			LocalizeText.GetLocalizeTextFormat(textNum),
			true));
		if (act != null)
			act ();
	}
	// HeroSkillTamaka通信
	public void PowupChara_SkillTamaka (int skillSlot, Action action)
	{
		StartCoroutine(ApiSkillTamaka(_cMgr.CurrentTChar.Id, skillSlot, action));
	}
	private IEnumerator ApiSkillTamaka(int tCharaID, int skillSlot, Action act = null)
	{
		// Unlike ApiSkillUp, this leaves UIEventReject unchanged and runs act only on success; a
		// failure only shows the OK dialog, with unlisted codes kept at CommonErr2.
		Loading.StartConnecting ();

		IEnumerator cr = Api_06003_SkillGenerate.CrApiComm(tCharaID, skillSlot);
		yield return GameManager.Instance.StartCoroutine (cr);

		LanritecApi.LanritecApiRes res = (LanritecApi.LanritecApiRes)cr.Current;
		eLocTextNum textNum = eLocTextNum.CommonErr2;

		Loading.FinishConnecting ();

		switch (res.HandlingCode)
		{
			case 0: // 成功
				if (act != null)
					act ();
				yield break;
			case 6003001:
				textNum = eLocTextNum.CharaErr11;
				break;
			case 6003002:
				textNum = eLocTextNum.CharaErr12;
				break;
			case 6003003:
				textNum = eLocTextNum.CharaErr13;
				break;
			case 6003004:
				textNum = eLocTextNum.CharaErr22;
				break;
			case 6003005:
				textNum = eLocTextNum.CharaErr14;
				break;
			case 6003006:
				textNum = eLocTextNum.CharaErr6;
				break;
		}

		yield return GameManager.Instance.StartCoroutine (CommonDialogManager.Instance.CrMessageDialog_OK (_cMgr.RootObj,
			CommonDialogManager.eTitleKind.Error,
			LocalizeText.GetLocalizeTextFormat(textNum),
			true));
	}

	// 玉化演出開始
	public void StartTamaka (ApiDef.t_skillData tSkill, int slotNo)
	{
		// Blocks input and shows the jammer during the effect. Active skills fly from slot object
		// 0 to 2, others from 1 to 3.
		MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
		_touchJammer.SetActive (true);
		GameObject obj = NGUITools.AddChild (_rootObj, _tamakaEffPref);
		if (tSkill.Type == ApiDef.eSkillMaster.Active) {
			obj.GetComponent<TamakaEffectScript> ().SetUp (_slot [0], _slot [2], tSkill);
		} else {
			obj.GetComponent<TamakaEffectScript> ().SetUp (_slot [1], _slot [3], tSkill);
		}
		UpdateParam ();     //　skill_data更新前に玉化演出が行われてしまわないよう
	}
}
