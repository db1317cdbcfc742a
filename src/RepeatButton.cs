/*
 * Turns a held button into a stream of repeated presses. PushStart plays a looping sound and sets
 * the starting rate; each frame Update adds rate times frame time to a fractional press count and
 * multiplies the rate by accel_rate whenever one interval of 1/rate seconds has passed, capped at
 * max. Callers poll GetNextAddValue for whole presses, and PushEnd stops counting and the sound.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 押し続けると指定の間隔で
/// ボタンが呼ばれるクラス。
/// </summary>
public class RepeatButton : MonoBehaviour
{
	bool is_push;
	float _timer;
	float _add_value;

	float _now_spd;
	float _max_spd;
	float _accel_rate;
	/// <summary>
	/// Holds the playing sound channel, or -1 when none is playing.
	/// </summary>
	int gauge_channel = -1;

	/// <summary>
	/// ボタンの長押し
	/// </summary>
	/// <param name="init_spd">初速</param>
	/// <param name="max_spd">最高速度</param>
	/// <param name="accel_rate">加速率</param>
	public void PushStart( float init_spd, float max_spd, float accel_rate = 1.5f )
	{
		gauge_channel = LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_bt_010_lp, LanritecSndGroup.eSubGroup.Non);
		_now_spd = init_spd;
		_max_spd = max_spd;
		_accel_rate = accel_rate;

		_add_value = 0;
		_timer = 0;

		is_push = true;
	}

	/// <summary>
	/// ボタンを放した
	/// </summary>
	public void PushEnd()
	{
		is_push = false;
		_add_value = 0;
		if (gauge_channel >= 0)
		{
			LanritecSndChannel.Instance.StopChannel(gauge_channel);
		}
		gauge_channel = -1;
	}

	/// <summary>
	/// ボタンが長押しの結果押された数を返す。
	/// </summary>
	/// <returns>The value.</returns>
	public int GetNextAddValue()
	{
		// Returns only whole presses and keeps the fraction: 2.7 returns 2 and leaves 0.7.
		int val = (int)_add_value;
		_add_value -= val;
		
		return val;
	}

	/// <summary>
	/// 最大Speedに達しているかを返します。
	/// trueなら、最大まできている。
	/// </summary>
	public bool IsMaxSpd()
	{
		// Tolerance of 0.01 absorbs float error, since the rate is clamped exactly to max.
		return (_max_spd - _now_spd < 0.01f);
	}

	/// <summary>
	/// 変数の更新
	/// </summary>
	void Update()
	{
		if( is_push )
		{
			_timer += Time.deltaTime;
			_add_value += Time.deltaTime * _now_spd;

			// Example: start 2, accel 1.5: after 0.5 s the rate becomes 3, after another 1/3 s it
			// becomes 4.5.
			float spdInt = 1 / _now_spd;
			if( _timer >= spdInt )
			{
				_timer -= spdInt;

				_now_spd *= _accel_rate;
				if( _now_spd > _max_spd )
				{
					_now_spd = _max_spd;
				}
			}
		}
	}

}
