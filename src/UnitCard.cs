/*
 * Fills a character card's sprites, labels and texture from master data and an optional instance
 * record. SetUp first shifts the depth of every child widget by depthOffset. It then picks the
 * frame, background, title background, rarity and stars, either from the kind 2 set or by rarity
 * id. Last, it sets the attribute icon, names and image for every card. The string tables are
 * indexed directly by data ids; row or entry 0 of the frame and attribute tables is an empty
 * placeholder.
 */
using UnityEngine;

public class UnitCard : MonoBehaviour {

	[SerializeField] UISprite _frame;
	[SerializeField] UILabel _titleMain;
	[SerializeField] UILabel _titleSub;
	[SerializeField] UISprite _titleBG;
	[SerializeField] UISprite _rarity;
	[SerializeField] UISprite _element;
	[SerializeField] UISprite _cardBG;
	[SerializeField] UITexture _image;
	[SerializeField] GameObject _star;
	[SerializeField] GameObject _star6;
	[SerializeField] GameObject _ougiIcon;
	//ここよりArrayは外だすな入れ子構造だとエラーでる
	readonly string[,] _cardFrame = new string[,]{
		{string.Empty, string.Empty, string.Empty},				//(ダミー)
		{"card_waku_n","card_bg_n"	,"card_txt_n"},				//n			
		{"card_waku_r","card_bg_r"	,"card_txt_r"},				//r
		{"card_waku_sr","card_bg_sr","card_txt_sr"},			//sr
		{"card_waku_ssr","card_bg_ssr","card_txt_ssr"},			//ssr
		{"card_waku_ur","card_bg_ur","card_txt_ur"},			//ur
	};

	readonly string[,] _cardFrameEn = new string[,]{
		{string.Empty, string.Empty, string.Empty},				//(ダミー)
		{"card_waku_kaijin","card_bg_kaijin","" },	//海神
	};
	/// <summary>
	/// Indexed by EvolutionId 0–20; entry 0 is also the base used for cards built from master data
	/// alone.
	/// </summary>
	readonly string[] _cardTitleBG = new string[]{
		"card_hishi_hai", "card_hishi_wh","card_hishi_wh","card_hishi_gr","card_hishi_gr","card_hishi_gr","card_hishi_bl","card_hishi_bl",
		"card_hishi_bl","card_hishi_bl","card_hishi_ppl","card_hishi_ppl","card_hishi_ppl","card_hishi_ppl",
		"card_hishi_ppl", "card_hishi_gld","card_hishi_gld","card_hishi_gld","card_hishi_gld","card_hishi_gld","card_hishi_gld",
	};
	readonly string[] _cardTitleBGEn = new string[]{		//海神
		"card_hishi_red"
	};
	readonly string[] _cardZokusei = new string[]{string.Empty, "card_zokusei_hi", "card_zokusei_mizu", "card_zokusei_kusa", "card_zokusei_hikari", "card_zokusei_yami"};

//	1:白:「card_hishi_wh　
//	2:緑:「card_hishi_gr
//	3:青:「card_hishi_bl
//	4:紫:	「card_hishi_ppl
//	5:金:	「card_hishi_gld
	public static readonly string[,] IMG_NAME_STAR = new string[,]{{string.Empty, string.Empty}, {"hoshi_gr", "hoshi_wh"}, {"hoshi_bl", "hoshi_gr"}, {"hoshi_ppl", "hoshi_bl"}, {"hoshi_ye", "hoshi_ppl"}, {string.Empty, "hoshi_ye"}};

	public void SetUp(DataMaster.Char chara, ApiDef.t_charData data, int depthOffset)
	{
		// The offset is added to the current depths, so a second call shifts them again.
		UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
		for (int i = 0; i < widgets.Length; i++) {
			widgets [i].depth+= depthOffset;
		}

		// Kind 2 uses row 1 of the enemy tables, hides the rarity and passes -1 to SetStars.
		if (chara.kind == 2) {	//敵海神
			//枠は海神

			_frame.spriteName = _cardFrameEn[1,0];
			_cardBG.spriteName = _cardFrameEn[1,1];
			_titleBG.spriteName = _cardTitleBGEn[0];
			_rarity.enabled = false;
			UIChara_CommonUIs.SetStars (-1, _star.transform, _star6, "card_hoshi_gld", "UnitCard");
			if (_ougiIcon != null) {
				_ougiIcon.SetActive (false);
			}
		} else {
			// Columns of _cardFrame are 0 for the frame, 1 for the card background and 2 for the
			// rarity sprite; rows follow m_rare_id 1–5.
			_frame.spriteName = _cardFrame [chara.m_rare_id, 0];
			_cardBG.spriteName = _cardFrame [chara.m_rare_id, 1];
			//レアリティ部分
			_rarity.enabled = true;
			_rarity.spriteName = _cardFrame [chara.m_rare_id, 2];
			_rarity.MakePixelPerfect ();

			// With instance data, the stars follow AwakeId, the title background follows
			// EvolutionId, and the icon shows only when MaxAwake is 1.
			if (data != null) {
				//インスタンスから来て入る場合はApiDefから情報を引いて、進化の星とタイトルBGの状態を設定する
				UIChara_CommonUIs.SetStars (data.AwakeId, _star.transform, _star6, "card_hoshi_gld", "UnitCard");

				_titleBG.spriteName = _cardTitleBG [data.EvolutionId];
				if (_ougiIcon != null) {
					_ougiIcon.SetActive (data.MaxAwake == 1);	//中をアクティブ化するにはめんどくさい
				}

			} else {
				//マスターデータから来る場合はマスターデータのAwakeから星を設定し、タイトルBGは基底状態に設定する
				_titleBG.spriteName = _cardTitleBG [0];
				UIChara_CommonUIs.SetStars (chara.get_awake, _star.transform, _star6, "card_hoshi_gld", "UnitCard");
				if (_ougiIcon != null) {
					_ougiIcon.SetActive (false);
				}
			}
		}

		// Attribute ids 1–5 pick an icon; id 0 gives an empty sprite name.
		_element.spriteName = _cardZokusei [chara.m_attribute_id];
		_titleMain.text = LocalizeText.GetLocalizeText (eLocalizeText.LocCharName_jp, chara.id);
		_titleSub.text = LocalizeText.GetLocalizeText (eLocalizeText.LocCharName_en, chara.id);
		_image.mainTexture = ABLoaderCharaCard.GetCharaTexture (chara.id);
	}
}
