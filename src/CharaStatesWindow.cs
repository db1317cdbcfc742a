using UnityEngine;

/// <summary>
/// キャラステータスウィンドウ（CommonDialogManager.ShowCharaStatusWindow / ShowOtherCharaStatusWindow から開く）
/// 中身の表示は CharaStatusScript が行う（閉じるボタン・バックキーは SnkpPopWindow が扱う）
/// </summary>
public class CharaStatesWindow : SnkpPopWindow
{
	[SerializeField] private CharaStatusScript _charaStatus;

	private DataMaster.Char _mChar;
	private ApiDef.t_charData _tChar;
	private ApiDef.help_userData _otherUserData;
	private bool _isSkillChangable = true;

	/// <summary>
	/// 自分のキャラで初期化（表示はウィンドウ開始時）
	/// </summary>
	public void Init(DataMaster.Char mChar, ApiDef.t_charData tChar, bool isSkillChangable)
	{
		_mChar = mChar;
		_tChar = tChar;
		_otherUserData = null;
		_isSkillChangable = isSkillChangable;
	}

	/// <summary>
	/// 他ユーザーのキャラで初期化（表示はウィンドウ開始時）
	/// </summary>
	public void InitOtherChar(ApiDef.help_userData otherUserData, bool isSkillChangable)
	{
		_otherUserData = otherUserData;
		_mChar = null;
		_tChar = null;
		_isSkillChangable = isSkillChangable;
	}

	protected override void InitWindow()
	{
		_charaStatus.IsSkillChangable = _isSkillChangable;
		if (_otherUserData != null)
		{
			_charaStatus.SetOtherParam(_otherUserData, _syvoraUIEventMgr);
		}
		else
		{
			_charaStatus.SetParam(_mChar, _tChar, _syvoraUIEventMgr);
		}
	}

}
