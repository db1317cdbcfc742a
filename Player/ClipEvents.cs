// The events of the animation clips that the editor held (AnimationEvent): when a played state that has events reaches
// the end of its clip, its functions are sent to the receiver, once per play.
using System.Collections.Generic;
using UnityEngine;

public class ClipEvents : MonoBehaviour
{
	public Animator Animator;
	public GameObject Receiver;
	readonly Dictionary<int, string[]> _events = new Dictionary<int, string[]>();
	int _hash;
	float _last = float.MaxValue;
	bool _sent;

	/// <summary>Adds ClipEvents for an Animator whose clips send functions to receiver.</summary>
	public static ClipEvents For(Animator animator, GameObject receiver)
	{
		ClipEvents e = animator.gameObject.AddComponent<ClipEvents>();
		e.Animator = animator;
		e.Receiver = receiver;
		return e;
	}

	public ClipEvents On(string state, params string[] functions) { _events[Animator.StringToHash(state)] = functions; return this; }

	void Update()
	{
		if (Animator == null || !Animator.enabled) return;
		AnimatorStateInfo s = Animator.GetCurrentAnimatorStateInfo(0);
		if (s.shortNameHash != _hash || s.normalizedTime < _last) { _hash = s.shortNameHash; _sent = false; }
		_last = s.normalizedTime;
		if (_sent || s.normalizedTime < 1f || !_events.TryGetValue(s.shortNameHash, out string[] functions)) return;
		_sent = true;
		foreach (string f in functions) Receiver.SendMessage(f, SendMessageOptions.DontRequireReceiver);
	}
}
