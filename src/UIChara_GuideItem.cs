/*
 * Fills one row of the guide list, naming a scene where the needed item can be obtained (for
 * quests, also its difficulty) and jumping there when pressed. Init builds a SceneData from the
 * scene master row's name and parameter string, then reads fixed positions of its Param array for
 * each scene kind. A "0" flag or a locked feature hides the go button and shows the unavailable
 * label. OnPushBtn writes the quest group, difficulty and quest IDs into the shared quest data
 * before leaving, and passes a Chara/PowUp scene carrying the popup's chara ID together with the
 * target scene.
 */
using UnityEngine;
using System.Collections.Generic;

using static DataMaster;
using static DataMaster.EnumExtend;
using static EnumUserData;
using static ApiDef;

public class UIChara_GuideItem : MonoBehaviour
{
#pragma warning disable 649

	[SerializeField]
	private UILabel _sceneNameLabel;
	[SerializeField]
	private UILabel _sceneParamLabel;
	[SerializeField]
	private GameObject _goBtnObj;
	[SerializeField]
	private GameObject _noLabelObj;

	[SerializeField]
	private UISprite _diffSpr;
	[SerializeField]
	private UILabel _diffLabel;

#pragma warning restore 649

	private m_sceneData		_mScene;
	private GameMgrSceneStack.SceneData _sceneDat;
	private int				charaId;
	private UIChara_GuidePopup _guidePp;

	private string			contentName					= string.Empty;

	private static Dictionary< string , int > bal;
	private static Dictionary< string , int > bam;

	// アセットのファイル名
	private readonly string[] SPRNAME_DFF					= new string[]{ "btn_nanidohenkou_sita_gr" , "btn_nanidohenkou_sita_or" , "btn_nanidohenkou_sita_rd" };
	/// <summary>
	/// Indexed by difficulty minus one, in step with SPRNAME_DFF, so the usable difficulties are 1
	/// to 3.
	/// </summary>
	private readonly Color[] COL_DFFOUTLINE					= new Color[]{ new Color( 0.024f , 0.396f , 0.349f ) , new Color( 0.396f , 0.169f , 0.000f ) , new Color( 0.490f , 0.176f , 0.176f ) };

	private void Awake()
	{
	}

	private void Start()
	{
	}

	private void Update () {
	
	}

