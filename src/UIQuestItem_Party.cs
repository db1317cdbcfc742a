/*
 * Drives one party slot on the quest party screen. SetChara fills or clears the slot from the
 * player's character data and reports it to the owning UIQuest_Party through SetDeckChara.
 * SetHelpChara fills it from the quest's helper data without reporting it. Both paths share
 * SetCharaPortrait, which crops the portrait from a UV table and sets the attribute, background,
 * stars, rhombus, frame effect and combat value. A tap starts character selection and a hold opens
 * a status window; the _isHoldOn flag set by the hold makes the next tap skip selection.
 */
using UnityEngine;

/*===========================================================================*/
/*!
    @file   UIQuestItem_Party.cs
    @brief  UIQuestWindow OrganizerParty CS.
*/
/*===========================================================================*/
public class UIQuestItem_Party : MonoBehaviour
{

	//================================================================================
	// メンバ変数
	//================================================================================
	//---------------------------------------------
	// Serialize
	//---------------------------------------------
	[SerializeField] private UITexture _targetTexture = null;
	[SerializeField] private UISprite _frameSprite = null;
	[SerializeField] private UISprite _attributeSprite = null;
	[SerializeField] private Transform  _starsTf = null;
	[SerializeField] private GameObject _stars6 = null;
	[SerializeField] private Transform  _rhombusFrameTf = null;
	[SerializeField] private Transform  _rhombusTf = null;
	[SerializeField] private GameObject _combatObj = null;
	[SerializeField] private UILabel  _combatLabel = null;
	[SerializeField] private UILabel  _combatValue = null;
	[SerializeField] private GameObject _ougi = null;
	[SerializeField] private GameObject _frameEffect = null;
	[SerializeField] private UISprite _bgSprite = null;

	[SerializeField] private UIQuest_Party _questParty = null;
	[SerializeField] private UIQuestWindow _questWindow = null;

	//---------------------------------------------
	// Public
	//---------------------------------------------
	[CheckOnly] public int TargetTCharaId = 0;
	/// <summary>
	/// Slot index reported to UIQuest_Party in SetDeckChara and passed to CrCharaSelect; SetChara
	/// redirects non-zero slots when the party's BrankSlotNo is 0.
	/// </summary>
	public int SlotNo = 0;

	//---------------------------------------------
	// Private
	//---------------------------------------------
	private bool _isHoldOn = false;
	private readonly string _tagLog = "QuestItem_Party";
	/// <summary>
	/// True after SetHelpChara and false after SetChara; a helper slot ignores taps and shows the
	/// helper's status on hold.
	/// </summary>
	private bool _isHelper = false;
	private readonly string SPRNAME_BG = "bg_";
	private readonly string SPRNAME_ATTR = "zokusei_";
	//================================================================================
	// 関数
	//================================================================================
	// Use this for initialization
	void Awake()
	{
	}

