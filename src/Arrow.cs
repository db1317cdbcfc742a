/*
 * Flies an arrow from the shooter toward its target. Init places the parent marker on the target
 * and turns the arrow by yaw only. It then tweens the arrow from the shooter-to-target offset down
 * to zero over _spd seconds. Touching the target reports a sthit to the shooter's Unit, and either
 * that or Landing destroys the marker along with the arrow under it.
 */
using UnityEngine;

public class Arrow : MonoBehaviour 
{
	TweenPosition _bulletTween;
	Transform _MarkerTF;
	GameObject _unitObject;
	GameObject _targetObject;

	[SerializeField]
	float _spd = 0.8f;

	void Awake()
	{
		_MarkerTF = this.transform.parent;
		_bulletTween = this.GetComponent<TweenPosition>();
	}
	

	public void Init(GameObject unitObj, GameObject targetObj)
	{
		_unitObject = unitObj;
		_targetObject = targetObj;

		_MarkerTF.position = _targetObject.transform.position;

		Vector3 direction = _targetObject.transform.position - _unitObject.transform.position;

		// Negating x before Atan2(z, x) turns a direction of (1, 0, 1) into Atan2(1, -1), which is
		// a yaw of 135 degrees.
		direction.x *= -1;

		float angle = Mathf.Atan2(direction.z, direction.x);

		this.transform.rotation = Quaternion.Euler (0f, angle * Mathf.Rad2Deg, 0f);

		_bulletTween.from = direction;
		_bulletTween.to = Vector3.zero;

		_bulletTween.duration = _spd;
		_bulletTween.PlayForward ();
	}



	//=================================================
	//着弾時のイベント
	//=================================================
	public void Landing()
	{ 
		Destroy (_MarkerTF.gameObject);
	}
	
	void OnTriggerEnter(Collider col)
	{
		if (col.gameObject == _targetObject) {
			_unitObject.GetComponent<Unit> ().Hit (SpineManager.TagName.sthit);
			Destroy (_MarkerTF.gameObject);
		}
	}

} 
