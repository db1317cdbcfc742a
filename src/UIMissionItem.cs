/*
 * One row in the mission list. Init binds the mission data and the manager, then chooses the frame
 * and buttons from the reached state. It also fills the reward icon and progress, and computes
 * Priority, which the manager's sort orders from highest to lowest. It marks the mission as seen
 * in the manager's bit flags and returns true only when the mission had not been seen before. Both
 * buttons forward to the manager after the UI event check.
 */
using UnityEngine;

/// <summary>
/// ミッション項目
/// </summary>
public class UIMissionItem : MonoBehaviour
{
	private ApiDef.missionData _dat;
	private UIMissionManager _uMgr;

	[SerializeField]
	private UISprite _bg;
	[SerializeField]
	private UISprite _icon;
	[SerializeField]
	private UILabel _name;
	[SerializeField]
	private UILabel _num;
	[SerializeField]
	private UILabel _times;
	[SerializeField]
	private UISlider _timesGauge;
	[SerializeField]
	private GameObject _newObj;
	[SerializeField]
	private GameObject _getBtnObj;
	[SerializeField]
	private UILabel _getBtnLabel;
	[SerializeField]
	private GameObject _challengeBtnObj;
	[SerializeField]
	private UILabel _challengeBtnLabel;
	
	/// <summary>
	/// Sort key: a reached mission sets it to 1000, an unseen one adds 500, and the progress ratio
	/// is added too; a reached, unseen mission at 5/5 scores 1501.
	/// </summary>
	public float Priority;
	
	private readonly string SPRNAME_NMLFRAME = "window_kakoi02";
	private readonly string SPRNAME_REACHFRAME = "window_kakoi_red";
	
	private readonly float PRIORITY_RCV = 1000f;
	private readonly float PRIORITY_NEW = 500f;
	
	/// <summary>
	/// Used as the tie-breaker when two rows have equal Priority.
	/// </summary>
	public int MissionID { get { return _dat.id; } }
	
	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="dat"></param>
	/// <param name="uMgr"></param>
	/// <returns>true:新規あり</returns>
	public bool Init(ApiDef.missionData dat, UIMissionManager uMgr)
	{
		bool show = false;
		
		_dat = dat;
		_uMgr = uMgr;
		
		if (_dat.reached == 1)
		{
			//達成済み
			_bg.spriteName = SPRNAME_REACHFRAME;
			_getBtnObj.SetActive(true);
			_getBtnLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.PresentText4);
			_challengeBtnObj.SetActive(false);
			Priority = PRIORITY_RCV;
		}
		else
		{
			//未達成
			if (!string.IsNullOrEmpty(_dat.scene.scene))
			{
				_bg.spriteName = SPRNAME_NMLFRAME;
				_challengeBtnObj.SetActive(true);
				_challengeBtnLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MissionText1);
				_getBtnObj.SetActive(false);
			}
			else
			{
				_challengeBtnObj.SetActive(false);
			}
			// Reset to zero so the additions below start from a clean value.
			Priority = 0;
		}
		_name.text = LocalizeText.GetLocalizeTextFormat(eLocalizeText.LocMissionName, _dat.id);
		// Only the first reward is shown, so rewards must hold at least one entry.
		DataCommon.Data.SetIcon_Item(ref _icon, _dat.rewards[0].Item_id, _dat.rewards[0].Item_type_id);
		_num.text = "×"+_dat.rewards[0].Num;
		_times.text = _dat.achieved.ToString() + " / " + _dat.require.ToString();
		// Both sides are cast to float so 3/5 gives 0.6 instead of integer 0.
		_timesGauge.value = (float)_dat.achieved / (float)_dat.require;
		// Adds the slider's value, read back after it is assigned.
		Priority += _timesGauge.value;
		
		if (!_uMgr.MissionShowFlgPrefs.GetBitFlag(_dat.id))
		{
			//新規
			_newObj.SetActive(true);
			show = true;
			
			// Sets the flag in memory only; the manager's ChangeTab saves it when any row was new.
			_uMgr.MissionShowFlgPrefs.SetBitFlag(_dat.id, true);
			
			Priority += PRIORITY_NEW;
		}
		else
		{
			//既読
			_newObj.SetActive(false);
			show = false;
		}
		
		return show;
	}
	
	/// <summary>
	/// 報酬を受け取るボタンの指名用処理
	/// </summary>
	public void OnPushReceive()
	{
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable())
			return;
		
		// Claiming is handled by the manager, which calls the API and rebuilds the list.
		_uMgr.ReceiveReward(_dat.id);
	}
	
	/// <summary>
	/// ミッションに挑戦ボタンの指名用処理
	/// </summary>
	public void OnPushChallenge()
	{
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable())
			return;
		
		_uMgr.ChallengeMission(_dat.scene);
	}
}
