/*
 * Draws a character icon from several parts: the portrait, frame, attribute sprite, star and
 * rhombus rank markers, the _ougiIcon object and a frame effect. The ID-based Init overload looks
 * up the master record and the user's own copy, then passes them to the record-based overload. A
 * third overload draws the rank markers from explicit awake and evolution numbers instead. Star
 * and rhombus drawing is handled by UIChara_CommonUIs. The records stored by Init are what
 * ShowCharaStatus later hands to the status window.
 */
using System;
using UnityEngine;

/// <summary>
/// キャラアイコン.
/// </summary>
public class CommonCharaIcon : MonoBehaviour {

	[SerializeField]
	private UISprite _iconSprite;

	[SerializeField]
	private UISprite _frameSprite;

	[SerializeField]
	private GameObject _frameEffect;

	[SerializeField]
	private UISprite _attributeSprite; //属性スプライト.

	[SerializeField]
	private Transform		_starsTf;
	[SerializeField]
	private GameObject		_stars6;			//6以上の時のプレハブ.

	[SerializeField]
	private Transform		_rhombusFrameTf;
	[SerializeField]
	private Transform		_rhombusTf;

	[SerializeField]
	private GameObject _ougiIcon;

	private readonly string _tagLog = "CharaIcon";

	readonly string SPRNAME_FRAME  = "waku_";
	readonly string SPRNAME_ATTR = "zokusei_";


	/// <summary>
	/// Set only when Init receives a user record, so it keeps its previous value when the icon is
	/// redrawn from master data alone.
	/// </summary>
	int _tCharaID = 0;
	public int TCharaID{ get{ return _tCharaID; }}

	DataMaster.Char _mChar = null;
	ApiDef.t_charData _tChar = null;

	void Awake () {

	}

	void Start () {
	}

	void Update () {

	}

	/// <summary>
	/// An mCharID of 0 draws an empty placeholder. Any other ID resolves both records here and lets
	/// the record-based overload do the drawing.
	/// </summary>
	public void Init(int mCharID, int tCharID)
	{
		// The placeholder uses frame "waku_0", clears the attribute sprite and hides every rank
		// marker, the _ougiIcon object and the frame effect.
		if(mCharID == 0){
			DataCommon.Data.SetIcon_Chara(ref _iconSprite , 0 );
			_frameSprite.spriteName	= SPRNAME_FRAME + "0";
			_attributeSprite.spriteName = string.Empty;
			_stars6.SetActive(false);
			_starsTf.gameObject.SetActive(false);
			_rhombusFrameTf.gameObject.SetActive(false);
			_rhombusTf.gameObject.SetActive(false);
			if(_ougiIcon != null) {
				_ougiIcon.SetActive(false);
			}
			_frameEffect.SetActive(false);
		}
		else{
			//マスターデータ(キャラ)
			_mChar = DataMaster.GetCharaInfo(mCharID);

			//个体数据
			_tChar = DataUserInfo.Data.CharList.Find(x => x.Id == tCharID);

			// When no entry in CharList has tCharID, Find returns null, so the icon is drawn
			// through the master-data-only branch.
			Init(_mChar , _tChar);
		}
	}

