using System;
using UnityEngine;

/// <summary>
/// タッチ(マウス)入力を監視してイベントを発行する
/// TouchStart/TouchEnd : 押した・離した、Drag : 押したまま動かした、
/// FlickStart : 押したまま一定速度以上で動かし始めた、FlickComplete : フリック中に離した
/// </summary>
public class TouchManager : MonoBehaviour
{
	private const float _flickSpeed = 600.0f;	// フリック判定の速度(画素/秒)

	private static TouchManager _instance;

	public static TouchManager Instance {
		get {
			if (_instance == null) {
				GameObject go = new GameObject("TouchManager");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<TouchManager>();
			}
			return _instance;
		}
	}

	public event EventHandler<CustomInputEventArgs> TouchStart;
	public event EventHandler<CustomInputEventArgs> TouchEnd;
	public event EventHandler<CustomInputEventArgs> Drag;
	public event EventHandler<FlickEventArgs> FlickStart;
	public event EventHandler<FlickEventArgs> FlickComplete;

	private CustomInputEventArgs.TouchInput _input = new CustomInputEventArgs.TouchInput();
	private bool _touching;
	private bool _flicking;
	private Vector2 _startPos;

	void Awake()
	{
		if (_instance != null && _instance != this) {
			Destroy(this);
			return;
		}
		_instance = this;
	}

	void Update()
	{
		Vector2 pos = Input.mousePosition;

		if (Input.GetMouseButtonDown(0)) {
			_touching = true;
			_flicking = false;
			_startPos = pos;
			_input.Position = pos;
			_input.DeltaPosition = Vector2.zero;
			if (TouchStart != null) TouchStart(this, new CustomInputEventArgs(_input));
		}
		else if (_touching && Input.GetMouseButton(0)) {
			_input.DeltaPosition = pos - _input.Position;
			_input.Position = pos;
			if (_input.DeltaPosition != Vector2.zero) {
				if (Drag != null) Drag(this, new CustomInputEventArgs(_input));
				if (!_flicking && Time.deltaTime > 0.0f && _input.DeltaPosition.magnitude / Time.deltaTime >= _flickSpeed) {
					_flicking = true;
					if (FlickStart != null) FlickStart(this, new FlickEventArgs(_startPos, pos - _startPos));
				}
			}
		}

		if (_touching && Input.GetMouseButtonUp(0)) {
			_touching = false;
			_input.DeltaPosition = pos - _input.Position;
			_input.Position = pos;
			if (TouchEnd != null) TouchEnd(this, new CustomInputEventArgs(_input));
			if (_flicking) {
				_flicking = false;
				if (FlickComplete != null) FlickComplete(this, new FlickEventArgs(_startPos, pos - _startPos));
			}
		}
	}
}
