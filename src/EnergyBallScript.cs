using UnityEngine;
using System;

/// <summary>
/// 倒した敵から落ちるドロップ（エナジーボール・コイン・素材・宝箱）
/// 落下して少し待った後、UIの取得先へ飛んでいき、着いたら取得を反映して消える
/// </summary>
public class EnergyBallScript : MonoBehaviour
{
	public enum Type
	{
		COIN,		// コイン：BattleManager.AddCoin
		MATERIAL,	// 素材：演出のみ（取得はバトル終了API）
		TRANSFORM,	// エナジーボール：変身ゲージ加算
		TRESURE,	// 宝箱：BattleManager.AddTresure
	}

	private enum eState
	{
		None,
		Delay,
		Drop,
		Wait,
		Fly,
		End,
	}

	/// <summary>
	/// 落下先の横幅（発生位置から左右）
	/// </summary>
	public float drop_rangeW = 1.5f;
	/// <summary>
	/// 落下の跳ね上がる高さ
	/// </summary>
	public float drop_rangeH = 1.0f;
	/// <summary>
	/// 着いた時に加算する変身ゲージ量（TRANSFORM）
	/// </summary>
	public float AddTransformValue;

	[SerializeField] private float _dropTime = 0.5f;	// 落下時間
	[SerializeField] private float _waitTime = 0.4f;	// 落下後の待ち
	[SerializeField] private float _flyTime = 0.5f;		// 取得先へ飛ぶ時間

	private Type		_type;
	private GameObject	_targetObj;
	private int			_value;			// 宝箱のレア度など
	private Action		_onArrive;
	private eState		_state = eState.None;
	private float		_time;
	private Vector3		_startPos;
	private Vector3		_dropPos;
	private float		_jumpH;

	/// <summary>
	/// ドロップ開始
	/// </summary>
	/// <param name="type">種類</param>
	/// <param name="fromObj">落としたユニット</param>
	/// <param name="targetObj">飛んでいく先（UI）</param>
	/// <param name="value">宝箱ならレア度</param>
	/// <param name="onArrive">着いた時の追加処理</param>
	/// <param name="delay">開始までの秒数</param>
	public void SetUp(Type type, GameObject fromObj, GameObject targetObj, int value, Action onArrive = null, float delay = 0f)
	{
		_type = type;
		_targetObj = targetObj;
		_value = value;
		_onArrive = onArrive;
		_time = 0f;
		_state = (delay > 0f) ? eState.Delay : eState.Drop;
		if (_state == eState.Delay)
			_time = -delay;
		_startPos = transform.position;
		// 落下点は落としたユニットの足元付近
		float groundY = (fromObj != null) ? fromObj.transform.position.y : _startPos.y;
		_dropPos = new Vector3(_startPos.x + UnityEngine.Random.Range(-drop_rangeW, drop_rangeW), groundY, _startPos.z);
		_jumpH = -1f;
	}

	void Update()
	{
		switch (_state)
		{
		case eState.Delay:
			_time += Time.deltaTime;
			if (_time >= 0f)
			{
				_time = 0f;
				_state = eState.Drop;
			}
			break;

		case eState.Drop:
			if (_jumpH < 0f)
			{
				// SetUp後に外から変更された落下範囲を反映
				_jumpH = UnityEngine.Random.Range(0f, drop_rangeH);
				_dropPos.x = Mathf.Clamp(_dropPos.x, _startPos.x - drop_rangeW, _startPos.x + drop_rangeW);
			}
			_time += Time.deltaTime;
			{
				float t = (_dropTime > 0f) ? Mathf.Clamp01(_time / _dropTime) : 1f;
				Vector3 pos = Vector3.Lerp(_startPos, _dropPos, t);
				pos.y += _jumpH * 4f * t * (1f - t);	// 放物線
				transform.position = pos;
				if (t >= 1f)
				{
					_time = 0f;
					_state = eState.Wait;
				}
			}
			break;

		case eState.Wait:
			_time += Time.deltaTime;
			if (_time >= _waitTime)
			{
				_time = 0f;
				_startPos = transform.position;
				_state = eState.Fly;
			}
			break;

		case eState.Fly:
			_time += Time.deltaTime;
			{
				float t = (_flyTime > 0f) ? Mathf.Clamp01(_time / _flyTime) : 1f;
				transform.position = Vector3.Lerp(_startPos, GetTargetWorldPos(), t * t);
				if (t >= 1f)
				{
					Arrive();
				}
			}
			break;
		}
	}

	/// <summary>
	/// 取得先（UI）の位置をバトル画面の座標にする
	/// </summary>
	private Vector3 GetTargetWorldPos()
	{
		if (_targetObj == null)
			return _startPos;

		Camera uiCam = null;
		Camera[] cams = Camera.allCameras;
		for (int i = 0; i < cams.Length; i++)
		{
			if (cams[i] != Camera.main && (cams[i].cullingMask & (1 << _targetObj.layer)) != 0 && cams[i].GetComponent<UICamera>() != null)
			{
				uiCam = cams[i];
				break;
			}
		}
		Camera mainCam = Camera.main;
		if (uiCam == null || mainCam == null)
			return _targetObj.transform.position;

		Vector3 screen = uiCam.WorldToScreenPoint(_targetObj.transform.position);
		screen.z = Mathf.Abs(transform.position.z - mainCam.transform.position.z);
		return mainCam.ScreenToWorldPoint(screen);
	}

	/// <summary>
	/// 取得先に着いた
	/// </summary>
	private void Arrive()
	{
		_state = eState.End;

		GameObject bmObj = GameObject.FindWithTag("BattleManager");
		BattleManager b_Mgr = (bmObj != null) ? bmObj.GetComponent<BattleManager>() : null;

		switch (_type)
		{
		case Type.COIN:
			if (b_Mgr != null)
				b_Mgr.AddCoin();
			break;
		case Type.TRESURE:
			if (b_Mgr != null)
				b_Mgr.AddTresure(1, _value);
			break;
		case Type.TRANSFORM:
			GameObject pcObj = GameObject.FindWithTag("PlayerController");
			PlayerController p_Con = (pcObj != null) ? pcObj.GetComponent<PlayerController>() : null;
			if (p_Con != null)
				p_Con.SetTFGaugeValue(AddTransformValue);
			break;
		case Type.MATERIAL:
		default:
			break;
		}

		if (_onArrive != null)
			_onArrive();

		Destroy(gameObject);
	}
}
