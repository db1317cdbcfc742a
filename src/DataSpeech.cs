/*
 * Builds character speech text from localized entries keyed by character id times 100 plus a
 * speech id. Greeting speech ids depend on a per-character flag kept in PlayerPrefsBitFlag.
 */
using System;
using UnityEngine;

/// <summary>
/// 喋る事に対して、発生するデータ
/// </summary>
public class DataSpeech
{
	const string GREETING_FLAG_KEY = "Greeting";
	const int MaxSpeech = 3;

	public static DataSpeech	Instance;

	PlayerPrefsBitFlag	_greetingFlag;

	public DataSpeech()
	{
		Instance = this;
		_greetingFlag = new PlayerPrefsBitFlag(GREETING_FLAG_KEY);
	}

	/// <summary>
	/// 会話ID決定
	/// </summary>
	private int GetSpeechId(int mCharId)
	{
		int once = 1;
		// The first call for a character sets and saves its greeting flag and yields 0; every
		// later call yields 1. Example: character 12 gets key 1200 once, then 1201.
		if (!_greetingFlag.GetBitFlag(mCharId))
		{
			_greetingFlag.SetBitFlag(mCharId, true);
			_greetingFlag.SaveBitFlags();
			once = 0;
		}

		return once;
	}

	/// <summary>
	/// キャラの挨拶を取得。専用IDで会話を取得する
	/// </summary>
	public string GetGreeting(int mCharId)
	{
		string ret = GetSpeechString(mCharId, GetSpeechId(mCharId));

		return ret;		
	}

	/// <summary>
	/// ランダムで会話が発生する
	/// </summary>
	public string GetSpeech(int mCharId)
	{
		// Random.Range with int bounds excludes the max, so the speech id is 10, 11 or 12; for
		// character 12 the key is 1210 to 1212.
		string ret = GetSpeechString(mCharId, UnityEngine.Random.Range(0, MaxSpeech) + 10);
		
		return ret;
	}

	static string GetSpeechString(int mCharId, int speechId)
	{
		return LocalizeText.GetLocalizeTextFormat(eLocalizeText.LocProfSpeech, mCharId * 100 + speechId);
	}
}
