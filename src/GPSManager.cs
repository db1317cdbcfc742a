using UnityEngine;
using System.Collections;
using System;

public class GPSManager : MonoBehaviour {
	
	/// <summary>
	/// Coordinates are held as float, which keeps only about seven significant digits.
	/// </summary>
	public class GPSposition
	{
		public float Latitude;
		public float Longitude;
	}
	GPSposition _MyGPSPosition;
	public bool isShowDebug;

	private int Distance;

	

	private string NowLoad = "何もなし";

	/// <summary>
	/// GPS初期化
	/// 結果はコールバック
	/// </summary>
	/// <param name='callback'>
	/// Callback.
	/// </param>
	public IEnumerator StartGetGPS(Action<bool> callback = null) 
	{
		yield break;
	}

	/// <summary>
	/// GPSの情報を返す
	/// </summary>
	public GPSposition GetGPSposition {
		get {
			return _MyGPSPosition;
		}
	}



	/// <summary>
	/// GPSの距離を返す
	/// </summary>
	public int GetGPSDistance(GPSposition GetGPSpositionA,GPSposition GetGPSpositionB) 
	{
		return 0;
	}
	
	/// <summary>
	/// deg→rad変換
	/// </summary>
	/// <returns>
	/// The radian.
	/// </returns>
	/// <param name='ChangeDeg'>
	/// 変換したい経度
	/// </param>
	private double ConvertRadian(double ChangeDeg)
	{
		// Both operands are double, so there is no integer division: 90 gives about 1.5708 and 180
		// gives pi.
		double NowReturn = ChangeDeg/180 * Math.PI;

		return NowReturn;
	}
	

	public void GetGPSDistance()
	{
		
	}
	
	void OnGUI()
	{
	}
}
