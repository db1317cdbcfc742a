/*
 * Banner component whose lifecycle and input handlers are all empty.
 */
using UnityEngine;

public class UIExQuestBanner : MonoBehaviour {

	void Awake () {
	
	}

	void Start () {
	
	}

	void Update () {
	
	}

	public void Init ( int groupId, UIExQuest_List eql ) {
	}

	public void OnPushBanner () {
	}
}