	/// <summary>
	/// A null mChar logs an error and returns before anything changes. A null tChar is allowed and
	/// means only master data is shown.
	/// </summary>
	public void Init(DataMaster.Char mChar , ApiDef.t_charData tChar)
	{
		if(mChar == null){
			LanritecDebug.LogError("mCharがnull" , _tagLog);
			return;
		}

		_mChar = mChar;
		_tChar = tChar;

		// With a user record, the stars come from its AwakeId and the rhombus from its
		// EvolutionId.
		if(_tChar != null){
			//-----------------昇華-------------------
			UIChara_CommonUIs.SetStars(_tChar.AwakeId , _starsTf , _stars6 , 
			                           "hoshi_5" , _tagLog);
			//-----------------限界突破-------------------
			UIChara_CommonUIs.SetRhombus(_tChar.EvolutionId , _rhombusFrameTf , _rhombusTf , _frameSprite.transform , 
			                             UIChara_CommonUIs.IMG_NAME_RHOMBUS , UIChara_CommonUIs.IMG_NAME_FRAMES , _tagLog);

			_tCharaID = _tChar.Id;
			if(_ougiIcon != null) {
				// The _ougiIcon object is shown only when MaxAwake is exactly 1.
				if(_tChar.MaxAwake == 1) {
					_ougiIcon.SetActive(true);
				} else {
					_ougiIcon.SetActive(false);
				}
			}

			// The frame effect turns on at evolution stage 5 or higher: stage 4 hides it, stages 5
			// and 6 show it.
			if(DataMaster.GetEvoInfo(_tChar.EvolutionId).stage >= 5){
				_frameEffect.SetActive(true);
			} else {
				_frameEffect.SetActive(false);
			}
		}
		else{
			// Only kind 1 characters get markers without a user record: stars from the master
			// get_awake and the rhombus at evolution 0. Every other kind hides all three marker
			// objects.
			if(_mChar.kind == 1){
				//-----------------昇華-------------------
				UIChara_CommonUIs.SetStars(_mChar.get_awake , _starsTf , _stars6 , 
				                           "hoshi_5" , _tagLog);
				//-----------------限界突破-------------------
				UIChara_CommonUIs.SetRhombus( 0 , _rhombusFrameTf , _rhombusTf , _frameSprite.transform , 
				                             UIChara_CommonUIs.IMG_NAME_RHOMBUS , UIChara_CommonUIs.IMG_NAME_FRAMES , _tagLog);
			}
			else{
				_starsTf.gameObject.SetActive(false);
				_rhombusFrameTf.gameObject.SetActive(false);
				_rhombusTf.gameObject.SetActive(false);
			}
			if(_ougiIcon != null) {
				_ougiIcon.SetActive(false);
			}
			_frameEffect.SetActive(false);
		}

		// Both branches end here. The attribute sprite name is the prefix plus the attribute id,
		// so id 3 gives "zokusei_3".
		DataCommon.Data.SetIcon_Chara(ref _iconSprite , _mChar.id );

		string enumstr = SPRNAME_ATTR + _mChar.m_attribute_id.ToString();
		_attributeSprite.spriteName = enumstr;
	}

	/// <summary>
	/// Draws from explicit awake and evolution values with no user lookup. It leaves _mChar, _tChar
	/// and _tCharaID untouched, so ShowCharaStatus still uses whatever an earlier Init stored. The
	/// _ougiIcon object is always hidden here.
	/// </summary>
	public void Init(DataMaster.Char mChara,int awake,int evol)
	{

		//-----------------昇華-------------------
		UIChara_CommonUIs.SetStars(awake , _starsTf , _stars6 , 
		                           "hoshi_5" , _tagLog);
		//-----------------限界突破-------------------
		UIChara_CommonUIs.SetRhombus(evol , _rhombusFrameTf , _rhombusTf , _frameSprite.transform , 
		                             UIChara_CommonUIs.IMG_NAME_RHOMBUS , UIChara_CommonUIs.IMG_NAME_FRAMES , _tagLog);

		DataCommon.Data.SetIcon_Chara(ref _iconSprite , mChara.id );

		string enumstr = SPRNAME_ATTR + mChara.m_attribute_id.ToString();
		_attributeSprite.spriteName = enumstr;

		if(_ougiIcon != null) {
			_ougiIcon.SetActive(false);
		}

		// Same stage-5 rule as the record-based overload, but read from the evol argument.
		if(DataMaster.GetEvoInfo(evol).stage >= 5){
			_frameEffect.SetActive(true);
		} else {
			_frameEffect.SetActive(false);
		}

	}

	/// <summary>
	/// キャラステータスを表示
	/// </summary>
	public void ShowCharaStatus() {
		// Does nothing until an Init has stored a master record. The status window is attached
		// under the portrait's root object, and its close callback clears the global UIEventReject
		// flag.
		if(_mChar != null) {
			CommonDialogManager.Instance.ShowCharaStatusWindow(_mChar, _tChar, this._iconSprite.root.gameObject, () => {
				MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
			});
		}
	}

	/// <summary>
	/// 有効化状態によってアイコンカラーを設定
	/// </summary>
	/// <param name="isEnabled">true: 有効 false: 無効</param>
	public void SetEnableColor(bool isEnabled) {
		// Only the portrait sprite is tinted. The frame, attribute and markers keep their own
		// colours.
		if(isEnabled) {
			_iconSprite.color = Color.white;
		} else {
			_iconSprite.color = Define.COLOR_ENABLE_GLAY;
		}
	}
}
