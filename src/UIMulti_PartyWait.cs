/*
 * Drives the multiplayer party wait screen around a PhotonRoomManager found by the "RoomManager"
 * tag. InitInfo fills the quest header (banner, reward icon, attribute, recommended combat) from
 * the room's stage id, and Update retries it each frame until it succeeds. After that, each frame
 * redraws the four party slots and the summed combat power. The OK button starts the quest for the
 * host after a confirmation, or toggles the guest's ready flag and sends it to the master client
 * by RPC. Guests move to the ready content once the room manager reports battle readiness.
 */
using UnityEngine;

//マルチ用パーティ編成画面ヘルパークラス
public class UIMulti_PartyWait : UIMulti_ContentBase
{
	private PhotonRoomManager _prMgr;

	[SerializeField]
	[Header("- 上部のクエスト情報用 -")]
	private UITexture _questBanner;
	[SerializeField]
	private UISprite _rewardItem;
	[SerializeField]
	private UISprite _rewardItemFrame;
	[SerializeField]
	private UISprite _rewardItemKira;
	/// <summary>
	/// Multiplier applied to the reward icon's scale after MakePixelPerfect sizes it to its sprite.
	/// </summary>
	private readonly float SCALE_ITEMICON = 0.42f;
	[SerializeField]
	private UISprite _attribute;

	[SerializeField]
	private UIMultiItem_Party[] _partySlot = new UIMultiItem_Party[Define.MULTI_MAXPLAYER_NUM];
	[SerializeField]
	[Header("- パーティに関する情報用 -")]
	private UILabel _combatLabel;
	/// <summary>
	/// Total of the displayed players' combat points, rebuilt from the host's value on each
	/// SetSlotView call.
	/// </summary>
	private int _combatSum;
	[SerializeField]
	private UILabel _recommendLabel;
	[SerializeField]
	private UISprite _recommendIcon;
	/// <summary>
	/// Recommended combat value from the quest data, compared with _combatSum to pick the
	/// difficulty icon.
	/// </summary>
	private int _recommendPoint;

	[SerializeField]
	[Header("- その他 -")]
	private GameObject _maskObj;
	[SerializeField]
	private UILabel _okBtnLabel;
	[SerializeField]
	private UILabel _cancelBtnLabel;
	/// <summary>
	/// Becomes true only at the end of a complete InitInfo run; until then Update calls InitInfo
	/// instead of drawing slots.
	/// </summary>
	private bool isInit = false;
	private GameObject obj = null;

	/************************************
	 * ヘルパーをアクセスできるようにする
	 ***********************************/
	public UIMultiWindow MultiWindow { get { return _window; } }

	/// <summary>
	/// Logs the first null slot and stops checking; nothing is disabled.
	/// </summary>
	void OnEnable()
	{
		foreach(UIMultiItem_Party elm in _partySlot)
		{
			if(elm == null)
			{
				LanritecDebug.LogError("Slotの参照がnull", _tagLog);
				return;
			}
		}
	}

	/// <summary>
	/// Both lookup failures show the same message, close the window and return before any slot is
	/// initialized.
	/// </summary>
	public override void Init()
	{
		obj = GameObject.FindWithTag("RoomManager");
		if(obj == null)
		{
			GameManager.Instance.StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_OK(null,	CommonDialogManager.eTitleKind.Confirm,
					LocalizeText.GetLocalizeTextFormat(eLocTextNum.MultiText28), false, null, null, false));

			_window.CloseWindow();
			return;
		}

		_prMgr = obj.GetComponent<PhotonRoomManager>();
		if (_prMgr == null)
		{
			GameManager.Instance.StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_OK(null, CommonDialogManager.eTitleKind.Confirm
				, LocalizeText.GetLocalizeTextFormat(eLocTextNum.MultiText28), false, null, null, false));

