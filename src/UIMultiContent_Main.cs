/*
 * Shows and edits the three-slot multiplayer deck and routes the user to the host or guest flows.
 * DataOnline.Data.MultiDeck holds one user character id per slot, with 0 meaning empty, and
 * SetSyutugekiHero mirrors one slot into its icon and placeholder. A change button starts
 * CrCharaSelect, which opens a character list and waits for a pick. It then swaps or writes the id
 * into the deck, keeps slot 1 filled before slot 2 through CheckMultiDeck, redraws the touched
 * slots and sends the deck with ApiSetChara. UI events stay rejected from the start of the
 * selection until that server call returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


public class UIMultiContent_Main : MonoBehaviour
{
	[SerializeField]
	private UIMultiManager _mMgr;

	[SerializeField]
	private CommonCharaIcon[] _charaIcon;

	[SerializeField]
	private GameObject _charaListWindow;

	[SerializeField]
	private GameObject[] _noCharaObj;

	#region INIT

	#region Unity Event Func

	private void Awake()
	{

	}

	private void Start()
	{
		// Slot 0 is the main character and slots 1 and 2 are the subs, matching the three change
		// handlers below.
		SetSyutugekiHero( 0 );
		SetSyutugekiHero( 1 );
		SetSyutugekiHero( 2 );
	}

	private void Update()
	{

	}

	#endregion


	#region マルチ出撃編成

	private void SetSyutugekiHero( int setNo )
	{
		// The deck stores user character ids; GetCharDtatRef resolves one into the master and
		// owned data the icon needs.
		int multiDeck = DataOnline.Data.MultiDeck[setNo];

		if (multiDeck != 0)
		{
			// 編成キャラ画像とワクと星の設定
			_noCharaObj[setNo].SetActive(false);
			DataUserInfo.CharDtatRef cd = DataUserInfo.GetCharDtatRef(multiDeck);

			_charaIcon[setNo].Init(cd.m_char, cd.t_char);
		}
		else
		{
			/* 無い場合は　*/
			_noCharaObj[setNo].SetActive(true);
			// 消す
			_charaIcon[setNo].Init(0, 0);
		}
	}

	#endregion


	#region 募集をかけるかもち込みをする

	public void OnPushHostBtn()
	{
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false)) return;

		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);

		_mMgr.ChangeContent(false);
	}

	public void OnPushGuestBtn()
	{
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false)) return;

		// Hides the akapoti child under the guest button, if it exists, before opening the guest
		// search window.
		if (gameObject.transform.FindChild(" ToGuest Btn/akapoti") != null)
		{
			GameObject objAkapoti = gameObject.transform.FindChild(" ToGuest Btn/akapoti").gameObject;
			if (objAkapoti != null)
			{
				objAkapoti.SetActive(false);
			}
		}

		_mMgr.ShowWindow(UIMultiWindow.eContent.GST_Search);
	}
	#endregion


	#region キャラクター変更

	public void OnPushCharaChange_Main()
	{
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false)) return;

		StartCoroutine(CrCharaSelect(0));
	}

	public void OnPushCharaChange_Sub1()
	{
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false)) return;

		StartCoroutine(CrCharaSelect(1));
	}

	public void OnPushCharaChange_Sub2()
	{
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false)) return;

		StartCoroutine(CrCharaSelect(2));
	}

	#endregion


	#region オフィシャルコミュニティ

	public void OnPushLobi()
	{
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false)) return;

		CommunityBridge.officialCommunityHandler();
	}

	#endregion


	#endregion


	#region CHARA_SELECT

	private IEnumerator CrCharaSelect(int setNo)
	{
		MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;

		// 優先sortの取得

		List<int> priSortList = new List<int>();
		ApiDef.t_charData dat = null;
		// Builds a list parallel to the deck that holds master character ids, with 0 for empty
		// slots. The list is handed to the list window as priority sort data.
		for (int i = 0; i < DataOnline.Data.MultiDeck.Length; i++)
		{
			if (DataOnline.Data.MultiDeck[i] != 0)
			{
				dat = DataUserInfo.Data.CharList.Find(x => x.Id == DataOnline.Data.MultiDeck[i]);
				priSortList.Add(dat.CharId);
			}
			else
			{
				priSortList.Add(0);
			}
		}

		// 選択画面呼び出し。
		GameObject dlg = NGUITools.AddChild(_mMgr.UIRootObj, _charaListWindow);
		CharaListWindow dlgClass = dlg.GetComponent<CharaListWindow>();

		int tCharaID = DataOnline.Data.MultiDeck[setNo];

		if (tCharaID != 0)
		{
			DataUserInfo.CharDtatRef charInfo = DataUserInfo.GetCharDtatRef(tCharaID);
			// The current character's master id preselects it in the list. Slot 0 passes Searched
			// as the remark reason and the sub slots pass Unregist; -1 means nothing is
			// preselected.
			dlgClass.Init(charInfo.m_char.id, priSortList, CharaListWindow.eSelectState.Multi, setNo, setNo == 0 ? CharaListWindow.eRemarkReason.Searched : CharaListWindow.eRemarkReason.Unregist);
		}
		else
		{
			dlgClass.Init(-1, priSortList, CharaListWindow.eSelectState.Multi, setNo, CharaListWindow.eRemarkReason.Unregist);
		}

		// SelectMCharaId stays 0 while the list is open, so the coroutine polls once per frame
		// until the window sets a value.
		while (dlgClass.SelectMCharaId == 0)
		{
			yield return null;
		}

		int mid = dlgClass.SelectMCharaId;

		// ここでAPIコールです
		Loading.StartConnecting(false);

		// 選んだキャラのID
		int tid = 0;
		// A positive result is a master id and is mapped back to the owned user id. Any other
		// nonzero result leaves tid at 0, which clears the slot.
		if (mid > 0)
		{
			tid = DataUserInfo.Data.CharList.Find(x =>
			{
				return x.CharId == mid;
			}
			).Id;
		}

		// Nothing is written or sent when the pick equals the current character.
		if (tCharaID != tid)
		{
			int tmpSlot = -1;
			if (tid != 0)
			{
				// 既に編成されているかどうか探しに行く
				for (int i = 0; i < DataOnline.Data.MultiDeck.Length; i++)
				{
					if (DataOnline.Data.MultiDeck[i] == tid)
					{
						tmpSlot = i;
						break;
					}
				}
				
			}

			// 編成済みか否かで動作を変更
			if (tmpSlot != -1)//交換
			{
				// Swaps the two slots unless the picked character sits in slot 0 and the target
				// slot is empty, since that would empty the main slot; in that case the deck is
				// unchanged but is still sent. For example, deck {10,20,30} with setNo 2 and pick
				// 10 becomes {30,20,10}.
				if (tmpSlot != 0 || DataOnline.Data.MultiDeck[setNo] != 0)
				{
					DataOnline.Data.MultiDeck[tmpSlot] = DataOnline.Data.MultiDeck[setNo];
					DataOnline.Data.MultiDeck[setNo] = tid;
					setNo = CheckMultiDeck(setNo);

					// 出撃Slotを変更
					SetSyutugekiHero(tmpSlot);
					SetSyutugekiHero(setNo);
				}
			}
			else//新規登録
			{
				DataOnline.Data.MultiDeck[setNo] = tid;
				setNo = CheckMultiDeck(setNo);

				// 出撃Slotが空いていたら追加
				if (DataOnline.Data.MultiDeck[2] == 0)
				{
					// Compaction may have moved slot 2 up, so its icon is redrawn to show the
					// empty placeholder.
					SetSyutugekiHero(2);
				}

				// 出撃Slotを変更
				SetSyutugekiHero(setNo);
			}
			// Waits for the server save before the UI is unlocked below.
			yield return StartCoroutine(ApiSetChara());
		}
		
		Loading.FinishConnecting();
		MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
	}

	private int CheckMultiDeck(int setNo)
	{
		// Moves a lone second sub up: {10,0,25} becomes {10,25,0}, and 1 is returned so the caller
		// redraws the slot where the character landed. In every other case setNo is returned
		// unchanged.
		if (DataOnline.Data.MultiDeck[1] == 0 && DataOnline.Data.MultiDeck[2] != 0)
		{
			DataOnline.Data.MultiDeck[1] = DataOnline.Data.MultiDeck[2];
			DataOnline.Data.MultiDeck[2] = 0;

			setNo = 1;

			return setNo;
		}

		return setNo;
	}

	IEnumerator ApiSetChara()
	{
		// Runs the request on GameManager's object, and the response is read from the coroutine's
		// last yielded value.
		IEnumerator cr = Api_14001_OnlineSet.CrApiComm(DataOnline.Data.MultiDeck);
		yield return GameManager.Instance.StartCoroutine(cr);

		// リストの取得結果を受け取る
		LanritecApi.LanritecApiRes res = (LanritecApi.LanritecApiRes)cr.Current;

		// Message used for handling codes without their own case; success exits before any dialog
		// is shown.
		eLocTextNum textNum = eLocTextNum.CommonErr2;
		switch ((Api_14001_OnlineSet.HC)res.HandlingCode)
		{
			case Api_14001_OnlineSet.HC.Success					:	// 処理成功
				yield break;

			case Api_14001_OnlineSet.HC.ErrOccurApi				:	// API共通エラー
				textNum = eLocTextNum.CommonErr1;
				break;

			case Api_14001_OnlineSet.HC.ErrNotHaveAbility		:	// 所持していないキャラが編成対象に含まれている
				textNum = eLocTextNum.SetProfileErr5;
				break;

			default:
				LanritecDebug.LogError("APIのエラーハンドリングが無い", "MC_Main");
				break;
		}

		// エラーポップアップ表示
		yield return GameManager.Instance.StartCoroutine(
			CommonDialogManager.Instance.CrMessageDialog_OK(
			GameObject.FindGameObjectWithTag("UIRoot"),
			CommonDialogManager.eTitleKind.Error, LocalizeText.GetLocalizeTextFormat(textNum),
			true,
			null, null,
			false));

	}
	#endregion
}
