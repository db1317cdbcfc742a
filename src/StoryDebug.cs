/*
 * Holds two UI behaviours. StoryDebug reads a story number typed into a label and plays that story
 * through StoryBase, keeping its start button locked until the story ends. UICampaignItem fills
 * one mission row from an ApiDef.missionData: it chooses which button or clear mark to show,
 * computes a SortNum, builds reward icons, and passes receive and challenge presses on to the
 * owning UICampaign_RwOn.
 */
using UnityEngine;
using System.Collections;
using static ApiDef;

public class StoryDebug : MonoBehaviour
{
	#region インスペクタ参照用
	[SerializeField] GameObject _objUIRoot;
	[SerializeField] UILabel _storyNumber;
	[SerializeField] LanritecUIButton _btnStart;
	#endregion
	//--------------------|

	bool _startStory = false;

	// Use this for initialization
	void Start()
	{
		// Sets the BGM main group volume to 0 when the debug scene starts.
		LanritecSndChannel.Instance.ChangeMainGroupVolume(LanritecSndGroup.eMainGroup.BGM, 0f, -2f, true);
	}

	#region イベント
	/// <summary>
	/// 決定ボタン
	/// </summary>
	public void OnPushStart()
	{
		// Presses do nothing while a story is running, and text that int.TryParse rejects, such as
		// an empty label, is ignored.
		if (_startStory)
		{
			return;
		}

		int storyNum;
		if (int.TryParse(_storyNumber.text, out storyNum))
		{
			StartCoroutine(CrStory(storyNum));
		}
	}

	#endregion

	#region コルーチン
	/// <summary>
	/// Code before the first yield runs inside StartCoroutine, so _startStory is already true when
	/// OnPushStart returns. The story is created and parented before its data loads, and
	/// DestroyStory runs only after CrStartStory has finished.
	/// </summary>
	IEnumerator CrStory(int number)
	{
		// ストーリーのロード周りの設定
		StoryBase.CreateStory(null);
		StoryBase.SetUIObjectParent(_objUIRoot);

		// ストーリー用ボタンが押せないように
		_startStory = true;
		_btnStart.isEnabled = false;

		// ロード
		yield return StartCoroutine(StoryBase.CrLoadStoryData(number));

		// ストーリー開始
		string[] paramStrs = new string[] {"\n", "★★★" };
		// The story coroutine is hosted on GameManager.Instance but still awaited here, so the
		// button comes back only when the story ends; the two strings are passed through as story
		// parameters.
		yield return GameManager.Instance.StartCoroutine(StoryBase.CrStartStory(number, null, null, null, null, false, paramStrs));

		// ストーリーが終わったらボタンを押せる
		_startStory = false;
		_btnStart.isEnabled = true;

		StoryBase.DestroyStory();
	}
	#endregion
}

public class UICampaignItem : MonoBehaviour {
	/// <summary>
	/// Values equal the SortNum offsets used in Init: 0 for an unreceived reward, 50000 for a
	/// mission not yet reached, 100000 for a received one.
	/// </summary>
	public enum eCondition
	{
		Receive = 0,
		Challange = 50000,
		Clear = 100000,
	}

	private ApiDef.missionData _dat;
	private UICampaign_RwOn _content;

	public int SortNum = 0;
	
	[SerializeField] UILabel _name;
	[SerializeField] private UIGrid _grid;
	[SerializeField] private GameObject _rewardsItemPref;
	
	[SerializeField] private GameObject _getBtnObj;
	[SerializeField] private UILabel _getBtnLabel;

	[SerializeField] private GameObject _challengeBtnObj;
	[SerializeField] private UILabel _challengeBtnLabel;
	
	[SerializeField] private GameObject _clearObj;

	public void Init(ApiDef.missionData dat, UICampaign_RwOn content)
	{
		_dat = dat;
		this._content = content;

		//達成済み
		if( _dat.reached == 1 ) {
			//報酬受け取り済み
			if( dat.get_reward == 1 ) {
				// SortNum adds the state offset to the mission id; for id 12 this gives 12 while
				// the reward awaits pickup, 50012 while unreached and 100012 once received.
				SortNum = 100000 + dat.id;
				_challengeBtnObj.SetActive( false );
				_getBtnObj.SetActive( false );
				_clearObj.SetActive(true);
			}
			//報酬未受け取り
			else {
				SortNum = 0 + dat.id;
				_getBtnObj.SetActive( true );
				//ボタンテキストを設定
				_getBtnLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.PresentText4);
				_challengeBtnObj.SetActive(false);
				_clearObj.SetActive(false);
			}
		}
		//チャレンジで達成可能
		else {
			SortNum = 50000 + dat.id;
			_getBtnObj.SetActive(false);
			_clearObj.SetActive(false);
			// An unreached mission shows the challenge button only when its scene data names a
			// scene.
			if (!string.IsNullOrEmpty(_dat.scene.scene)) {
				_challengeBtnObj.SetActive(true);
				_challengeBtnLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MissionText1);
			}else{
				_challengeBtnObj.SetActive(false);
			}
		}

		_name.text = LocalizeText.GetLocalizeTextFormat(eLocalizeText.LocMissionName, _dat.id);

		//テーブルビューの情報 content
		for( int i = 0 ; i < _dat.rewards.Count ; i++ ) {
			//アイテム
			var itemObj = NGUITools.AddChild(_grid.gameObject, _rewardsItemPref);
			// Each reward prefab's first child holds the icon sprite, and that sprite's two
			// children are a frame and a second overlay, named from the item master for the listed
			// item types and hidden for every other type.
			var sp = itemObj.transform.GetChild(0).GetComponent<UISprite>();
			DataCommon.Data.SetIcon_Item( ref sp, _dat.rewards[i].Item_id, _dat.rewards[i].Item_type_id );
			//装備品
			if( _dat.rewards[i].Item_type_id == (int)Define.eItemTypeID.Mat_PowUp
				|| _dat.rewards[i].Item_type_id == (int)Define.eItemTypeID.Mat_PowUp_Cmn
				|| _dat.rewards[i].Item_type_id == (int)Define.eItemTypeID.Mat_Awake_Cmn
				|| _dat.rewards[i].Item_type_id == (int)Define.eItemTypeID.Mat_Skill
				|| _dat.rewards[i].Item_type_id == (int)Define.eItemTypeID.Event_Item
				) {
					var master = DataMaster.GetItemData(_dat.rewards[i].Item_type_id, _dat.rewards[i].Item_id);
					sp.transform.GetChild(0).GetComponent<UISprite>().spriteName = DataCommon.Data.GetFrameName(master.m_item_type_id, master.m_rare_id);
					sp.transform.GetChild(1).GetComponent<UISprite>().spriteName = DataCommon.Data.GetKiraName(master.m_item_type_id, master.m_rare_id);
			}
			//装備品以外
			else {
					//非表示
					sp.transform.GetChild(0).gameObject.SetActive(false);
					sp.transform.GetChild(1).gameObject.SetActive(false);
			}
			//枚数
			itemObj.transform.GetChild(1).GetComponent<UILabel>().text = "×" + _dat.rewards[i].Num;
		}
	}

	public void OnPushReceive() {
		// Presses are dropped while the UI event manager refuses events; otherwise the mission id
		// or scene goes to the owning content object.
		if (MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true) == false) {
			
			return;
		}
		_content.Receive(_dat.id);
	}
	

	public void OnPushChallenge() {
		if (MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true) == false) {
			
			return;
		}
		_content.Challenge(_dat.scene);
	}
}
