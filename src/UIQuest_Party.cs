using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// クエストウィンドウ：パーティ編成コンテンツ（助っ人選択の次、ここから出撃）
/// 編成はアクティブデッキを直接書き換え、変更があればデッキ変更API(20001)で保存してからバトルへ
/// </summary>
public class UIQuest_Party : MonoBehaviour
{
	private UIQuestWindow _questWindow;

	[SerializeField] private UIQuestItem_Party[] _teamContainers;	// デッキのスロット（0がリーダー）
	[SerializeField] private UIQuestItem_Party _helperContainer;	// 助っ人のスロット
	[SerializeField] private GameObject _charaListWindowPref;		// CharaListWindow
	[SerializeField] private LanritecUIButton _startBtn;
	[SerializeField] private UILabel _startBtnLbl;

	private int[] _deckBackup = new int[DECK_SLOT_NUM];	// 開いた時（保存済み）の編成
	private bool _isDeckSaved = true;					// 直近のデッキ変更APIが成功したか

	private const int DECK_SLOT_NUM = 4;
	private const string _tagLog = "QuestParty";

	#region 初期化
	/// <summary>
	/// 初期化
	/// </summary>
	public void Init(UIQuestWindow qw)
	{
		_questWindow = qw;
		if (_startBtnLbl != null)
			_startBtnLbl.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.QuestText25);
	}

	/// <summary>
	/// コンテンツが開いた：アクティブデッキと助っ人を表示
	/// </summary>
	public void OnOpenDlg()
	{
		StartCoroutine(CrSetupParty());
	}

	private IEnumerator CrSetupParty()
	{
		_questWindow.SyvoraUIEvtMgr.UIEventReject = true;

		ApiDef.t_deckData deck = DataUserInfo.Data.GetActiveDeck();
		for (int i = 0; i < DECK_SLOT_NUM; i++)
		{
			_deckBackup[i] = deck.UserCharId[i];
		}

		// 立ち絵の読み込み
		for (int i = 0; i < DECK_SLOT_NUM; i++)
		{
			if (_deckBackup[i] != 0)
				yield return StartCoroutine(ABLoaderCharaPortrait.CrLoadAssetBundle(DataUserInfo.GetCharDtatRef(_deckBackup[i]).m_char.id, null));
		}
		bool hasHelper = DataCommon.Data.Quest.HelpUserData != null;
		if (hasHelper)
			yield return StartCoroutine(ABLoaderCharaPortrait.CrLoadAssetBundle(DataCommon.Data.Quest.HelpCharID, null));

		// リーダーから順にスロットへ
		for (int i = 0; i < DECK_SLOT_NUM; i++)
		{
			_teamContainers[i].SlotNo = i;
			_teamContainers[i].SetChara(_deckBackup[i]);
		}

		_helperContainer.gameObject.SetActive(hasHelper);
		if (hasHelper)
			_helperContainer.SetHelpChara();

		UpdateStartBtn();
		_questWindow.SyvoraUIEvtMgr.UIEventReject = false;
	}
	#endregion

	#region 編成
	/// <summary>
	/// 最初の空きスロット番号（空きなしは-1）
	/// </summary>
	public int BrankSlotNo
	{
		get
		{
			ApiDef.t_deckData deck = DataUserInfo.Data.GetActiveDeck();
			for (int i = 0; i < DECK_SLOT_NUM; i++)
			{
				if (deck.UserCharId[i] == 0)
					return i;
			}
			return -1;
		}
	}

	public UIQuestItem_Party GetTeamContainer(int slotNo)
	{
		return _teamContainers[slotNo];
	}

	/// <summary>
	/// デッキのスロットにキャラをセット（UIQuestItem_Party.SetCharaから）
	/// </summary>
	public void SetDeckChara(int slotNo, int tCharaID)
	{
		if (slotNo < 0 || slotNo >= DECK_SLOT_NUM)
		{
			LanritecDebug.LogError("スロット番号不正 " + slotNo, _tagLog);
			return;
		}
		ApiDef.t_deckData deck = DataUserInfo.Data.GetActiveDeck();
		deck.UserCharId[slotNo] = tCharaID;
		if (deck.CharData != null && slotNo < deck.CharData.Length)
			deck.CharData[slotNo] = tCharaID != 0 ? DataUserInfo.GetCharDtatRef(tCharaID) : null;

		UpdateStartBtn();
	}

	/// <summary>
	/// キャラ選択（スロット押下）
	/// </summary>
	public IEnumerator CrCharaSelect(int slotNo, int tCharaId)
	{
		_questWindow.SyvoraUIEvtMgr.UIEventReject = true;

		// 配置済みキャラ（マスタID）
		ApiDef.t_deckData deck = DataUserInfo.Data.GetActiveDeck();
		List<int> priSortList = new List<int>();
		for (int i = 0; i < DECK_SLOT_NUM; i++)
		{
			priSortList.Add(deck.UserCharId[i] != 0 ? DataUserInfo.GetCharDtatRef(deck.UserCharId[i]).m_char.id : 0);
		}

		GameObject dlg = NGUITools.AddChild(_questWindow.transform.parent.gameObject, _charaListWindowPref);
		CharaListWindow dlgClass = dlg.GetComponent<CharaListWindow>();
		int currentMId = tCharaId != 0 ? DataUserInfo.GetCharDtatRef(tCharaId).m_char.id : -1;
		dlgClass.Init(currentMId, priSortList, CharaListWindow.eSelectState.Quest, slotNo,
			slotNo == 0 ? CharaListWindow.eRemarkReason.Leader : CharaListWindow.eRemarkReason.Non);

		while (dlgClass.SelectMCharaId == 0)
		{
			yield return null;
		}
		int mid = dlgClass.SelectMCharaId;

		// 選んだキャラ（-1は外す）
		int tid = 0;
		if (mid > 0)
		{
			ApiDef.t_charData tChar = DataUserInfo.Data.CharList.Find(x => x.CharId == mid);
			if (tChar != null)
			{
				tid = tChar.Id;
				yield return StartCoroutine(ABLoaderCharaPortrait.CrLoadAssetBundle(mid, null));
			}
		}

		if (tid != tCharaId)
		{
			int tmpSlot = -1;
			if (tid != 0)
			{
				for (int i = 0; i < DECK_SLOT_NUM; i++)
				{
					if (deck.UserCharId[i] == tid)
					{
						tmpSlot = i;
						break;
					}
				}
			}

			if (tmpSlot != -1)
			{
				// 編成済みのキャラとは交換（リーダーを空にはしない）
				if (tmpSlot != 0 || tCharaId != 0)
				{
					_teamContainers[slotNo].SetChara(tid);
					_teamContainers[tmpSlot].SetChara(tCharaId);
				}
			}
			else
			{
				_teamContainers[slotNo].SetChara(tid);
			}
		}

		_questWindow.SyvoraUIEvtMgr.UIEventReject = false;
	}

	/// <summary>
	/// 開いた時から編成が変わったか
	/// </summary>
	public bool CheckDeckChanged()
	{
		ApiDef.t_deckData deck = DataUserInfo.Data.GetActiveDeck();
		for (int i = 0; i < DECK_SLOT_NUM; i++)
		{
			if (deck.UserCharId[i] != _deckBackup[i])
				return true;
		}
		return false;
	}

	private void UpdateStartBtn()
	{
		if (_startBtn != null)
			_startBtn.isEnabled = DataUserInfo.Data.GetActiveDeck().UserCharId[0] != 0;
	}
	#endregion

	#region 出撃
	/// <summary>
	/// 出撃ボタン
	/// </summary>
	public void OnReleaseStart()
	{
		if (!_questWindow.SyvoraUIEvtMgr.IsUIEventAcceptable())
			return;
		if (!StoryBase.IsWaitTrigger)
		{
			StoryBase.MessageRelease();
			return;
		}
		if (DataUserInfo.Data.GetActiveDeck().UserCharId[0] == 0)
			return;

		// スタミナ不足チェック
		if (_questWindow.CurrentQuestData != null && _questWindow.CurrentQuestData.stamina > DataUserInfo.Data.User.Stamina)
		{
			_questWindow.ShortageStamina();
			return;
		}

		_questWindow.SyvoraUIEvtMgr.UIEventReject = true;
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002);
		StoryBase.Skip();
		GameManager.Instance.StartCoroutine(CrQuestStart());
	}

	private IEnumerator CrQuestStart()
	{
		_isDeckSaved = true;
		if (CheckDeckChanged())
		{
			yield return GameManager.Instance.StartCoroutine(ApiDeckChange(null));
		}
		if (!_isDeckSaved)
		{
			_questWindow.SyvoraUIEvtMgr.UIEventReject = false;
			yield break;
		}

		if (DataCommon.Data.Quest.IsNewQuest && DataCommon.Data.Quest.StoryID != 0)
		{
			// 未読のストーリーを読んでから出撃
			_questWindow.ReadStory(true, DataCommon.Data.Quest.StoryID, true);
			yield break;
		}

		// 戻り先：クエスト（エキストラクエスト）画面
		GameMgrSceneStack.SceneData pushData;
		if (_questWindow.TStageData == null)
		{
			pushData = new GameMgrSceneStack.SceneData("ExtraQuest", "0," + DataCommon.Data.Quest.ExtraQuestData.group_id + ",1", null, true);
		}
		else
		{
			pushData = new GameMgrSceneStack.SceneData("Quest",
				DataCommon.Data.Quest.MapId +
				"," + DataCommon.Data.Quest.StageId +
				"," + DataCommon.Data.Quest.QuestId +
				"," + DataCommon.Data.Quest.DifficultyId +
				"," + DataCommon.Data.Quest.GroupId + ",1", null, false);
		}
		GameManager.FinishGameState(GameManager.eDicideNextGameState.ToBattle, pushData, false);
	}

	/// <summary>
	/// デッキ変更API（失敗時は開いた時の編成に戻す）
	/// </summary>
	public IEnumerator ApiDeckChange(System.Action onFinish)
	{
		Loading.StartConnecting();

		IEnumerator cr = Api_20001_DeckChange.CrApiComm();
		yield return GameManager.Instance.StartCoroutine(cr);
		LanritecApi.LanritecApiRes res = (LanritecApi.LanritecApiRes)cr.Current;

		Loading.FinishConnecting();

		ApiDef.t_deckData deck = DataUserInfo.Data.GetActiveDeck();
		switch (res.HandlingCode)
		{
		case 0:
			_isDeckSaved = true;
			for (int i = 0; i < DECK_SLOT_NUM; i++)
			{
				_deckBackup[i] = deck.UserCharId[i];
			}
			break;

		default:
			// 20001001～20001005: デッキ番号不正、未所持、重複、Lv不足、未登録
			LanritecDebug.LogErrorContinue("デッキ変更失敗 " + res.HandlingCode, _tagLog);
			_isDeckSaved = false;
			for (int i = 0; i < DECK_SLOT_NUM; i++)
			{
				_teamContainers[i].SetChara(_deckBackup[i]);
			}
			yield return GameManager.Instance.StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_OK(
				GameObject.FindGameObjectWithTag("UIRoot"), CommonDialogManager.eTitleKind.Error,
				LocalizeText.GetLocalizeTextFormat(eLocTextNum.CommonErr1), true));
			break;
		}

		if (onFinish != null)
			onFinish();
	}
	#endregion
}
