using UnityEngine;
using Tapjoy;

/// <summary>
/// Tapjoy(オファーウォール)管理
/// Request : ホームのTapjoyボタンを渡し、プレースメントのコンテンツを要求する。コンテンツがある間だけボタンを出す
/// Show    : コンテンツが用意できていれば表示する
/// </summary>
public class TapjoyMgr : SingletonMonoBehaviour<TapjoyMgr>
{
	// プレースメント名(シーンで設定)
	[SerializeField]
	private string _placementName;

	private TJPlacement _placement;

	// コンテンツの有無で表示を切り替えるボタン
	private LanritecUIButton _button;

	private string _tagLog = "TapjoyMgr";

	/// <summary>
	/// コンテンツを要求する
	/// </summary>
	/// <param name="button">コンテンツがある時だけ表示するボタン</param>
	public void Request(LanritecUIButton button)
	{
		_button = button;
		SetButtonActive(false);

		if (_placement == null) {
			_placement = TJPlacement.CreatePlacement(_placementName);
		}
		_placement.RequestContent();
		LanritecDebug.Log("Tapjoy コンテンツ要求:" + _placementName, _tagLog);
	}

	/// <summary>
	/// コンテンツを表示する
	/// </summary>
	public void Show()
	{
		if (_placement == null || !_placement.IsContentReady()) {
			LanritecDebug.LogWarning("Tapjoy コンテンツ未準備", _tagLog);
			return;
		}
		_placement.ShowContent();
	}

	void Update()
	{
		// コンテンツが届いたらボタンを出す
		if (_placement != null) {
			SetButtonActive(_placement.IsContentAvailable());
		}
	}

	private void SetButtonActive(bool active)
	{
		if (_button != null && _button.gameObject.activeSelf != active) {
			_button.gameObject.SetActive(active);
		}
	}
}
