using UnityEngine;
using System;

/// <summary>
/// ゲージ
/// </summary>
public class Gauge : MonoBehaviour {

	// ゲージの初期値
	private double gauge_init;
	// ゲージの増加
	private double gauge_add;
	// ゲージの値
	private double gauge_num;
	// ゲージの最大値
	private double gauge_max;
	// 増加にかかる時間
	private float time;
	// 計測タイマー
	private float timer;
	// UISliderの指定
	public UISlider slider;
	// オーバーフローした際の処理
    private Func<int, int, bool, long> max_func;
	// オーバーフローの回数
	private int overflow_num;
	// オーバーフローした際に設定される回数の最大値
	private int max_lv;
	// 終了フラグ
	private bool is_end;
	// オーバーフローで差し引いた累計値
	private double max_offset;

	/// <summary>
	/// 完了を判定する
	/// </summary>
	/// <returns><c>true</c>, if end was ised, <c>false</c> otherwise.</returns>
	public bool IsEnd() {
		
		return (is_end || timer >= time);
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="gauge_add">Gauge add.</param>
	/// <param name="gauge_num">Gauge number.</param>
	/// <param name="gauge_max">Gauge max.</param>
	/// <param name="time">Time.</param>
	/// <param name="init_lv">Init lv.</param>
	/// <param name="max_lv">Max lv.</param>
	/// <param name="max_func">Max func.</param>
	public void SetUp(long gauge_add, long gauge_num, long gauge_max, float time, int init_lv, int max_lv, Func<int, int, bool, long> max_func){
		
		this.gauge_add = (double)gauge_add;
		this.gauge_init = (double)gauge_num;
		this.gauge_num = (double)gauge_num;
		this.gauge_max = (double)gauge_max;
		this.time = time;
		this.timer = 0f;
        this.max_func = max_func;
		this.max_offset = 0;
		this.overflow_num = init_lv;
		this.max_lv = max_lv;
		
		if (gauge_max > 0) {
			slider.value = (float)gauge_num / (float)gauge_max;
		}
		else {
			slider.value = 1f;
		}
		
		if (gauge_add == 0 || time <= 0) {
			is_end = true;
		}
		
	}
	
	/// <summary>
	/// Raises the enable event.
	/// </summary>
	void OnEnable () {
	}
	
	/// <summary>
	/// Skip this instance.
	/// </summary>
	public void Skip(){
	timer = time;
	Update ();
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update () { 
		
		timer += Time.deltaTime;
		if(timer > time){
			timer = time;
		}
		
		if (time <= 0 || gauge_max <= 0) {
			return;
		}
		
		gauge_num = gauge_init + gauge_add * timer / time - max_offset;
		
		slider.value = (float)(gauge_num / gauge_max);
		
		for (int i = 0; gauge_max <= gauge_num && i < 10000; i++) {
			if (max_func != null) {
				gauge_num -= gauge_max;
			    max_offset += gauge_max;
				gauge_max = (int)max_func(++overflow_num, max_lv, true);
				
				if (gauge_max > 0) {
					slider.value = (float)(gauge_num / gauge_max);
				}
				else {
					slider.value = 1f;
					is_end = true;
				}
				
				if (gauge_max <= 0) {
					break;
				}
			}
			else {
				is_end = true;
				gauge_num = gauge_max;
				enabled = false;
				slider.value = 1f;
				break;
			}
		}
		
	}
}
