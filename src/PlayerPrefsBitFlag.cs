/*
 * Stores a growable set of boolean flags in PlayerPrefs under one key prefix. Flags are kept in
 * blocks of 4096 bits, each block a 1024-character hex string holding four flags per digit, saved
 * as "<key>BitFlag<n>", with the block count saved as "<key>MaxArray". The constructor loads every
 * saved block, GetBitFlag and SetBitFlag grow the block array on demand and mark changed blocks
 * dirty, and SaveBitFlags writes only dirty blocks. Nothing is persisted until SaveBitFlags is
 * called.
 */
using UnityEngine;
using System;

/// <summary>
/// PlayerPrefsに保存するビットフラグ.
/// </summary>
public class PlayerPrefsBitFlag {

	const int _prefBitLength = 4096;
	const string _tagLog = "PlayerPrefsBitFlag";

	public PlayerPrefsBitFlag(string key)
	{
		// An invalid key is only logged; construction still goes on with that key.
		if (string.IsNullOrEmpty(key) || key.Length > 8)
		{
			LanritecDebug.LogError("キーとなる名称は必須で8文字以下にする必要がある。", _tagLog);
		}
		_keyName = key;

		LoadBitFlags();
	}

	/// <summary>
	/// 読み込み時の配列数
	/// </summary>
	int _loadPrefLength;
	/// <summary>
	/// ビットフラグ(16進文字列)
	/// </summary>
	string[] _bitFlag;

	/// <summary>
	/// Dirty marks per block, parallel to _bitFlag; SaveBitFlags writes only blocks marked true.
	/// </summary>
	bool[] _updateBitFlag;

	/// <summary>
	/// PrefarenceKey名称
	/// </summary>
	string _keyName;

	PlayerPrefsBitFlag()
	{
		
	}

	void LoadBitFlags()
	{
		// With no saved count GetInt yields 0, so a new key starts with no blocks until
		// ExtendArray adds them.
		_loadPrefLength = PlayerPrefs.GetInt(GetKeyNameMaxBitFlagArray(_keyName));
		_bitFlag = new string[_loadPrefLength];
		_updateBitFlag = new bool[_loadPrefLength];

		// Default block is 1024 '0' characters, meaning all 4096 flags off.
		string loadDef = new string('0', _prefBitLength / 4);
		for( int i = 0; i < _bitFlag.Length; i++ )
		{
			_bitFlag[i] = PlayerPrefs.GetString(GetKeyNameBitFlag(_keyName, i), loadDef);
			_updateBitFlag[i] = false;
		}
	}
	/// <summary>
	/// フラグの初期化
	/// </summary>
	/// <param name="key">Key.</param>
	public static void ClearBitFlags(string key)
	{
		int cnt = PlayerPrefs.GetInt(GetKeyNameMaxBitFlagArray(key));
		PlayerPrefs.DeleteKey(GetKeyNameMaxBitFlagArray(key));
		for( int i = 0; i < cnt; i++ )
		{
			PlayerPrefs.DeleteKey(GetKeyNameBitFlag(key, i));
		}
	}

	public void SaveBitFlags()
	{
		// The count key is rewritten only when blocks were added since loading.
		if(_loadPrefLength != _bitFlag.Length)
		{
			PlayerPrefs.SetInt(GetKeyNameMaxBitFlagArray(_keyName), _bitFlag.Length);
		}

		for( int i = 0; i < _bitFlag.Length; i++ )
		{
			if (!_updateBitFlag[i])
				continue;

			PlayerPrefs.SetString(GetKeyNameBitFlag(_keyName, i), _bitFlag[i]);
			_updateBitFlag[i] = false;
		}
	}

	public bool GetBitFlag(int bitNum)
	{
		ExtendArray(bitNum);
		// Example: bitNum 5000 gives block 1, offset 904, hex digit 226, bit 0 of that digit.
		int _idx = bitNum / _prefBitLength;
		int _idx2 = bitNum % _prefBitLength;
		int _idx3 = _idx2 / 4;
		int _idx4 = _idx2 % 4;
		byte _work = byte.Parse(_bitFlag[_idx].Substring(_idx3, 1), System.Globalization.NumberStyles.HexNumber);
		// Within each hex digit, bit 0 is the lowest-value bit, so flag 0 alone reads as "1" and
		// flag 3 alone as "8".
		return !((_work & 1 << _idx4) == 0);
	}

	public void SetBitFlag(int bitNum, bool flag)
	{
		ExtendArray(bitNum);
		int _idx = bitNum / _prefBitLength;
		int _idx2 = bitNum % _prefBitLength;
		int _idx3 = _idx2 / 4;
		int _idx4 = _idx2 % 4;
		byte _work = byte.Parse(_bitFlag[_idx].Substring(_idx3, 1), System.Globalization.NumberStyles.HexNumber);
		// Returns when the flag already has the wanted value, so the block is not marked dirty.
		if (!((_work & 1 << _idx4) == 0) == flag)
			return;
		byte _data = (byte)((1 << _idx4) * (!flag ? 0 : 1));
		// Clears the target bit with a 4-bit mask, then ORs in the new value.
		_work = (byte)((_work & (0x0f ^(1 << _idx4))) | _data);
		// Rebuilds the block with the digit replaced in uppercase hex; 1023 is the last digit of a
		// 1024-character block.
		_bitFlag[_idx] = 
			String.Format("{0}{1:X}{2}",
				_idx3 == 0 ? string.Empty: _bitFlag[_idx].Substring(0, _idx3),
				_work,
				_idx3 == 1023 ? string.Empty: _bitFlag[_idx].Substring(_idx3 + 1));
		_updateBitFlag[_idx] = true;
	}

	void ExtendArray(int bitNum)
	{
		int idx1 = bitNum / _prefBitLength;
		int count = _bitFlag.Length;
		if(idx1 < count)
			return;

		// Grows both arrays so index idx1 exists; new blocks are marked dirty so SaveBitFlags
		// writes them even if no flag in them is set.
		Array.Resize<string>(ref _bitFlag, idx1 + 1);
		Array.Resize<bool>(ref _updateBitFlag, idx1 + 1);
		string loadDef = new string('0', _prefBitLength / 4);
		for( int i = count; i < _bitFlag.Length; i++ )
		{
			_bitFlag[i] = loadDef;
			_updateBitFlag[i] = true;
		}

	}

	static string GetKeyNameMaxBitFlagArray(string key)
	{
		return String.Format("{0}MaxArray", key);
	}
	static string GetKeyNameBitFlag(string key, int idx)
	{

		return String.Format("{0}BitFlag{1}", key, idx);
	}
}
