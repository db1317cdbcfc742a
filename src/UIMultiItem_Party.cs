/*
 * Displays one member slot of a multiplayer waiting room and opens that member's status when the
 * slot is held. Init binds the slot to its UIMulti_PartyWait and clears the labels. SetParam is
 * then called with room player data, either filling the slot or resetting it when the data carries
 * no character. SetCharaUV fills the portrait, background, attribute, stars and rhombus after the
 * character's asset bundle loads, reading _tChara, so SetParam assigns _tChara before calling it.
 * OnHoldItem uses _tChara and _playerDat, both stored by SetParam, to show either the user's own
 * character status or another player's.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class UIMultiItem_Party : MonoBehaviour
{
	private UIMulti_PartyWait _partyWait;

	[SerializeField]
	private UITexture _charaTexture;
	[SerializeField]
	private UILabel _userName;
	[SerializeField]
	private UILabel _combatPow;
	[SerializeField]
	private GameObject _readyMark;
	[SerializeField]
	private GameObject _waitingObj;
	[SerializeField]
	private GameObject _getReadyObj;

	/// <summary>
	/// Master id of the shown character, 0 when the slot is empty. It gates OnHoldItem and lets
	/// SetParam skip repeated resets.
	/// </summary>
	private int _currentCharaMID;
	private ApiDef.t_charData _tChara = new ApiDef.t_charData();
	private PhotonRoomManager.InRoomPlayer _playerDat;

	[SerializeField]
	private GameObject _firend;
	[SerializeField]
	private GameObject _guest;

	[SerializeField]
	private GameObject _subMask;

	[SerializeField]
	private UISprite _frameSprite;
	[SerializeField]
	private UISprite _attributeSprite;
	[SerializeField]
	private Transform _starsTf;
	[SerializeField]
	private GameObject _stars6;
	[SerializeField]
	private Transform _rhombusFrameTf;
	[SerializeField]
	private Transform _rhombusTf;
	[SerializeField]
	private UISprite _bgSprite;
	[SerializeField]
	private GameObject _ougi;


	[SerializeField]
	private GameObject _frameEffect;

	/// <summary>
	/// True when the shown player is the local user; SetParam decides this by comparing player ids.
	/// </summary>
	bool _isMine = false;
	/// <summary>
	/// Set by Init. Host slots skip friend and guest labelling and are never cleared by SetParam.
	/// </summary>
	bool _isHost = false;

	Coroutine _crCharaDL;

	readonly string SPRNAME_BG = "bg_";
	readonly string SPRNAME_ATTR = "zokusei_";

	void Start()
	{
	}

	public void Init(bool isHost, UIMulti_PartyWait mpw)
	{
		_partyWait = mpw;

		_isHost = isHost;
		_userName.text = string.Empty;
		_combatPow.text = string.Empty;

		_currentCharaMID = 0;
		_tChara = null;
		_readyMark.SetActive(false);

	}

	public void SetParam(PhotonRoomManager.InRoomPlayer dat)
	{
		// Data counts as a filled slot only when every level down to a nonzero TCharaData.Id is
		// present; anything else takes the empty branch.
		if (dat != null && dat.PlayerData != null && dat.PlayerData.TCharaData != null && dat.PlayerData.TCharaData.Id != 0)
		{
			_tChara = dat.PlayerData.TCharaData;
			_playerDat = dat;

			_isMine = (DataUserInfo.Data.User.Id == dat.PlayerData.PlayerID);

			// サブプレイヤーの場合は処理を別ける（自分のキャラを入れておくサブプレイヤーのイレギュラー対応）
			if (dat.PlayerData.isHostSubPlayer > 0)
			{
				// 表示は待機中

				_waitingObj.SetActive(true);
				_getReadyObj.SetActive(true);
				_readyMark.SetActive(false);
				_firend.SetActive(true);
				_guest.SetActive(false);
				_subMask.SetActive(true);

				// The label shows the sub number, so isHostSubPlayer 2 gives "サブ2". Sub slots show
				// no user name and a greyed attribute.
				_firend.GetComponent<UILabel>().text = (string.Format("サブ{0}", dat.PlayerData.isHostSubPlayer));
				_userName.text = string.Empty;

				// Sub players take the master id from TCharaData, while ordinary players take it
				// from CharMID on PlayerData.
				SetCharaUV(_tChara.CharId);
				_currentCharaMID = _tChara.CharId;
				_combatPow.text = _tChara.Lerp.CombatPoint.ToString();

				// ステータスを白黒に
				_attributeSprite.color = Define.COLOR_ENABLE_GLAY;
			}
			else
			{
				// Friend and guest labels are set only for non-host slots. The local player gets
				// neither label; other players get the friend label if their id is in the friend
				// list, and the guest label otherwise.
				if (!_isHost)
				{
					_waitingObj.SetActive(false);

					_getReadyObj.SetActive(true);

					if (_isMine)
					{
						// 自分は「友達」ラベルや「ゲスト」ラベルは表示しない
						_firend.SetActive(false);
						_guest.SetActive(false);
					}
					else
					{
						bool isFriend = DataUserInfo.Data.Friends.Exists(x => x.profile_data.UserId == dat.PlayerData.PlayerID);
						if(isFriend)
						{
							// フレンド表示
							_firend.SetActive(true);
							_guest.SetActive(false);
							_firend.GetComponent<UILabel>().text = ("フレンド");
						}
						else
						{
							_firend.SetActive(false);
							_guest.SetActive(true);
						}
					}

					_subMask.SetActive(false);
				}

				_userName.text = dat.PlayerName;
				_combatPow.text = dat.PlayerData.TCharaData.Lerp.CombatPoint.ToString();
				_attributeSprite.color = Color.white;

				SetCharaUV(dat.PlayerData.CharMID);
				_currentCharaMID = dat.PlayerData.CharMID;
			}
			// Shown only when MaxAwake is exactly 1.
			_ougi.SetActive(_tChara.MaxAwake == 1);

			// フレームで演出が入るかどうか
			if (DataMaster.GetEvoInfo(_tChara.EvolutionId).stage >= 5)
				_frameEffect.SetActive(true);
			else
				_frameEffect.SetActive(false);

			// 準備完了済みの場合はマークを表示
			if (dat.PlayerData.isReady == 1)
			{
				_readyMark.SetActive(true);
			}
			else
			{
				_readyMark.SetActive(false);
			}
		}
		else
		{
			// Host slots keep whatever they showed when the data goes missing.
			if (_isHost)
				return;

			_subMask.SetActive(false);

			// 既にサーチ前画面状態なら処理を飛ばす
			if (_currentCharaMID != 0)
			{
				// Runs once per vacancy. _currentCharaMID is set to 0 below, so later empty
				// updates only hide the sub mask.
				_waitingObj.SetActive(true);
				_getReadyObj.SetActive(false);
				_readyMark.SetActive(false);

				_firend.SetActive(false);
				_guest.SetActive(false);

				_currentCharaMID = 0;
				_bgSprite.spriteName = string.Empty;
				_attributeSprite.spriteName = string.Empty;
				_frameSprite.spriteName = string.Empty;
				_userName.text = string.Empty;

				_stars6.SetActive(false);
				_starsTf.gameObject.SetActive(false);
				_rhombusFrameTf.gameObject.SetActive(false);
				_rhombusTf.gameObject.SetActive(false);

				// 外すので演出オフ
				_frameEffect.SetActive(false);
				_ougi.SetActive(false);
			}
		}
	}

	public void SetCharaUV(int mCharaId)
	{
		if (mCharaId != 0)
		{
			// The handle is held only while loading and is cleared again in the callback.
			_crCharaDL = null;
			_crCharaDL = StartCoroutine(ABLoaderCharaPortrait.CrLoadAssetBundle(mCharaId, () =>
			{
				_charaTexture.mainTexture = ABLoaderCharaPortrait.GetCharaTexture(mCharaId);

				// UV tables are indexed from 0 while master ids start at 1, so id 12 reads entry
				// 11.
				int uvIndex = mCharaId - 1;
				Rect uvRect = new Rect();
				CharaUVData uvData = CharaUVRects.Instance.GetUvData(CharaUVRects.eUVKind.UVData_Party);
				uvRect.x = uvData.param[uvIndex].x;
				uvRect.y = uvData.param[uvIndex].y;
				uvRect.width = uvData.param[uvIndex].width;
				uvRect.height = uvData.param[uvIndex].hight;
				_charaTexture.uvRect = uvRect;

				// Scale 更新
				Vector3 scale = Vector3.one;
				// The quad is scaled by the UV size, so a rect 0.5 wide and 0.8 high gives a scale
				// of (0.5, 0.8, 1).
				scale.x = uvRect.width;
				scale.y = uvRect.height;

				_charaTexture.transform.localScale = scale;

				_charaTexture.height = uvData.param[uvIndex].size_h;


				DataMaster.Char c = DataMaster.GetCharaInfo(mCharaId);
				_bgSprite.spriteName = SPRNAME_BG + c.m_rare_id;
				_attributeSprite.spriteName = SPRNAME_ATTR + c.m_attribute_id;

				// Stars and rhombus come from _tChara rather than mCharaId, so _tChara must
				// already describe the same character.
				UIChara_CommonUIs.SetStars(_tChara.AwakeId, _starsTf, _stars6, "hoshi_5", "MultiItem_Party");
				UIChara_CommonUIs.SetRhombus(_tChara.EvolutionId, _rhombusFrameTf, _rhombusTf, _frameSprite.transform, UIChara_CommonUIs.IMG_NAME_RHOMBUS, UIChara_CommonUIs.IMG_NAME_FRAMES, "MultiParty");

				_crCharaDL = null;
			}));
		}
	}


	//
	//	フリックリストのアイテムを押した
	//
	public void OnHoldItem()
	{
		// Holds on an empty slot are ignored.
		if (_currentCharaMID == 0)
			return;

		if (_isMine)
		{
			// ステータス表示
			_partyWait.MultiWindow.SyvoraUIEvtMgr.UIEventReject = true;

			// Events were rejected just above and stay rejected until the status window's close
			// callback clears the flag; the other-player branch works the same way.
			DataUserInfo.CharDtatRef cd = DataUserInfo.GetCharDtatRef(_tChara.Id);
			CommonDialogManager.Instance.ShowCharaStatusWindow(cd.m_char, cd.t_char, _partyWait.MultiWindow.transform.parent.gameObject,
				() => { _partyWait.MultiWindow.SyvoraUIEvtMgr.UIEventReject = false; },
				false, false, false);
		}
		else
		{
			if (_playerDat != null)
			{
				_partyWait.MultiWindow.SyvoraUIEvtMgr.UIEventReject = true;

                ApiDef.help_userData data = new ApiDef.help_userData();
                // Tags the copied skills by position: slots 0 and 2 are active and slots 1 and 3
                // are passive. Slots 2 and 3 are tagged only when non-null.
                data.skills = new List<ApiDef.t_skillData>(_playerDat.PlayerData.TSkillData);
                data.skills[0].Type = ApiDef.eSkillMaster.Active;
                data.skills[1].Type = ApiDef.eSkillMaster.Passive;
                if(data.skills[2] != null)
                {
                    data.skills[2].Type = ApiDef.eSkillMaster.Active;
                }
                if (data.skills[3] != null)
                {
                    data.skills[3].Type = ApiDef.eSkillMaster.Passive;
                }
                data.CharData = DataUserInfo.GetCharDtatRef(_playerDat.PlayerData.TCharaData, _playerDat.PlayerData.TSkillData);
                CommonDialogManager.Instance.ShowOtherCharaStatusWindow(data, _partyWait.MultiWindow.transform.parent.gameObject,
                    () => { _partyWait.MultiWindow.SyvoraUIEvtMgr.UIEventReject = false; },
                    false, false);
            }
		}
	}
}
