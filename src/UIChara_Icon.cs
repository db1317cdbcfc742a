/*
 * Character icon cell that keeps the master and user chara IDs, passes them to a CommonCharaIcon
 * and sets how long a press must last before dragging starts.
 */
using UnityEngine;

using static DataMaster;

public class UIChara_Icon : MonoBehaviour
{
	private int _mCharaID;
	[SerializeField]
	[CheckOnly]
	private int _tCharaID;
	[SerializeField]
	private CommonCharaIcon		_charaIcon;

	[SerializeField]
	private GameObject	_akapotiObj;

	/// <summary>
	/// ドラッグを開始するまでの長押し秒数
	/// </summary>
	[SerializeField]
	private float		_pressAndHoldDelay		= 0.2f;

	#region プロパティ
	/// <summary>
	/// マスターキャラID
	/// </summary>
	public int MCharaID
	{
		get
		{
			return	this._mCharaID;
		}
	}

	/// <summary>
	/// ユーザーキャラID
	/// </summary>
	public int TCharaID
	{
		get
		{
			return	this._tCharaID;
		}
	}
	#endregion

	/// <param name="tCharaID">
	/// <para>tCharaID = -1:未所持(アカポチ表示、ドラッグ不可)</para>
	/// <para>tCharaID = -2:持ってはいるがレイヤー状態 (アカポチ非表示、ドラッグ不可)</para>
	/// </param>
	public void Init( int mCharaID , int tCharaID )
	{
		this._mCharaID		= mCharaID;
		this._tCharaID		= tCharaID;

		this._charaIcon.Init( this._mCharaID , this._tCharaID );

		// The drag delay is applied only when the object has a UIDragDropItem; cells without one
		// act as plain icons.
		if( this.gameObject.GetComponent< UIDragDropItem >() != null )
		{
			this.gameObject.GetComponent< UIDragDropItem >().pressAndHoldDelay	= this._pressAndHoldDelay;
		}
	}

	public void SetAkapotiEnable( bool enable )
	{
		// Cells built without the badge object are skipped without an error.
		if( this._akapotiObj == null )
		{
			return;
		}
		this._akapotiObj.SetActive( enable );
	}
}