			_window.CloseWindow();
			return;
		}

		//参加中のプレイヤーで自分のみを表示させる为のフラグ
		isInit = false;

		//スロットの初期化
		_partySlot[0].Init(true, this);
		_partySlot[1].Init(false, this);
		_partySlot[2].Init(false, this);
		_partySlot[3].Init(false, this);

		// InitInfo may return early while the room detail or quest data is missing; Update then
		// calls it again each frame.
		InitInfo();
	}

	void Update()
	{
		//はじめに情報をもう一度取得する
		if (!isInit)
		{
			InitInfo();
			return;
		}

		SetSlotView();

		// The label text doubles as the last shown value, so the icon is only recomputed when the
		// sum changes.
		if (_combatSum.ToString() != _combatLabel.text)
		{
			_combatLabel.text = _combatSum.ToString();
			_recommendIcon.spriteName = SelectDifficulty(_combatSum, _recommendPoint);
		}
	}

	private void InitInfo()
	{
		// A stage id of 0 returns here, leaving isInit false so the next frame tries again.
		if(_prMgr == null || _prMgr.RoomDetail == null || _prMgr.RoomDetail.StageID == 0)
		{
			return;
		}

		// Writes the room's stage into the shared quest id, so other code reading
		// DataCommon.Data.Quest.QuestId sees this quest.
		DataCommon.Data.Quest.QuestId = _prMgr.RoomDetail.StageID;

		ApiDef.t_questData questData = DataOnline.Data.GetTQuestData(DataCommon.Data.Quest.QuestId);
		if(questData == null)
		{
			return;
		}

		//推奨戦闘力
		_recommendPoint = questData.combat_value;
		_recommendLabel.text = _recommendPoint.ToString();

		//バナー
		_questBanner.mainTexture = ABLoaderMultiQuest.GetAssetDic(questData.banner_list_id)["banner.png"] as Texture;

		//報酬
		if (questData.drop_reward != null)
		{
			if (questData.drop_reward.Count > 0)
			{
				// The icon's parent holds the whole reward group; it is hidden when drop_reward is
				// null or empty, and only the first reward is shown.
				_rewardItem.transform.parent.gameObject.SetActive(true);

				//フレーム
				DataCommon.Data.SetIcon_Item(ref _rewardItem, questData.drop_reward[0].Item_id, questData.drop_reward[0].Item_type_id);

				// For these type ids the frame and sparkle sprites are hidden; any other type
				// looks up the item master for frame and sparkle names by item type and rarity.
				if (questData.drop_reward[0].Item_type_id == 52 ||
					questData.drop_reward[0].Item_type_id == 50 ||
					questData.drop_reward[0].Item_type_id == 53 ||
					questData.drop_reward[0].Item_type_id == 51 ||
					questData.drop_reward[0].Item_type_id == 54 ||
					questData.drop_reward[0].Item_type_id == 102 ||
					questData.drop_reward[0].Item_type_id == 103)
				{
					_rewardItemFrame.gameObject.SetActive(false);
					_rewardItemKira.gameObject.SetActive(false);
				}
				else
				{
					DataMaster.Item item = DataMaster.GetItemData(questData.drop_reward[0].Item_type_id, questData.drop_reward[0].Item_id);
					if(item == null)
					{
						// Returning here skips the scale, attribute and button captions and leaves
						// isInit false, so the header is rebuilt on the next frame.
						return;
					}
					_rewardItemFrame.spriteName = DataCommon.Data.GetFrameName(item.m_item_type_id, item.m_rare_id);
					_rewardItemKira.spriteName = DataCommon.Data.GetKiraName(item.m_item_type_id, item.m_rare_id);
				}

				//カスタムスプライトなのでサイズを調整
				_rewardItem.MakePixelPerfect();
				// Shrinks the pixel-perfect sprite to 0.42 of its native size.
				_rewardItem.transform.localScale *= SCALE_ITEMICON;
			}
			else
			{
				_rewardItem.transform.parent.gameObject.SetActive(false);
			}
		}
		else
		{
			_rewardItem.transform.parent.gameObject.SetActive(false);
		}

		//属性
		_attribute.spriteName = UIMultiItem_Quest.SPRNAME_ATTRIBUTE[questData.weakness_id];

		//ボタンの文言
		if (_prMgr.MyMultiPosition == PhotonRoomManager.PlayerCategory.Host)
		{
			// Host and guests get different OK and cancel captions.
			_okBtnLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MultiText12);
			_cancelBtnLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MultiText11);
		}
		else
		{
			_okBtnLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MultiText16);
			_cancelBtnLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MultiText15);
		}

		// Set last, so any early return above keeps Update retrying.
		isInit = true;
	}

	public void OnReleaseMultiStart()
	{
		//UIロックチェック
		if (!_window.SyvoraUIEvtMgr.IsUIEventAcceptable())
		{
			return;
		}

		// The host's message depends on room state (fewer than 4 players, not all ready, or
		// ready), but in every case choosing Yes starts the quest.
		switch (_prMgr.MyMultiPosition)
		{
			//自分がホストだった場合はクエスト開始
			case PhotonRoomManager.PlayerCategory.Host:
				string message = string.Empty;
				if(_prMgr.p_Mgr.GetinRoomPlayerCnt < 4)
				{
					message = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MultiText24);
				}
				else if (!_prMgr.IsAllReady())
				{
					message = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MultiText23);
				}
				else
				{
					message = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MultiText45);
				}

				StartCoroutine(CommonDialogManager.Instance.CrMessageDialogEx(_window.transform.parent.gameObject
					, CommonDialogManager.eTitleKind.Multi_Confirm, message, true, null
					, LocalizeText.GetLocalizeTextFormat(eLocTextNum.CommonBtnNo)
					, null, LocalizeText.GetLocalizeTextFormat(eLocTextNum.CommonBtnYes), () =>
					{
						// Closes the room to new joins, locks input, moves this window to the host
						// ready content and tells the other clients by RPC to start loading.
						PhotonNetwork.room.open = false;
						_window.SyvoraUIEvtMgr.UIEventReject = true;
						_window.UpdateContents(UIMultiWindow.eContent.HST_Ready, false);
						_prMgr.GetComponent<PhotonView>().RPC("SendLoadSyncToGuest", PhotonTargets.Others);
					},	
				false, true));
				break;

			//ゲスト時は準備完了を示す
			case PhotonRoomManager.PlayerCategory.Guest1:
				// Each guest case flips its own isReady between 0 and 1, mirrors it on the mask
				// and OK caption, and sends its whole player data to the master client.
				if (_prMgr.GuestPlayer1.PlayerData.isReady == 0)
				{
					_prMgr.GuestPlayer1.PlayerData.isReady = 1;
					SetReady(true);
					_okBtnLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MultiText38);
				}
				else
				{
					_prMgr.GuestPlayer1.PlayerData.isReady = 0;
					SetReady(false);
					_okBtnLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MultiText16);
				}
				_prMgr.GetComponent<PhotonView>().RPC("SetInRoomPlayerData", PhotonTargets.MasterClient,
					_prMgr.GuestPlayer1.PlayerData, DataUserInfo.Data.User.Name, -1, false);
				break;

			case PhotonRoomManager.PlayerCategory.Guest2:
				if (_prMgr.GuestPlayer2.PlayerData.isReady == 0)
				{
					_prMgr.GuestPlayer2.PlayerData.isReady = 1;
					SetReady(true);
					_okBtnLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MultiText38);
				}
				else
				{
					_prMgr.GuestPlayer2.PlayerData.isReady = 0;
					SetReady(false);
					_okBtnLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MultiText16);
				}
				_prMgr.GetComponent<PhotonView>().RPC("SetInRoomPlayerData", PhotonTargets.MasterClient,
					_prMgr.GuestPlayer2.PlayerData, DataUserInfo.Data.User.Name, -1, false);
				break;

			case PhotonRoomManager.PlayerCategory.Guest3:
				if (_prMgr.GuestPlayer3.PlayerData.isReady == 0)
				{
					_prMgr.GuestPlayer3.PlayerData.isReady = 1;
					SetReady(true);
					_okBtnLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MultiText38);
				}
				else
				{
					_prMgr.GuestPlayer3.PlayerData.isReady = 0;
					SetReady(false);
					_okBtnLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MultiText16);
				}
				_prMgr.GetComponent<PhotonView>().RPC("SetInRoomPlayerData", PhotonTargets.MasterClient,
					_prMgr.GuestPlayer3.PlayerData, DataUserInfo.Data.User.Name, -1, false);
				break;

			default:
				// Any other position only logs an error and sends nothing.
				LanritecDebug.LogError("役割不正", _tagLog);
				break;
		}
	}

	/// <summary>
	/// 準備完了インディケート
	/// trueの時は準備完了
	/// </summary>
	/// <param name="isReady"></param>
	private void SetReady(bool isReady)
	{
		//自分の準備完了の状態を通知
		_maskObj.SetActive(isReady);
		_window.IsReady = isReady;
	}

	public void OnReleaseLeave()
	{
		//UIロックチェック
		if (!_window.SyvoraUIEvtMgr.IsUIEventAcceptable())
		{
			return;
		}

		// Input stays locked until LeaveRoom invokes the callback, which unlocks it.
		_window.SyvoraUIEvtMgr.UIEventReject = true;

		//ロビーに戻る
		_window.LeaveRoom(() =>
		{
			_window.SyvoraUIEvtMgr.UIEventReject = false;
		});
	}

	private void SetSlotView()
	{
		// When _prMgr is null, it is looked up again by tag, and this frame is skipped if it is
		// still missing.
		if (_prMgr == null)
		{
			obj = GameObject.FindWithTag("RoomManager");
			if(obj == null)
			{
				return;
			}
			_prMgr = obj.GetComponent<PhotonRoomManager>();
			if (_prMgr == null)
			{
				return;
			}

		}

		if(_prMgr.RoomDetail == null)
		{
			return;
		}

		// Only guests switch to the guest ready content when the manager flags battle readiness,
		// with input locked; the host stays on this screen.
		if (_prMgr.IsBattleReady && _prMgr.MyMultiPosition != PhotonRoomManager.PlayerCategory.Host)
		{
			_window.SyvoraUIEvtMgr.UIEventReject = true;
			_window.UpdateContents(UIMultiWindow.eContent.GST_Ready, false);
			return;
		}

		_partySlot[0].SetParam(_prMgr.HostPlayer);
		// Example: host 3000 plus guests 2500 and 2000 with the third guest absent gives
		// _combatSum 7500.
		_combatSum = _prMgr.HostPlayer.PlayerData.TCharaData.Lerp.CombatPoint;

		//ゲストプレイヤー１を表示
		if (_prMgr.GuestPlayer1.PlayerData == null)
		{
			// Slots fill in order: the first guest with null PlayerData clears its own slot and
			// every later one and ends the sum, so a later guest is never shown after an empty
			// earlier one.
			_partySlot[1].SetParam(null);
			_partySlot[2].SetParam(null);
			_partySlot[3].SetParam(null);
			
			return;
		}
		_partySlot[1].SetParam(_prMgr.GuestPlayer1);
		_combatSum += _prMgr.GuestPlayer1.PlayerData.TCharaData.Lerp.CombatPoint;

		//ゲストプレイヤー２を表示
		if (_prMgr.GuestPlayer2.PlayerData == null)
		{
			_partySlot[2].SetParam(null);
			_partySlot[3].SetParam(null);
			
			return;
		}
		_partySlot[2].SetParam(_prMgr.GuestPlayer2);
		_combatSum += _prMgr.GuestPlayer2.PlayerData.TCharaData.Lerp.CombatPoint;

		//ゲストプレイヤー３を表示
		if (_prMgr.GuestPlayer3.PlayerData == null)
		{
			_partySlot[3].SetParam(null);
			return;
		}
		_partySlot[3].SetParam(_prMgr.GuestPlayer3);
		_combatSum += _prMgr.GuestPlayer3.PlayerData.TCharaData.Lerp.CombatPoint;
	}

	/// <summary>
	/// クレセント依頼-戦闘力の評価を返す
	/// </summary>
	/// <param name="deckCP">現在のカードデッキの合計CP</param>
	/// <param name="recommendCP">クエストに記載されている推奨CP</param>
	/// <returns></returns>
	public static string SelectDifficulty(int deckCP, int recommendCP)
	{
		// recommendCP / 2 is integer division. With recommendCP 1000, deckCP up to 500 gives
		// funou, 501 to 1000 konnnan, 1200 and above rakusyo, and 1001 to 1199 kanou.
		if (deckCP <= recommendCP / 2)
		{
			return "icon_nando_funou";
		}
		else if (deckCP <= recommendCP)
		{
			return "icon_nando_konnnan";
		}
		else if (deckCP >= recommendCP * 1.2f)
		{
			return "icon_nando_rakusyo";
		}
		return "icon_nando_kanou";
	}
}
