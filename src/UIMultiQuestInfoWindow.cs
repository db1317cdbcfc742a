/*
 * Fills a popup with one quest's details: its banner, the first drop reward icon, the weakness
 * attribute, the level, the boss name, three special attacks, the boss skill texts and the boss's
 * Spine model. InitWindow sets only the fixed headings. InitParam does the rest from the quest
 * data it is given. UIMultiWindow.CrShowQuestInfo loads the boss Spine asset bundle first, then
 * creates this window and calls InitParam, so the Spine setup at the end can find its data.
 */
using UnityEngine;

/// <summary>
/// 該当クエスト情報を表示するウィンドウ.
/// </summary>
public class UIMultiQuestInfoWindow : SnkpPopWindow {

	#region SerializeField
	[SerializeField] private UITexture			_questBanner;
	[SerializeField] private UISprite			_rewardItem;//!< 報酬画像.
	[SerializeField] private UISprite			_rewardItemFrame;//!< 報酬フレーム画像.
	[SerializeField] private UISprite			_rewardItemKira;//!< 報酬キラ.

	[SerializeField] private UILabel 			_attributeLabel;//!< 属性.
	[SerializeField] private UISprite 			_attribute;

	[SerializeField] private UILabel 			_rankLabel;//!<  ランク.
	[SerializeField] private UILabel 			_rank;

	[SerializeField] private UILabel 			_bossName;//!<  ボス名.

	[SerializeField] private UILabel 			_special_01;//!< 各スキル１.
	[SerializeField] private UILabel 			_special_02;//!< 各スキル２.
	[SerializeField] private UILabel 			_special_03;//!< 各スキル３.
	
	[SerializeField] private UILabel[]			_skills;//!< スキルデータ。.

	[SerializeField] private GameObject			_bossSpine;//!< ボス２Dモデル.
	#endregion

	#region Declaration
	/// <summary>
	/// Quest passed to InitParam; every value shown below is read from it.
	/// </summary>
	private ApiDef.t_questData 					_questDat;

	/// <summary>
	/// 報酬スプライトのサイズ変更.
	/// </summary>
	readonly float 								SCALE_ITEMICON = 0.42f; 
	#endregion

	/// <summary>
	/// ウィンドウ初期化.
	/// </summary>
	protected override void InitWindow () {
        // Only headings that do not depend on the quest are set here; everything else waits for
        // InitParam.
        _title = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MultiText34);
		