	void Start()
	{
		// During the tutorial the toggle is disabled once at start; nothing here turns it back on.
		if( DataUserInfo.Data.IsTutorial )
		{
			if( GetComponent<UIToggle>() != null )
			{
				GetComponent<UIToggle>().enabled = false ;
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{

	}
	public void OnPushItem()
	{
		// Refuses the tap while the window's event manager rejects input, for example while a
		// status window has set UIEventReject.
		if( !_questWindow.SyvoraUIEvtMgr.IsUIEventAcceptable( true , false ) )
		{
			return;
		}
		// While a story message isn't waiting for a trigger, the tap only releases that message.
		if( !StoryBase.IsWaitTrigger )
		{
			StoryBase.MessageRelease();
			return;
		}
		if( _isHelper == false && _isHoldOn == false )
		{
			StoryBase.Skip();
			GameManager.Instance.StartCoroutine(_questParty.CrCharaSelect(SlotNo, TargetTCharaId));
		}
		_isHoldOn = false;
	}
	
	public void OnHoldItem()
	{
		if( !_questWindow.SyvoraUIEvtMgr.IsUIEventAcceptable( true , false ) ) { return; }
		// The flag is set before the tutorial and empty-slot checks, so a hold in those cases
		// still swallows the following tap.
		_isHoldOn = true;
		if( DataUserInfo.Data.IsTutorial )
		{
			return ;
		}

		if( TargetTCharaId == 0 )
		{
			return ;
		}
		if( _isHelper == true )
		{
			// Input stays blocked until the status window's close callback clears UIEventReject;
			// the other branch follows the same pattern.
			_questWindow.SyvoraUIEvtMgr.UIEventReject = true ;
			CommonDialogManager.Instance.ShowOtherCharaStatusWindow
				( DataCommon.Data.Quest.HelpUserData
				 ,_questWindow.transform.parent.gameObject
				 ,()=>{ _questWindow.SyvoraUIEvtMgr.UIEventReject = false ; }
				 );
		}
		else
		{
			_questWindow.SyvoraUIEvtMgr.UIEventReject = true ;
			DataUserInfo.CharDtatRef charRef = DataUserInfo.GetCharDtatRef( TargetTCharaId );
			CommonDialogManager.Instance.ShowCharaStatusWindow( charRef.m_char
			                                                   ,charRef.t_char
			                                                   ,_questWindow.transform.parent.gameObject
			                                                   ,()=>{ _questWindow.SyvoraUIEvtMgr.UIEventReject = false ; }
			                                                   );
		}
	}

	//---------------------------------------------------------------------------
	/*!	@brief   スロットにキャラをセット
	*/
	//---------------------------------------------------------------------------
	public void SetChara(int tCharaID)
	{
		if( tCharaID == 0 )
		{
			TargetTCharaId = 0;
			_targetTexture.mainTexture = null;
			_bgSprite.spriteName = string.Empty;
			_attributeSprite.gameObject.SetActive(false);
			_frameSprite.gameObject.SetActive(false);
			_stars6.SetActive(false);
			_starsTf.gameObject.SetActive(false);
			_rhombusFrameTf.gameObject.SetActive(false);
			_rhombusTf.gameObject.SetActive(false);
			_combatObj.SetActive(false);
			_ougi.SetActive(false);
			_frameEffect.SetActive(false);
		}
		else 
		{
			// For a non-zero slot while the party's BrankSlotNo is 0, the character goes to the
			// container of slot BrankSlotNo instead. The early return skips this slot's
			// SetDeckChara and helper reset.
			if( SlotNo != 0 && _questParty.BrankSlotNo == 0 )
			{
				// 空きスロット
				_questParty.GetTeamContainer( _questParty.BrankSlotNo ).SetChara( tCharaID );
				return ;
			}

			TargetTCharaId = tCharaID;
			DataUserInfo.CharDtatRef charRef = DataUserInfo.GetCharDtatRef( tCharaID );

			SetCharaPortrait( charRef.m_char.id ,charRef.t_char.AwakeId, charRef.t_char.EvolutionId, charRef.t_char.Lerp.CombatPoint, (charRef.t_char.MaxAwake == 1));
		}
		// Also runs for tCharaID 0, so clearing a slot reports 0 for it to the party.
		_questParty.SetDeckChara( SlotNo, tCharaID );
		_isHelper = false;
	}

	private void SetCharaPortrait(int mCharaId,int awakeId,int evolutionId,int combat, bool isOugi )
	{
		_targetTexture.mainTexture = ABLoaderCharaPortrait.GetCharaTexture( mCharaId );
		// The UV table is zero-based: master id 1 reads param[0] and id 12 reads param[11].
		int y = mCharaId - 1 ;
		Rect newRect = new Rect();
		CharaUVData data = CharaUVRects.Instance.GetUvData(CharaUVRects.eUVKind.UVData_Party);
		newRect.x = data.param[ y ].x;
		newRect.y = data.param[ y ].y;
		newRect.width = data.param[ y ].width;
		newRect.height = data.param[ y ].hight;
		_targetTexture.uvRect = newRect;
		Vector3 tScale = Vector3.one;
		// The quad's scale follows the crop size, so a crop 0.5 wide and 0.8 high scales it to
		// (0.5, 0.8, 1).
		tScale.x = newRect.width;
		tScale.y = newRect.height;
		_targetTexture.transform.localScale = tScale;
		_targetTexture.height = data.param[ y ].size_h;
		LanritecSndChannel.Instance.PlaySE( LanritecSndEnum.eName.se_ui_home_008 ); // キャラチェンジ
		
		DataMaster.Char m_char = DataMaster.GetCharaInfo( mCharaId );
		_attributeSprite.spriteName = SPRNAME_ATTR + m_char.m_attribute_id;
		_attributeSprite.gameObject.SetActive(true);
		_bgSprite.spriteName = SPRNAME_BG + m_char.m_rare_id;
		_ougi.SetActive(isOugi);
		_frameSprite.gameObject.SetActive(true);
		UIChara_CommonUIs.SetStars( awakeId, _starsTf, _stars6, "hoshi_5", _tagLog );

		UIChara_CommonUIs.SetRhombus( evolutionId, _rhombusFrameTf, _rhombusTf, _frameSprite.transform, UIChara_CommonUIs.IMG_NAME_RHOMBUS, UIChara_CommonUIs.IMG_NAME_FRAMES, _tagLog );

		// Evolution stages 5 and above show the frame effect, and lower stages hide it, which also
		// clears the previous character's effect.
		if(DataMaster.GetEvoInfo(evolutionId).stage >= 5) {
			_frameEffect.SetActive(true);
		} else {
			_frameEffect.SetActive(false);
		}
		
		_combatObj.SetActive(true);
		_combatLabel.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.HeroText2 );
		_combatValue.text = combat.ToString();
	}

	public void SetHelpChara()
	{
		// TargetTCharaId takes the helper character's Id, while the portrait and master lookups
		// use HelpCharID; the party isn't told about the helper.
		TargetTCharaId = DataCommon.Data.Quest.HelpUserData.help_char.Id;
		SetCharaPortrait( DataCommon.Data.Quest.HelpCharID, DataCommon.Data.Quest.HelpUserData.help_char.AwakeId, DataCommon.Data.Quest.HelpUserData.help_char.EvolutionId, DataCommon.Data.Quest.HelpUserData.help_char.Lerp.CombatPoint, DataCommon.Data.Quest.HelpUserData.help_char.MaxAwake == 1 );
		_isHelper = true;
	}
}
