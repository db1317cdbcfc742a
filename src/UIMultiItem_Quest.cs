/*
 * Fills one entry of the multiplayer quest list from a quest record and handles its buttons. Init
 * draws the stamina cost, banner, first drop reward, progress label, star rating and weakness
 * attribute. The item keeps the record and its owning UIMultiWindow for the handlers. Pressing the
 * banner stores the quest id and asks UIMultiManager to create a room, the detail button shows
 * quest info, and releasing the reward button pops up a reward balloon. Each handler checks the
 * window's event manager first; the banner and detail handlers also reject events until their
 * callback clears the flag.
 */
using UnityEngine;

public class UIMultiItem_Quest : MonoBehaviour
{
	[SerializeField]
	private UISprite _progressSpr;

	[SerializeField]
	private UITexture _questBanner;

	[SerializeField]
	private UISprite[] _stars;

	[SerializeField]
	private UILabel _staminaValue;

	[SerializeField]
	private UISprite _rewardItem;

	[SerializeField]
	private UISprite _rewardItemFrame;

	[SerializeField]
	private UISprite _rewardItemKira;

	[SerializeField]
	private UISprite _attribute;
	/// <summary>
	/// Indexed by weakness_id. Index 0 is empty, so id 0 shows no attribute.
	/// </summary>
	public static readonly string[] SPRNAME_ATTRIBUTE =
	{
		string.Empty,
		"zokusei_hi",
		"zokusei_mizu",
		"zokusei_kusa",
		"zokusei_hikari",
		"zokusei_yami",
	};

	/// <summary>
	/// Applied after MakePixelPerfect and shrinks the native size to 42%, so 100 px becomes 42.
	/// </summary>
	private readonly float SCALE_ITEMICON = 0.42f;

	private UIMultiWindow _multiWindow;

	private ApiDef.t_questData _dat;

	[SerializeField]
	private GameObject _rwBalloon;

	/// <summary>
	/// dat:クエストリストの一要素を渡してください
	/// </summary>
	/// <param name="dat"></param>
	public void Init(UIMultiWindow umw ,ApiDef.t_questData dat)
	{
		_dat = dat;
		_multiWindow = umw;

		_staminaValue.text = _dat.stamina.ToString();

		

		// Quests costing more than the current stamina get a disabled banner button; a cost equal
		// to the stamina is allowed.
		if(_dat.stamina > DataUserInfo.Data.User.Stamina)
		{
			_questBanner.gameObject.GetComponent<LanritecUIButton>().isEnabled = false;
		}
		else
		{
			_questBanner.gameObject.GetComponent<LanritecUIButton>().isEnabled = true;
		}

		// AssetBundle からロード
		_questBanner.mainTexture = ABLoaderMultiQuest.GetAssetDic(_dat.banner_list_id)["banner.png"] as Texture;

		// 報酬が無い場合枠ごと消す
		if (_dat.drop_reward != null)
		{
			if (_dat.drop_reward.Count > 0)
			{
				_rewardItem.transform.parent.gameObject.SetActive(true);
				DataCommon.Data.SetIcon_Item(ref _rewardItem, _dat.drop_reward[0].Item_id, _dat.drop_reward[0].Item_type_id);

				// Only the first reward is shown. These reward types get no rarity frame or kira,
				// while other types take both from the item master's type and rarity.
				if (_dat.drop_reward[0].Item_type_id == (int)DataMaster.ePresentType.EvoMaterial ||
					_dat.drop_reward[0].Item_type_id == (int)DataMaster.ePresentType.Coin ||
					_dat.drop_reward[0].Item_type_id == (int)DataMaster.ePresentType.Tension ||
					_dat.drop_reward[0].Item_type_id == (int)DataMaster.ePresentType.Stamina ||
					_dat.drop_reward[0].Item_type_id == (int)DataMaster.ePresentType.VoiceCoin ||
					_dat.drop_reward[0].Item_type_id == (int)DataMaster.ePresentType.EvoExpMaterial ||
					_dat.drop_reward[0].Item_type_id == (int)DataMaster.ePresentType.ExClassMaterial)
				{
					_rewardItemFrame.gameObject.SetActive(false);
					_rewardItemKira.gameObject.SetActive(false);
				}
				else
				{
					_rewardItemFrame.gameObject.SetActive(true);
					_rewardItemKira.gameObject.SetActive(true);

					DataMaster.Item master = DataMaster.GetItemData(_dat.drop_reward[0].Item_type_id, _dat.drop_reward[0].Item_id);
					// A missing master record returns here, before the progress label, stars and
					// attribute are set.
					if (master == null)
						return;

					_rewardItemFrame.spriteName = DataCommon.Data.GetFrameName(master.m_item_type_id, master.m_rare_id);
					_rewardItemKira.spriteName = DataCommon.Data.GetKiraName(master.m_item_type_id, master.m_rare_id);
				}

				_rewardItem.MakePixelPerfect();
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

		// New takes priority over star state, so a quest at full stars with is_new 1 still shows
		// txt_new.
		if (_dat.is_new == 1)
		{
			_progressSpr.spriteName = "txt_new";
		}
		else if (_dat.max_star == Define.QST_MAX_STAR_NUM)
		{
			_progressSpr.spriteName = "txt_com";
		}
		else
		{
			_progressSpr.spriteName = "txt_cle";
		}

		// 星の色を変える。
		int i = 0;
		// Lights max_star stars and dims the rest up to QST_MAX_STAR_NUM. For example, with 2 of 3
		// stars, stars 0 and 1 are on and star 2 is off.
		for (i = 0; (i < _dat.max_star); ++i)
		{
			_stars[i].spriteName = Define.QST_SPRNAME_STAR_ON;
		}
		for (; i < Define.QST_MAX_STAR_NUM; ++i)
		{
			_stars[i].spriteName = Define.QST_SPRNAME_STAR_OFF;
		}

		// 属性のスプライト差し替え
		_attribute.spriteName = SPRNAME_ATTRIBUTE[_dat.weakness_id];
	}


	//
	//	押したらクエストスタート
	//
	public void OnPushItem()
	{
		if (!_multiWindow.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false)) return;

		_multiWindow.SyvoraUIEvtMgr.UIEventReject = true;

		// SE の再生
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);

		// Stored in shared quest data before the room is created. Events are unlocked again by
		// Ph_CreateRoom's callback.
		DataCommon.Data.Quest.QuestId = _dat.quest_id;		// クエストIDを保持
		GameObject.FindGameObjectWithTag("UIManager").GetComponent<UIMultiManager>().Ph_CreateRoom(()=>
		{
			_multiWindow.SyvoraUIEvtMgr.UIEventReject = false;
		});
	}

	/// <summary>
	/// 詳細ボタン押下
	/// </summary>
	public void OnPushDetailBtn()
	{
		if (!_multiWindow.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false)) return;

		_multiWindow.SyvoraUIEvtMgr.UIEventReject = true;
		StartCoroutine(_multiWindow.CrShowQuestInfo(_dat, ()=> 
		{
			_multiWindow.SyvoraUIEvtMgr.UIEventReject = false;
		}));
    }

	public void OnReleaseRewards()
	{
		if (!_multiWindow.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false)) return;

		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
		// The balloon is added as a child of this item, gets the full reward list and 3f, and is
		// placed at local offset (550, -10).
		RewardsBalloonPopup rbp = NGUITools.AddChild(gameObject, _rwBalloon).GetComponent<RewardsBalloonPopup>();
		rbp.Init(_dat.drop_reward, 3f);
		rbp.transform.localPosition = new Vector3(550f, -10f);
	}
}