		_attributeLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MultiText32);	   //属性.
		_rankLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MultiText33);			//ランク.
	}
	
	#region InitParam

	/// <summary>
	/// ウィンドウの初期パラメータ.
	/// </summary>
	/// <param name="questDat">Quest dat.</param>
	public void InitParam(ApiDef.t_questData questDat) {
		_questDat = questDat;
		// The banner texture is the "banner.png" entry of the asset dictionary loaded for
		// banner_list_id.
		_questBanner.mainTexture = ABLoaderMultiQuest.GetAssetDic( _questDat.banner_list_id)["banner.png"] as Texture;

		// Only drop_reward[0] is displayed. A null or empty list hides the whole reward group by
		// deactivating the icon's parent.
		if( _questDat.drop_reward != null)
		{	
			if( _questDat.drop_reward.Count > 0) 
			{
				_rewardItem.transform.parent.gameObject.SetActive( true);

				DataCommon.Data.SetIcon_Item( ref _rewardItem, _questDat.drop_reward[0].Item_id, _questDat.drop_reward[0].Item_type_id);

				// Reward types in this list are drawn as a bare icon with no rarity frame or
				// sparkle. Every other type gets both, with sprite names chosen from the item
				// master's type and rarity.
				if(_questDat.drop_reward[0].Item_type_id == (int)Def.ITEM_CATEGORY.REMEMBERANCE
				||	_questDat.drop_reward[0].Item_type_id == (int)Def.ITEM_CATEGORY.SUPPORTPIECE
				||	_questDat.drop_reward[0].Item_type_id == (int)Def.ITEM_CATEGORY.SUPPORTCHARA
				||	_questDat.drop_reward[0].Item_type_id == (int)Def.ITEM_CATEGORY.SKILL
				||	_questDat.drop_reward[0].Item_type_id == (int)Def.ITEM_CATEGORY.ACCESSSORY
				||	_questDat.drop_reward[0].Item_type_id == (int)Def.ITEM_CATEGORY.MEMORIA_PIECE
				||	_questDat.drop_reward[0].Item_type_id == (int)Def.ITEM_CATEGORY.FRIENDSHIP_POINT)
				{
					_rewardItemFrame.gameObject.SetActive(false);
					_rewardItemKira.gameObject.SetActive(false);
				}
				else
				{
					_rewardItemFrame.gameObject.SetActive(true);
					_rewardItemKira.gameObject.SetActive(true);
					DataMaster.Item item = DataMaster.GetItemData(_questDat.drop_reward[0].Item_type_id, _questDat.drop_reward[0].Item_id);
					// If the item master has no entry, the method returns here. The icon is then
					// not scaled, and the attribute, rank, boss name, specials, skills and Spine
					// model are not filled in.
					if( item == null) {
						return;
					}
					_rewardItemFrame.spriteName = DataCommon.Data.GetFrameName(item.m_item_type_id, item.m_rare_id);
					_rewardItemKira.spriteName = DataCommon.Data.GetKiraName(item.m_item_type_id, item.m_rare_id);
				}
				// MakePixelPerfect sizes the icon to its sprite first, then the scale is
				// multiplied by 0.42; for example, a localScale of 1 becomes 0.42.
				_rewardItem.MakePixelPerfect();
				_rewardItem.transform.localScale *= SCALE_ITEMICON; 

			} else {
				_rewardItem.transform.parent.gameObject.SetActive( false);
			}
		} else {
			_rewardItem.transform.parent.gameObject.SetActive( false);
		}

		// weakness_id is used directly as an index into SPRNAME_ATTRIBUTE, so it must fall inside
		// that array.
		_attribute.spriteName = UIMultiItem_Quest.SPRNAME_ATTRIBUTE[_questDat.weakness_id];
		_rank.text = _questDat.char_level.ToString();

		// The boss master record is fetched once and reused for the name, the special attacks, the
		// skills and the Spine id.
		DataMaster.Char bossChar = DataMaster.GetCharaInfo(_questDat.boss_data.char_id);
		_bossName.text = LocalizeText.GetLocalizeTextFormat(eLocalizeText.LocCharName_jp, bossChar.id); 
		
		// Each special line pairs sp_attack_type[n] with the four values in row n of SpAttack.
		// Both need at least three entries for these three lines.
		_special_01.text = LocalizeText.GetAbilityDesc(bossChar.sp_attack_type[0], 
		                                           _questDat.boss_data.Lerp.SpAttack[0][0],
		                                           _questDat.boss_data.Lerp.SpAttack[0][1],
		                                           _questDat.boss_data.Lerp.SpAttack[0][2],
		                                           _questDat.boss_data.Lerp.SpAttack[0][3]);
		
		_special_02.text = LocalizeText.GetAbilityDesc(bossChar.sp_attack_type[1], 
		                                           _questDat.boss_data.Lerp.SpAttack[1][0],
		                                           _questDat.boss_data.Lerp.SpAttack[1][1],
		                                           _questDat.boss_data.Lerp.SpAttack[1][2],
		                                           _questDat.boss_data.Lerp.SpAttack[1][3]);
		
		_special_03.text = LocalizeText.GetAbilityDesc(bossChar.sp_attack_type[2], 
		                                           _questDat.boss_data.Lerp.SpAttack[2][0],
		                                           _questDat.boss_data.Lerp.SpAttack[2][1],
		                                           _questDat.boss_data.Lerp.SpAttack[2][2],
		                                           _questDat.boss_data.Lerp.SpAttack[2][3]);

		string skillDesc = string.Empty;
		int num = 0;
		// bossChar.skill is indexed with the same i as LerpSkill. Empty descriptions are skipped
		// and the rest are packed into _skills from index 0. Example: three skills where the
		// second is empty fill labels 0 and 1, and label 2 keeps its old text.
		for(int i = 0; i < _questDat.boss_data.LerpSkill.Count; ++i) {
			skillDesc = LocalizeText.GetSkillDesc(bossChar.skill[i], 
			                                      _questDat.boss_data.LerpSkill[i].skill_type,
			                                      _questDat.boss_data.LerpSkill[i].parameter
				                                      );
			if( !string.IsNullOrEmpty( skillDesc)) {
				_skills[num].text = skillDesc;
				++num;
			}
		}

		#region Spine
		// This relies on the boss bundle loaded before the window was created. The model is
		// mirrored, and its scale is multiplied by boss_detail_scale; for example, 1 with 1.5
		// gives 1.5.
		ABLoaderSpineChar.SetSpineData(_bossSpine, bossChar.id);
		ABLoaderSpineChar.ChangeSpineData(_bossSpine, bossChar.id, true);
		_bossSpine.GetComponent<SpineManager>().FlipX(true);
		_bossSpine.transform.localScale *= questDat.boss_detail_scale;
		#endregion

	}
	#endregion

}
