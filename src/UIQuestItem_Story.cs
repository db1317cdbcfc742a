/*
 * Shows one story entry in the story list. Init derives a story id from the current map, the stage
 * and the entry's number, labels the entry, and marks it new while the id is missing from the
 * read-story list. A tap asks UIQuestWindow to play that story and says whether it was new.
 */
using UnityEngine;
using static CommonDialogManager_NS;

/*===========================================================================*/
/*!
    @file   UIQuestItem_Story.cs
    @brief  UIQuestWindow StoryList CS.
*/
/*===========================================================================*/
public class UIQuestItem_Story : MonoBehaviour
{
	//================================================================================
	// メンバー変数
	//================================================================================
	//---------------------------------------------
	// Serialize
	//---------------------------------------------
	[SerializeField] private UILabel _storyIdLbl	= null;
	[SerializeField] private UILabel _storyNameLbl	= null;
	[SerializeField] private GameObject _newObj		= null;
	
	//---------------------------------------------
	// Private
	//---------------------------------------------
	private int _storyId = 1;
	private UIQuestWindow _questWindow = null;
	//================================================================================
	// 関数
	//================================================================================

	//---------------------------------------------------------------------------
	/*!	@brief   初期化
		@param   storyNo : ストーリー番号1~4
		@param   uqw     : インスタンス
	 */
	//---------------------------------------------------------------------------
	public void Init( int storyNo ,UIQuestWindow uqw )
	{
		// Stage ids map to 1–5 within each block of five: StageId 7 gives 2, and StageId 10 gives
		// 5 instead of 0. With MapId 3, StageId 7 and storyNo 2 the id is 300 + 20 + 1 = 321.
		int stageNo = DataCommon.Data.Quest.StageId % 5;
		if( stageNo == 0 ){ stageNo = 5; }
		_storyId = DataCommon.Data.Quest.MapId * 100
			+ stageNo * 10
				+ (storyNo - 1);

		_questWindow = uqw;

		_storyIdLbl.text	= LocalizeText.GetLocalizeTextFormat( eLocalizeText.LocStoryId ,_storyId );
		_storyNameLbl.text	= LocalizeText.GetLocalizeTextFormat( eLocalizeText.LocStoryName ,_storyId );

		if( !DataQuest.Data.ReadStory.Exists( (ApiDef.read_storyData x)=> x.story_id == _storyId ) )
		{
			// Only ever switched on here, so the marker relies on starting inactive for stories
			// already read.
			_newObj.SetActive(true);

		}
	}
	
	//---------------------------------------------------------------------------
	/*	@brief   ストーリー閲覧要求
	*/
	//---------------------------------------------------------------------------
	public void OnReleaseStory()
	{
		if( !_questWindow.SyvoraUIEvtMgr.IsUIEventAcceptable( true , false ) )
		{
			return;
		}
		// Whether the new marker is showing is what tells ReadStory that the story is unread.
		_questWindow.ReadStory( _newObj.activeSelf ,_storyId ,false );
	}
	//---------------------------------------------------------------------------

}
