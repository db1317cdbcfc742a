/*
 * Fills the helper-selection panel with one list item per helper fetched from the server, and lets
 * the player go on without choosing a helper. Enabling the panel starts the fetch with the skip
 * button disabled. A successful response rebuilds the grid and enables the button, and disabling
 * the panel destroys the items. OnOpenDlg starts a tutorial coroutine that copies the first list
 * item into the story layer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIQuest_Helper : MonoBehaviour
{
	private UIQuestWindow _questWindow;
	[SerializeField] private GameObject _itemPref;
	
	[SerializeField] private UIScrollView _scrollview;
	[SerializeField] private GameObject _scrollGridObj;
	[SerializeField] private GameObject _scrollBar;
	
	[SerializeField] private LanritecUIButton _skipBtn;
	[SerializeField] private UILabel _skipBtnLbl;

	[SerializeField] private GameObject _pref9903;
	[SerializeField] private GameObject _pref9923;

	private readonly Color COL_BTNLBL_ENABLE	= Color.white;
	private readonly Color COL_BTNLBL_DISABLE	= Define.COLOR_ENABLE_GLAY;
	private readonly Color COL_BTNLBL_OL_ENABLE	= new Color(0.455f, 0f, 0f);
	private readonly Color COL_BTNLBL_OL_DISABLE= Color.black;
	
	/// <summary>
	/// 有効化（表示）
	/// </summary>
	private void OnEnable()
	{
		StartCoroutine(ApiGetHelper());
		
		// The skip button stays disabled until ApiGetHelper succeeds, so skipping is not possible
		// while loading or after a failed request.
		_skipBtn.isEnabled = false;
		_skipBtnLbl.color		= COL_BTNLBL_DISABLE;
		_skipBtnLbl.effectColor	= COL_BTNLBL_OL_DISABLE;
	}

	/// <summary>
	/// 無効化（非表示）
	/// </summary>
	private void OnDisable()
	{
		foreach(Transform child in _scrollGridObj.transform)
		{
			Destroy(child.gameObject);
		}

		// Destroy takes effect only at the end of the frame, so the children are also detached to
		// empty the grid immediately.
		_scrollGridObj.transform.DetachChildren();

		_scrollview.ResetPosition();
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init(UIQuestWindow qw)
	{
		_questWindow = qw;
		
		_skipBtnLbl.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.QuestText25);
		
		if(DataUserInfo.Data.IsTutorial){
			_scrollBar.SetActive(false);
		}
	}
	
	/// <summary>
	/// スクロールビューを更新
	/// </summary>
	public void UpdateScrollVeiw()
	{
		GameObject newItem;

		// 初回利用の助っ人がいるかどうか
		bool isFirst = DataQuest.Data.FriendPointNum == 0;
		// isFirst is computed once from FriendPointNum and passed the same to every item. Items
		// are appended, so this relies on OnDisable having emptied the grid.
		foreach(ApiDef.help_userData helperData in DataQuest.Data.HelperData){
			newItem = NGUITools.AddChild(_scrollGridObj, _itemPref);
			newItem.GetComponent<UIQuestItem_Helper>().Init(helperData, _questWindow, isFirst);
		}

		_scrollGridObj.GetComponent<UIGrid>().Reposition();
		
		_scrollview.ResetPosition();
	}

	//---------------------------------------------------------------
	//	API
	//---------------------------------------------------------------
	private IEnumerator ApiGetHelper()
	{
		// ローディング
		Loading.StartConnecting();
		
		_questWindow.SyvoraUIEvtMgr.UIEventReject = true;
		
		// 助っ人リストを取る
		IEnumerator cr = Api_07003_QuestHelpers.CrApiComm();
		// The API coroutine runs on GameManager, and its last yielded value, read through
		// cr.Current, is the response.
		yield return GameManager.Instance.StartCoroutine(cr);
		
		LanritecApi.LanritecApiRes ret = (LanritecApi.LanritecApiRes)cr.Current;

		// ローディング消す
		Loading.FinishConnecting();
		
		// Events are re-enabled before the result is examined, on failure as well as success.
		_questWindow.SyvoraUIEvtMgr.UIEventReject = false;

		eLocTextNum apiErrTextNum = eLocTextNum.CommonErr1;

		switch(ret.HandlingCode){
		case 0:	// 成功
			// The first child is hidden while the list is rebuilt and shown again one frame later,
			// after the grid has been filled and repositioned.
			transform.GetChild(0).gameObject.SetActive(false);// 二重起動している場合があるので
			UpdateScrollVeiw();
			yield return null;
			transform.GetChild(0).gameObject.SetActive(true);
			
			_skipBtn.isEnabled = true;
			_skipBtnLbl.color		= COL_BTNLBL_ENABLE;
			_skipBtnLbl.effectColor	= COL_BTNLBL_OL_ENABLE;
			break;

		default:				// 失敗（その他不正など）
			LanritecDebug.LogError(string.Empty, GetType().Name);
			// On any non-zero handling code, an error dialog with the common error text is shown
			// under the UI root and this coroutine waits for it.
			yield return StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_OK(GameObject.FindGameObjectWithTag("UIRoot"), CommonDialogManager.eTitleKind.Error, LocalizeText.GetLocalizeTextFormat(apiErrTextNum), true, null, null, false));
			break;
		}
	}

	private IEnumerator CrStartTutorial()
	{
		if(DataUserInfo.Data.Tutorial.progress == Define.eTutorial.SelectQuest1)
		{
			_questWindow.SyvoraUIEvtMgr.UIEventReject = true;
			yield return null;

			// Waits until the list has at least one item, because the tutorial uses a copy of the
			// first one.
			while(_scrollGridObj.transform.childCount == 0){
				yield return null;
			}

			Transform	transform				= _scrollGridObj.transform.GetChild(0);
			List<GameObject>			enable	= new List<GameObject>();
			GameObject	baseObj					= transform.gameObject;
			// The copy keeps its world position under the story UI parent and is re-initialised
			// with the original item's helper data and isFirst false. Its drag scrolling is turned
			// off.
			GameObject	charObj					= (GameObject)Instantiate(baseObj, StoryBase.GetUIObjectParent().transform, true);
			charObj.GetComponent<UIQuestItem_Helper>().Init(baseObj.GetComponent<UIQuestItem_Helper>()._helperData, _questWindow, false);
			(charObj.GetComponent<UIDragScrollView>()).enabled = false;
			enable.Add(charObj);
			_questWindow.SyvoraUIEvtMgr.UIEventReject = false;
			GameManager.Instance.StartCoroutine(StoryBase.CrStartStory(9903, enable, charObj, _pref9903));
		}

		if(DataUserInfo.Data.Tutorial.progress == Define.eTutorial.SelectQuest2)
		{
			_questWindow.SyvoraUIEvtMgr.UIEventReject = true;
			yield return null;

			while(_scrollGridObj.transform.childCount == 0){
				yield return null;
			}

			Transform	transform				= _scrollGridObj.transform.GetChild(0);
			List<GameObject>			enable	= new List<GameObject>();
			GameObject	baseObj					= transform.gameObject;
			GameObject	charObj					= (GameObject)Instantiate(baseObj, StoryBase.GetUIObjectParent().transform, true);
			charObj.GetComponent<UIQuestItem_Helper>().Init(baseObj.GetComponent<UIQuestItem_Helper>()._helperData, _questWindow, false);
			(charObj.GetComponent<UIDragScrollView>()).enabled = false;
			enable.Add(charObj);
			_questWindow.SyvoraUIEvtMgr.UIEventReject = false;
			GameManager.Instance.StartCoroutine(StoryBase.CrStartStory(9923, enable, charObj, _pref9923));
		}
	}

	public void OnOpenDlg()
	{
		StartCoroutine(CrStartTutorial());
	}

	public void OnReleaseSkip()
	{
		// Ignored while events are rejected, for example during a panel transition.
		if(!_questWindow.SyvoraUIEvtMgr.IsUIEventAcceptable()){
			return;
		}
		
		_questWindow.SyvoraUIEvtMgr.UIEventReject = true;

		// 効果音
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002);
		
		// 助っ人は指定なし
		DataCommon.Data.Quest.HelpUserData = null;
		// Clearing HelpUserData first means the party panel opens with no helper chosen; events
		// return once that panel has opened.
		_questWindow.UpdateContents(UIQuestWindow.eContent.Party, () =>{
			_questWindow.SyvoraUIEvtMgr.UIEventReject = false;
		});
	}
}
