using UnityEngine;

/// <summary>
/// 行動順が来たユニットの足元に出す魔法陣（ターン）エフェクト
/// ユニットに付いて行き、その間タイムラインのアイコンを脈打たせる。時間が来たら消える
/// </summary>
public class TurnEffectScript : MonoBehaviour
{
	[SerializeField] private float _lifeTime = 1.5f;		// 表示時間
	[SerializeField] private float _iconPulseScale = 0.3f;	// アイコンの拡大幅
	[SerializeField] private float _iconPulseSpeed = 10f;	// アイコンの脈打つ速さ

	private GameObject	_iconObj;
	private GameObject	_unitObj;
	private Vector3		_iconDefaultScale = Vector3.one;
	private float		_time;
	private bool		_isSetUp = false;

	/// <summary>
	/// 表示開始
	/// </summary>
	/// <param name="iconObj">ユニットのタイムラインアイコン</param>
	/// <param name="unitObj">行動するユニット</param>
	public void SetUp(GameObject iconObj, GameObject unitObj)
	{
		_iconObj = iconObj;
		_unitObj = unitObj;
		_time = 0f;
		if (_iconObj != null)
			_iconDefaultScale = _iconObj.transform.localScale;
		if (_unitObj != null)
			transform.position = _unitObj.transform.position;
		_isSetUp = true;
	}

	void Update()
	{
		if (!_isSetUp)
			return;

		_time += Time.deltaTime;

		// ユニットの足元に付いていく
		if (_unitObj != null)
			transform.position = _unitObj.transform.position;

		// アイコンを脈打たせる
		if (_iconObj != null)
			_iconObj.transform.localScale = _iconDefaultScale * (1f + _iconPulseScale * Mathf.Abs(Mathf.Sin(_time * _iconPulseSpeed)));

		if (_time >= _lifeTime || _unitObj == null)
		{
			_isSetUp = false;
			Destroy(gameObject);
		}
	}

	void OnDestroy()
	{
		if (_iconObj != null)
			_iconObj.transform.localScale = _iconDefaultScale;
	}
}
