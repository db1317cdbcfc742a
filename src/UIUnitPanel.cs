/*
 * Fills one battle-result unit panel and drives its experience gauge. SetUp builds a fresh
 * character record from the pre-battle snapshot or, for a friend, the live battle unit. It then
 * spawns stars, the attribute badge and the evolution rhombus from that record. GaugeMaxFunc
 * returns the gauge maximum for a level and spawns the level-up effect when asked.
 */
using UnityEngine;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using System;


    public class UIUnitPanel : MonoBehaviour
    {
        [SerializeField]
        private GameObject _strengthFramePos;
        [SerializeField]
        private GameObject _strengthPos;
        [SerializeField]
        private GameObject _starPos;
        [SerializeField]
        private GameObject _stars6;
        [SerializeField]
        private GameObject _attrPos;
        [SerializeField]
        private GameObject _backGround;

        [SerializeField]
        private GameObject _StarPrefab;
        [SerializeField]
        private GameObject _StrengthPrefab;
        [SerializeField]
        private List<GameObject> _AttrPrefab;
        [SerializeField]
        private GameObject _levelUpPrefab;

        public UISprite CharIconTexture;


        /// <summary>
        /// idx must be valid for before_chars or, when is_friend is true, for the BattleManager's
        /// PlayersList; each call adds new children without removing earlier ones.
        /// </summary>
        public void SetUp(int idx, UISprite sprite, int attr, bool is_friend)
        {
            DataUserInfo.CharDtatRef charDataRef = new DataUserInfo.CharDtatRef();
            charDataRef.t_char = new ApiDef.t_charData();

            //戦闘前のユニット情報を取得
            if (!is_friend)
            {
                charDataRef.t_char.EvolutionId = DataBattle.BattleEnd.before_chars[idx].EvolutionId;
                charDataRef.t_char.AwakeId = DataBattle.BattleEnd.before_chars[idx].AwakeId;
                charDataRef.t_char.Exp = DataBattle.BattleEnd.before_chars[idx].Exp;
            }
            else
            {
                BattleManager bm = GameObject.FindWithTag("BattleManager").GetComponent<BattleManager>();
                Unit_Base.UnitParam param = bm.PlayersList[idx].GetComponent<Unit>().Param;

                charDataRef.t_char.EvolutionId = param.EvolutionId;
                charDataRef.t_char.AwakeId = param.AwakeId;
                // A friend's Exp is set to zero; only evolution and awakening come from the battle
                // unit.
                charDataRef.t_char.Exp = 0;
            }


            charDataRef.m_char = new DataMaster.Char();
            charDataRef.m_char.m_attribute_id = attr;

            CharIconTexture.atlas = sprite.atlas;
            CharIconTexture.spriteName = sprite.spriteName;

            // The awakening id is used directly as the star count.
            int stars = charDataRef.t_char.AwakeId;

            // Stars are placed leftward at this spacing, tighter from five stars up: with 5 stars,
            // x runs 0, -12, -24, -36, -48, and z equals the index.
            int pos = 16;
            if (stars >= 5)
            {
                pos = 12;
            }

            //加星星
            for (int i = 0; i < stars; i++)
            {
                GameObject star = NGUITools.AddChild(_starPos,_StarPrefab);
                star.name = "Star_" + (i + 1).ToString();
                star.transform.localPosition = new Vector3(-pos * i, star.transform.localPosition.y, i);
            }


            // The attribute id indexes _AttrPrefab directly, so the list order must match the
            // attribute ids.
            NGUITools.AddChild(_attrPos, _AttrPrefab[charDataRef.m_char.m_attribute_id]);

            UIChara_CommonUIs.SetStars(stars, _starPos.transform, _stars6, "hoshi_5", "result_unit_panel"); //星の表示
            UIChara_CommonUIs.SetRhombus(charDataRef.t_char.EvolutionId, _strengthFramePos.transform, _strengthPos.transform, _backGround.transform, UIChara_CommonUIs.IMG_NAME_RHOMBUS, UIChara_CommonUIs.IMG_NAME_FRAMES, "result_unit_panel");  //強化の表示 ひし形、値

        }

        void Update()
        {
        }


        /// <summary>
        /// ゲージMAX値を取得し、レベルアップ時はレベルアップ演出を呼ぶ
        /// </summary>
        public long GaugeMaxFunc(int currentLevel, int max_level, bool lvup)
        {        
            // The sound and effect play only when lvup is set and the level does not exceed
            // max_level.
            if (lvup && currentLevel <= max_level)
            {
                LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_007, LanritecSndGroup.eSubGroup.Non);
                NGUITools.AddChild(gameObject, _levelUpPrefab);
            }

            if (currentLevel <= max_level)
            {
                // The maximum is this level's exp entry minus the previous level's, e.g. 500 minus
                // 300 gives 200.
                long diff = 
                    DataMaster.GetLevelInfo(2, currentLevel).exp-
                    DataMaster.GetLevelInfo(2, currentLevel -1).exp;

                // A zero or negative difference yields 0, as does a level beyond max_level.
                if (diff > 0)
                {
                    return diff;
                }
                return 0;
            }
            return 0;
        }
    }
