/*
 * Turns TouchManager events into EventDelegate list calls for the object this script sits on,
 * while it is enabled. The touch, drag and flick-start lists fire only when the nearest raycast
 * hit from the mouse position is this object. Flick direction comes from drag deltas summed
 * between flick start and completion. Update fires the hold list IntervalAction seconds after a
 * press and polls the mouse for double taps. Every handler does nothing while
 * GameManager.OperationProhibition is set.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class LanritecTouchEventTriggerScript : MonoBehaviour {
	public List<EventDelegate> OnDragEvent = new List<EventDelegate>();
	public List<EventDelegate> OnTouchStartEvent = new List<EventDelegate>();
	public List<EventDelegate> OnTouchEndEvent = new List<EventDelegate>();
	public List<EventDelegate> OnFlickStartEvent = new List<EventDelegate>();
	public List<EventDelegate> OnFlickEndEvent = new List<EventDelegate>();
	public List<EventDelegate> OnFlickUpEvent = new List<EventDelegate>();
	public List<EventDelegate> OnFlickDownEvent = new List<EventDelegate>();
	public List<EventDelegate> OnFlickLeftEvent = new List<EventDelegate>();
	public List<EventDelegate> OnFlickRightEvent = new List<EventDelegate>();
	public List<EventDelegate> OnHoldPressEvent = new List<EventDelegate>();

	public List<EventDelegate> OnDoubleTapEvent = new List<EventDelegate>();

	public float IntervalAction = 0.2f;
	/// <summary>
	/// Points at this script during the flick-complete lists and is null otherwise, so a shared
	/// handler can tell which object was flicked.
	/// </summary>
	public static LanritecTouchEventTriggerScript _current;

	Vector2 _total;
	bool _flickFlg;

	public bool Pressed {get; private set;}
	float _nextTime = 0;

	bool _isDoubleTapStart;
	float _doubleTapTime;
	public float TapTime;

	void OnEnable() {
		TouchManager.Instance.Drag += OnDrag;
		TouchManager.Instance.TouchStart += OnTouchStart;
		TouchManager.Instance.TouchEnd += OnTouchEnd;
		TouchManager.Instance.FlickStart += OnFlickStart;
		TouchManager.Instance.FlickComplete += OnFlickComplete;

	}


	void OnDisable() {
		if(TouchManager.Instance != null)
		{
			TouchManager.Instance.Drag -= OnDrag;
			TouchManager.Instance.TouchStart -= OnTouchStart;
			TouchManager.Instance.TouchEnd -= OnTouchEnd;
			TouchManager.Instance.FlickStart -= OnFlickStart;
			TouchManager.Instance.FlickComplete -= OnFlickComplete;
		}
	}

	RaycastHit[] GetTapPointRay()
	{
		// ピックした座標の位置にrayを飛ばして当たり判定を取る
		Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
		RaycastHit[] hits = Physics.RaycastAll (ray);

		// Returns null rather than an empty array when nothing is hit. Otherwise the hits come
		// back sorted nearest first.
		if( hits.Length == 0 ) return null;



		hits =  hits.OrderBy (a => a.distance).ThenBy(a => a.distance).ToArray();

		return hits;

	}
		
	void OnTouchStart(object sender,CustomInputEventArgs e){
		if (GameManager.OperationProhibition) {
			return;
		}


		RaycastHit[] hits = GetTapPointRay();

		if(hits == null) return;

		if (hits [0].transform.gameObject == gameObject) {
			Pressed = true;
			// Arms the hold timer. A press at 10.0 s with the default 0.2 s lets the hold list
			// fire after 10.2 s.
			_nextTime = Time.realtimeSinceStartup + IntervalAction;
			if (OnTouchStartEvent.Count != 0)
				EventDelegate.Execute (OnTouchStartEvent);
		}
	}

	void OnTouchEnd(object sender,CustomInputEventArgs e){
		if (GameManager.OperationProhibition) {
			return;
		}


		// Cleared before the raycast, so a release anywhere stops a pending hold.
		Pressed = false;
		RaycastHit[] hits = GetTapPointRay();
		if(hits == null) return;

		if (hits [0].transform.gameObject == gameObject) {
			if (OnTouchEndEvent.Count != 0)
				EventDelegate.Execute(OnTouchEndEvent);
				
			return;
		}
	}


	void OnDrag(object sender,CustomInputEventArgs e){
		if (GameManager.OperationProhibition) {
			return;
		}

		// Deltas add up while a flick is in progress, even after the pointer has left this object.
		if(_flickFlg)_total += e.Input.DeltaPosition;

		RaycastHit[] hits = GetTapPointRay();
		if(hits == null) return;

		if (hits [0].transform.gameObject == gameObject && OnDragEvent.Count != 0) {
			EventDelegate.Execute (OnDragEvent);
		}
	}

	void OnFlickStart(object sender, FlickEventArgs e) {
		if (GameManager.OperationProhibition) {
			return;
		}
		

		RaycastHit[] hits = GetTapPointRay();

		_flickFlg = true;
		if (hits == null) return;


		if (hits [0].transform.gameObject == gameObject) {
			_flickFlg = true;
			_total = Vector2.zero;
			if (OnFlickStartEvent.Count != 0)
				EventDelegate.Execute (OnFlickStartEvent);
		}
	}

    void OnFlickComplete(object sender, FlickEventArgs e) {
		if (GameManager.OperationProhibition) {
			return;
		}


		if (_flickFlg) {

			// The angle is measured from up. Up to 45 degrees is up, over 45 up to 135 is left or
			// right by the sign of x, and anything larger is down. For example, (-10, 0) gives 90
			// degrees and a left flick.
			var angle = Vector2.Angle (Vector2.up, _total);

			_current = this;
			if (angle <= 45) {

				if(OnFlickUpEvent.Count != 0)
				EventDelegate.Execute (OnFlickUpEvent);
				} else if (45 < angle && 135 >= angle) {
					if (_total.x < 0) {
						if (OnFlickLeftEvent.Count != 0)
							EventDelegate.Execute (OnFlickLeftEvent);
					} else {
						if (OnFlickRightEvent.Count != 0)
							EventDelegate.Execute (OnFlickRightEvent);
					}
				} else {
					if (OnFlickDownEvent.Count != 0)
						EventDelegate.Execute (OnFlickDownEvent);
				}
			

			if(OnFlickEndEvent.Count != 0)
			EventDelegate.Execute(OnFlickEndEvent);
			_current = null;
		}


		// Reset on every completion, so the next flick needs a new start.
		_flickFlg = false;
    }

	void Update(){

		if (GameManager.OperationProhibition) {
			return;
		}


		//長押しで処理
		if( OnHoldPressEvent.Count != 0 && Pressed == true && _nextTime < Time.realtimeSinceStartup) {
			_nextTime = Time.realtimeSinceStartup + IntervalAction;
			if(OnHoldPressEvent != null) 
			{
				EventDelegate.Execute(OnHoldPressEvent);
				// Clearing Pressed makes the hold list fire once per press instead of every
				// interval.
				Pressed = false;
			}
		}

		if (OnDoubleTapEvent.Count != 0) {
			DoubleTapCheck();
		}
	}

	/// <summary>
	/// Polls mouse button 0 directly. A click whose nearest hit has this object's BoxCollider name
	/// arms the check. Another such click within TapTime seconds, counted by adding up deltaTime,
	/// fires the list. Once TapTime has passed, the check disarms.
	/// </summary>
	void DoubleTapCheck(){
		if (GameManager.OperationProhibition) {
			return;
		}
		if (_isDoubleTapStart)
		{
			
			_doubleTapTime += Time.deltaTime;
			
			if (_doubleTapTime < TapTime)
			{
				if (Input.GetMouseButtonDown(0))
				{
					var hits = GetTapPointRay();

					if(hits == null) return;
					
					if (hits[0].collider.name == GetComponent<BoxCollider>().name)
					{
						_isDoubleTapStart = false;
						_doubleTapTime = 0.0f;
						
						//ダブルタップ成功
						if (OnDoubleTapEvent.Count != 0)
							EventDelegate.Execute (OnDoubleTapEvent);
					}
				}
			}
			else
			{
				_isDoubleTapStart = false;
				_doubleTapTime = 0.0f;
			}
		}
		else //ダブルタップ始まりが設定されていない
		{
			//マウスクリック開始で始まりが設定される
			if (Input.GetMouseButtonDown(0))
			{
				var hits = GetTapPointRay();
				//始まりが設定される
				_isDoubleTapStart = hits != null && hits[0].collider.name == GetComponent<BoxCollider>().name;
			}
		}
	}
}
