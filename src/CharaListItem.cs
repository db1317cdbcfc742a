/*
 * Displays one owned character as a row in the character list window and sends taps on it back to
 * that window. CharaListWindow creates the row, calls Init with a user-character id and itself,
 * and then calls SetItemView to mark the slot the character holds. The row keeps the resolved
 * master character id and its current select state. A tap calls CharaSelect on the window and a
 * long press opens the profile instead; the _isHoldOn flag lets both gestures share one touch
 * without both firing.
 */
using System;
using UnityEngine;

/// <summary>
/// キャラリスト項目1つ
/// </summary>
public class CharaListItem : MonoBehaviour
{
    /// <summary>
    /// Master character id resolved in Init from the user-character id; stays 0 if that lookup
    /// fails.
    /// </summary>
    private int _mCharaId;
    CharaListWindow _cWdw;

    [SerializeField]
    UIChara_Icon _charaIcon;
    [SerializeField]
    UILabel _charaNameLbl;
    [SerializeField]
    UILabel _levelLbl;
    [SerializeField]
    UILabel _levelVal;
    [SerializeField]
    UILabel _levelLimit;
    [SerializeField]
    UILabel _combatLbl;
    [SerializeField]
    UILabel _combatVal;
    // クエストで配置済みか
    [SerializeField]
    GameObject _selectObj;

    [SerializeField]
    GameObject _current;
    [SerializeField]
    UISprite _selectSprite;
    [SerializeField]
    UISprite[] _skillIconList;
    [SerializeField]
    UILabel[] _skillLvList;

    // タッチ選択不可状態
    bool _notSelectable = false;
    /// <summary>
    /// Set by a long press and cleared by the next accepted push, so the push that ends a long
    /// press does not also select the character.
    /// </summary>
    bool _isHoldOn;

    /// <summary>
    /// Slot this character holds in the party being edited, Non when unplaced; the window reads it
    /// to swap slots between two rows.
    /// </summary>
    CharaListWindow.eSelectState _selectState = CharaListWindow.eSelectState.Non;

    /// <summary>選択状態</summary>
    public CharaListWindow.eSelectState SelectState { get { return _selectState; } }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="tId"></param>
    /// <param name="cwdw"></param>
    public void Init(int tId, CharaListWindow cwdw)
    {
        _cWdw = cwdw;

        _levelLbl.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.HeroText1 );
        _combatLbl.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.HeroText2 );
        
        // 名前
        DataUserInfo.CharDtatRef charInfo = DataUserInfo.GetCharDtatRef( tId );
        // On a failed lookup the row keeps only its localized labels; icon, level, name and skills
        // stay as in the prefab.
        if (charInfo == null)
        {
            LanritecDebug.LogError("キャラ不正", "CharaListItem");
            return;
        }
        _mCharaId = charInfo.m_char.id;
        gameObject.name = _mCharaId.ToString();
        
        // キャラアイコン
        _charaIcon.Init(_mCharaId, charInfo.t_char.Id);
        // レベルと戦闘力
        {
                _levelLbl.gameObject.SetActive(true);
                _combatLbl.gameObject.SetActive(true);
                _levelVal.text = charInfo.t_char.Level.ToString();
                // Format "00" pads to two digits: a max level of 5 shows as "/05", and 80 shows as
                // "/80".
                _levelLimit.text = "/" + DataMaster.GetAwakeInfo(charInfo.t_char.AwakeId).max_level.ToString("00");
                _combatVal.text = charInfo.t_char.Lerp.CombatPoint.ToString();
        }
        _charaNameLbl.text = LocalizeText.GetLocalizeTextFormat(eLocalizeText.LocCharName_jp, _mCharaId);


        // スキル
        for (int i = 0; i < _skillIconList.Length; ++i)
        {
            if (charInfo.t_skill[i] != null)
            {
                DataCommon.Data.SetIcon_Skill(ref _skillIconList[i], charInfo.t_skill[i].SkillId, charInfo.t_skill[i].Type);
                _skillLvList[i].gameObject.SetActive(true);
            _skillLvList[i].text = charInfo.t_skill[i].Level.ToString("00");
            }
            else
            {
                // Empty slots get an id-0 placeholder icon, passive on even indices and active on
                // odd ones: slot 0 is passive and slot 1 is active.
                if (i % 2 == 0)
                {
                    DataCommon.Data.SetIcon_Skill(ref _skillIconList[i], 0, ApiDef.eSkillMaster.Passive);
                }
                else
                {
                    DataCommon.Data.SetIcon_Skill(ref _skillIconList[i], 0, ApiDef.eSkillMaster.Active);
                }
                _skillLvList[i].gameObject.SetActive(false);
                _skillLvList[i].text = string.Empty;
            }
        }
    }

    /// <summary>
    /// 選択時と非選択時の見た目調整
    /// </summary>
    /// <param name="notSelectable"></param>
    /// <param name="selectState"></param>
    public void SetItemView(bool notSelectable, CharaListWindow.eSelectState selectState)
    {
        _notSelectable = notSelectable;
        // The row flagged not selectable is the window's current character, and it shows the
        // _current marker.
        _current.SetActive(notSelectable);
        _selectState = selectState;
        switch ( _selectState )
        {
            case CharaListWindow.eSelectState.Quest_1:
                _selectObj.SetActive(true);
                _selectSprite.spriteName = "icon_1_hero";
                break;
            case CharaListWindow.eSelectState.Quest_2:
                _selectObj.SetActive(true);
                _selectSprite.spriteName = "icon_2_hero";
                break;
            case CharaListWindow.eSelectState.Quest_3:
                _selectObj.SetActive(true);
                _selectSprite.spriteName = "icon_3_hero";
                break;
            case CharaListWindow.eSelectState.Quest_4:
                _selectObj.SetActive(true);
                _selectSprite.spriteName = "icon_4_hero";
                break;
            case CharaListWindow.eSelectState.Multi_Main:
                _selectObj.SetActive(true);
                _selectSprite.spriteName = "icon_leader_hero";
                break;
            case CharaListWindow.eSelectState.Multi_Sub1:
                _selectObj.SetActive(true);
                _selectSprite.spriteName = "icon_sub1_hero";
                break;
            case CharaListWindow.eSelectState.Multi_Sub2:
                _selectObj.SetActive(true);
                _selectSprite.spriteName = "icon_sub2_hero";
                break;
            // Non and the base values Quest and Multi land here and hide the slot badge.
            default:
                _selectObj.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// アイテム押下
    /// </summary>
    public void OnPushItem()
    {
        // Touches are ignored while the window's event manager rejects input, for example during
        // the selection sequence or while a profile is open.
        if (!_cWdw.SyvoraUIEventMgr.IsUIEventAcceptable(true, false))
        {
            return;
        }

        if( !_notSelectable && !_isHoldOn )
        {
            _cWdw.CharaSelect(_mCharaId, this);
        }
        _isHoldOn = false;
    }

    /// <summary>
    /// 長押し
    /// </summary>
    public void OnHoldItem()
    {
        if (!_cWdw.SyvoraUIEventMgr.IsUIEventAcceptable(true, false))
        {
            return;
        }

        // Set before the tutorial check, so a long press never falls through to selection even
        // when the profile is not shown.
        _isHoldOn = true;

        // キャラ情報閲覧
        if (DataUserInfo.Data.IsTutorial)
        {
            return;
        }
        _cWdw.ShowCharaProf(_mCharaId);
    }
}
