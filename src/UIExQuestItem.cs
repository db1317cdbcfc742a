/*
 * Button for one extra quest. Init shows the icon of the first drop reward and the quest's star
 * rating. Releasing the button records the quest id in the shared quest data.
 */
using UnityEngine;
using static ApiDef;
using Ccs = ApiDef.CommonCsApi;

/// <summary>
/// 個別クエスト用ボタンus
/// </summary>
public class UIExQuestItem : MonoBehaviour
{
	private t_questData _tQuest;

	[SerializeField]
	UISprite[] _stars;
	[SerializeField]
	UISprite _rewordIcon;

	public void Init ( t_questData quest ) {
		_tQuest = quest;

		// The reward icon's parent is hidden when drop_reward is null or empty.
		if ( _tQuest.drop_reward != null ) {
			if ( _tQuest.drop_reward.Count > 0 ) {
				_rewordIcon.transform.parent.gameObject.SetActive ( true );
				DataCommon.Data.SetIcon_Item ( ref _rewordIcon, _tQuest.drop_reward [ 0 ].Item_id, _tQuest.drop_reward [ 0 ].Item_type_id );
			} else {
				_rewordIcon.transform.parent.gameObject.SetActive ( false );
			}

		} else {
			_rewordIcon.transform.parent.gameObject.SetActive ( false );
		}

		int i = 0;
		// Stars up to max_star are lit and the rest dimmed. For example, with max_star 2 and
		// QST_MAX_STAR_NUM 3 this gives on, on, off.
		for ( i = 0; i < _tQuest.max_star; i++ ) {
			_stars [ i ].spriteName = Define.QST_SPRNAME_STAR_ON;
		}
		for ( ; i < Define.QST_MAX_STAR_NUM; i++ ) {
			_stars [ i ].spriteName = Define.QST_SPRNAME_STAR_OFF;
		}
	}

	public void OnReleaseQuest () {
		if ( !MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable () ) {
			return;
		}

		LanritecSndChannel.Instance.PlaySE ( LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non );

		DataCommon.Data.Quest.QuestId = _tQuest.quest_id;
	}
}
