using UnityEngine;

/// <summary>
/// UIRootの解像度合わせ：基準(1136x640)より縦長の画面では表示の高さを伸ばし、基準外の上下を帯で隠す
/// </summary>
public class UIRootScale : MonoBehaviour
{
	public const int BASE_WIDTH = 1136;
	public const int BASE_HEIGHT = 640;

	[Header("上下の帯")]
	[SerializeField] private UIWidget _topBand;
	[SerializeField] private UIWidget _bottomBand;

	private int _currentHeight = BASE_HEIGHT;
	private int _screenWidth = 0;
	private int _screenHeight = 0;

	/// <summary>現在の表示の高さ（基準幅で見た画面の高さ、640以上）</summary>
	public int CurrentHeight { get { return _currentHeight; } }

	private void Awake()
	{
		UpdateScale();
	}

	private void Update()
	{
		if (Screen.width != _screenWidth || Screen.height != _screenHeight)
			UpdateScale();
	}

	private void UpdateScale()
	{
		_screenWidth = Screen.width;
		_screenHeight = Screen.height;

		_currentHeight = BASE_HEIGHT;
		if (_screenWidth > 0 && _screenHeight > 0)
			_currentHeight = Mathf.Max(BASE_HEIGHT, Mathf.RoundToInt((float)BASE_WIDTH * _screenHeight / _screenWidth));

		UIRoot root = GetComponent<UIRoot>();
		if (root != null)
		{
			root.manualWidth = BASE_WIDTH;
			root.manualHeight = _currentHeight;
		}

		// 基準より上下にはみ出した分を帯で覆う
		int bandHeight = (_currentHeight - BASE_HEIGHT) / 2;
		SetBand(_topBand, bandHeight, 1);
		SetBand(_bottomBand, bandHeight, -1);
	}

	private void SetBand(UIWidget band, int bandHeight, int sign)
	{
		if (band == null)
			return;
		band.gameObject.SetActive(bandHeight > 0);
		if (bandHeight <= 0)
			return;
		band.width = BASE_WIDTH;
		band.height = bandHeight;
		band.transform.localPosition = new Vector3(0f, sign * (BASE_HEIGHT + bandHeight) / 2f, 0f);
	}
}