	public void Init( m_sceneData mScene , UIChara_GuidePopup guidePp )
	{
		this._mScene		= mScene;
		// Param is read by index below, so each scene's parameter string must hold enough entries
		// for the positions that scene uses.
		this._sceneDat		= new GameMgrSceneStack.SceneData( mScene.scene , mScene.param , null , false );
		this._guidePp		= guidePp;
		switch( this._sceneDat.Scene )
		{
		case "Quest":
			this._sceneNameLabel.text	= LocalizeText.GetLocalizeTextFormat( eLocTextNum.GuideText1 );

			if( !string.IsNullOrEmpty( mScene.param ) )
			{
				int questID;
				// Quest rows use Param[4] as the quest ID shown in the label, Param[3] as the
				// difficulty and Param[5] as an availability flag.
				LanritecUtilSmallThings.Str2int( _sceneDat.Param[4] , out questID , false );
				this._sceneParamLabel.text	= LocalizeText.GetLocalizeText( eLocalizeText.LocQuest , questID );
				int difficult;
				LanritecUtilSmallThings.Str2int( _sceneDat.Param[3] , out difficult , false );
				this._diffSpr.gameObject.SetActive( true );
				// Difficulty 2, for example, selects index 1 in both the sprite name and outline
				// color arrays.
				this._diffSpr.spriteName				= SPRNAME_DFF[ difficult - 1 ];
				this._diffLabel.text					= LocalizeText.GetLocalizeTextFormat( eLocalizeText.LocDifficulty , difficult );
				this._diffLabel.effectColor				= COL_DFFOUTLINE[ difficult - 1 ];

				// A flag of "0" keeps the row visible but swaps the go button for the unavailable
				// label.
				if( this._sceneDat.Param[ 5 ] == "0" )
				{
					this._goBtnObj.SetActive( false );
					this._noLabelObj.SetActive( true );
				}
			}
			break;
		case "ExtraQuest":
			this._sceneNameLabel.text	= LocalizeText.GetLocalizeTextFormat( eLocTextNum.GuideText2 );

			if( !string.IsNullOrEmpty( mScene.param ) )
			{
				int titanID;
				// Extra quest rows keep their ID in Param[1] and their availability flag in
				// Param[2].
				LanritecUtilSmallThings.Str2int( _sceneDat.Param[1] , out titanID , false );
				this._sceneParamLabel.text	= LocalizeText.GetLocalizeText( eLocalizeText.LocQuest , titanID );

				if( this._sceneDat.Param[2] == "0" )
				{
					this._goBtnObj.SetActive( false );
					this._noLabelObj.SetActive( true );
				}
			}
			break;
		case "Gacha":
			this._sceneNameLabel.text	= LocalizeText.GetLocalizeTextFormat( eLocTextNum.GuideText3 );

			if( !string.IsNullOrEmpty( mScene.param ) )
			{
				var gachaId						= 0;
				// Gacha names map to label indexes 1 to 3; any other name keeps 0.
				switch( _sceneDat.Param[ 0 ] )
				{
				case "Friend":			gachaId		= 1;	break;
				case "Rare":			gachaId		= 2;	break;
				case "StepUp":			gachaId		= 3;	break;
				}

				this._sceneParamLabel.text	= LocalizeText.GetLocalizeText( eLocalizeText.LocGachaName , gachaId );
			}
			break;
		case "MultiMain":
			this._sceneNameLabel.text	= LocalizeText.GetLocalizeTextFormat( eLocTextNum.GuideText4 );

			if( !string.IsNullOrEmpty( mScene.param ) )
			{
				LanritecDebug.LogWarning( "パラメータ不要なシーンです" , "GuidePopup" );
			}
			// 未解放なら押せないようにする
			if( !DataUserInfo.Data.UnlockFlag.multi )
			{
				// MultiMain and Shop rows expect no parameters and are disabled only by the user's
				// unlock flags.
				this._goBtnObj.SetActive( false );
				this._noLabelObj.SetActive( true );
			}
			break;
		case "Shop":
			this._sceneNameLabel.text	= LocalizeText.GetLocalizeTextFormat( eLocTextNum.GuideText5 );

			if( !string.IsNullOrEmpty( mScene.param ) )
			{
				LanritecDebug.LogWarning( "パラメータ不要なシーンです" , "GuidePopup" );
			}
			// 未解放なら押せないようにする
			if( !DataUserInfo.Data.UnlockFlag.shop )
			{
				this._goBtnObj.SetActive( false );
				this._noLabelObj.SetActive( true );
			}
			break;
		default:
			// Unknown scenes still get a row, with a warning and an empty parameter label.
			LanritecDebug.LogWarning( "飛んでいいのでしょうか?：" + this._sceneDat.Scene , "GuidePopup" );
			this._sceneParamLabel.text	= string.Empty;
			break;
		}
	}

	public void OnPushBtn()
	{
		// All rows share the popup's event manager, so accepting one press and switching on
		// rejection covers the whole list.
		if( !this._guidePp.SyvoraUIEvtMgr.IsUIEventAcceptable( true , false ) )	return;

		this._guidePp.SyvoraUIEvtMgr.UIEventReject		= true;

		// 【02_21 追加 】検有申請 1035 に対処
		if( this._mScene.scene != "Quest" )
		{
			// クエストに飛ばないならクエストの情報はいらない
			DataCommon.Data.Quest.TargetItem.Reset();
		}
		else
		{
			//飛ばしたシーンのシーン情報に、精密にリセットされないので
			//状態遷移ランチャーに登録したシーンの情報を使いそこからセットしたいのだが・・
		
			//クエストグループIDのセット
			if( !LanritecUtilSmallThings.Str2int( _sceneDat.Param[4] , out DataCommon.Data.Quest.TargetGroupId , false ) )
			{
				// A failed parse stops here without navigating; IDs parsed before it stay written
				// in the shared quest data.
				LanritecDebug.LogError( "grpID変換失敗:" + _sceneDat.Param[4] , "?" );
				return;
			}
			//クエスト難度IDのセット
			if( !LanritecUtilSmallThings.Str2int( _sceneDat.Param[3] , out DataCommon.Data.Quest.TargetDifficultId , false ) )
			{
				LanritecDebug.LogError( "grpID変換失敗:" + _sceneDat.Param[3] , "?" );
				return;
			}
			//クエストIDのセット
			if( !LanritecUtilSmallThings.Str2int( _sceneDat.Param[2] , out DataCommon.Data.Quest.TargetQuestId , false ) )
			{
				LanritecDebug.LogError( "grpID変換失敗:" + _sceneDat.Param[2] , "?" );
				return;
			}
		}

		// The Chara scene entry carries the PowUp content and the chara ID that the popup
		// captured, and it is passed to the shortcut along with the chosen scene.
		this.contentName				= "PowUp";
		this.charaId					= this._guidePp.CurrentMCharaID;
		GameManager.FinishGameStateShortcut( new GameMgrSceneStack.SceneData( "Chara" , contentName , this.charaId ) , false , this._mScene );
	}
}
