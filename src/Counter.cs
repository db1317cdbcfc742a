using UnityEngine;

/// <summary>
/// 数値カウンター(バトルHUDのコイン数など)
/// 表示中の値から目標値まで指定時間で数え上げてラベルに表示する
/// </summary>
public class Counter : MonoBehaviour
{
	// 数値を表示するラベル
	public UILabel label;

	// 数え始めの値
	private double _startValue;
	// 目標値
	private double _targetValue;
	// 表示中の値
	private long _nowValue;
	// 数え上げにかかる時間
	private float _time;
	// 計測タイマー
	private float _timer;

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="value">目標値</param>
	/// <param name="max">表示の上限値</param>
	/// <param name="time">数え上げにかかる時間(0以下なら即時)</param>
	/// <param name="from">数え始めの値(負なら表示中の値から)</param>
	public void SetUp(int value, int max, float time, int from)
	{
		_targetValue	= Mathf.Clamp(value, 0, max);
		_startValue		= from < 0 ? _nowValue : Mathf.Clamp(from, 0, max);
		_time			= time;
		_timer			= 0f;

		if (_time <= 0f)
		{
			_timer = _time;
			SetValue((long)_targetValue);
		}
		else
		{
			SetValue((long)_startValue);
		}
	}

	void Update()
	{
		if (_timer >= _time)
		{
			return;
		}

		_timer += Time.deltaTime;
		if (_timer >= _time)
		{
			_timer = _time;
			SetValue((long)_targetValue);
			return;
		}

		SetValue((long)(_startValue + (_targetValue - _startValue) * _timer / _time));
	}

	private void SetValue(long value)
	{
		_nowValue = value;
		if (label == null)
		{
			label = GetComponent<UILabel>();
		}
		if (label != null)
		{
			label.text = value.ToString();
		}
	}
}
