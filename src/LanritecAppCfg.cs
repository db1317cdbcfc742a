/*
 * Holds app settings set in the inspector (identifiers, store, frame rate, timeouts and a GC
 * interval) on one instance that CommonScene reads. Awake keeps a copy of the serialized frame
 * rate as the boot value and applies it to the engine. Update then forces a garbage collection on
 * a timer.
 */
using UnityEngine;

public class LanritecAppCfg : LanritecSingletonMonoBehaviour
{
	[System.Serializable]
	public struct stAppCode{
		public eAppCode AppCode;
	}
	public enum eAppCode
	{
		DefaultApp = 0,
	}

	[System.Serializable]
	public struct stAppConfig{
		public string AppID;
		public string AndroidBundleId;
		public string AndroidSignature;
		[SerializeField]
		int _androidStore;
		public int StoreID{
			get{
				int store = 1;
				// The starting 1 is always overwritten, so the serialized _androidStore is
				// returned.
				store = _androidStore;
				return store;
			}
		}
	}
	[System.Serializable]
	public struct stFramerate{
		public int Frame;
		public int Vsync;
	}
	[System.Serializable]
	public struct Communication{
		public float TimeoutDlRes;
		public float TimeoutApi;
	}
	[System.Serializable]
	public struct GcCtrl{
		public float TimeCycle;	// 自動GC処理をする間隔
		/// <summary>
		/// NonSerialized, so the timer starts at zero each run rather than from inspector data.
		/// </summary>
		[System.NonSerialized]
		public float Time;
	}

	public static LanritecAppCfg Instance;	// for CommonScene

	public stAppCode AppCode;
	public stAppConfig AppCfg;
	[SerializeField]
	private stFramerate _framerate;
	private stFramerate _framerateBoot;
	public Communication CommCfg;

	// 定期実行
	[SerializeField]
	private GcCtrl _gcCtrl;

	private void Awake()
	{
		if(Instance != null){
			LanritecDebug.LogError("シングルトン二重起動", "?");
			Destroy(this.gameObject);
			return;
		}
		Instance = this;

		// The copy lets ResetFramerate restore the inspector values later.
		_framerateBoot = _framerate;
		SetFramerate();
	
		FinishInitialize();
	}
	private void Start()
	{
	}
	private void Update()
	{
// 定期実行
		GcCtrlUpdate();
	}

// フレームレート
	public stFramerate Framerate
	{
		get	{ return _framerate; }
		// Setting the property applies the values to the engine at once. SetFramerate(frame,
		// vsync) and ResetFramerate only store values until the parameterless SetFramerate runs.
		set{
			_framerate = value;
			SetFramerate();
		}
	}
	public void ResetFramerate()
	{
		_framerate = _framerateBoot;
	}
	public void SetFramerate(int frame, int vsync)
	{
		_framerate.Frame = frame;
		_framerate.Vsync = vsync;
	}
	public void SetFramerate()
	{
		Application.targetFrameRate = _framerate.Frame;
		QualitySettings.vSyncCount	= _framerate.Vsync;
	}
	public int GetFramerate()
	{
		var res = 0;
		// With vSync off the target frame rate is used; otherwise 60 is divided by the vSync
		// count, so a count of 2 gives 30. A result of 0 is raised to 1.
		if(QualitySettings.vSyncCount == 0){
			res = Application.targetFrameRate;
		}else{
			res = (60 / QualitySettings.vSyncCount);
		}
		if(res == 0){
			res = 1;
		}
		return res;
	}

	private void GcCtrlUpdate()
	{
// GC Collect
		if(_gcCtrl.TimeCycle > 0){
			_gcCtrl.Time += Time.deltaTime;
			if(_gcCtrl.Time >= _gcCtrl.TimeCycle){
				_gcCtrl.Time = 0;
				System.GC.Collect();
			}
		}
	}
}
