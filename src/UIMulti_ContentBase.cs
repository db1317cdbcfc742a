/*
 * Shared base for the lobby content panels: it caches the managers in Awake and calls the virtual
 * Init from Start.
 */
using UnityEngine;

/// <summary>
/// UIMultiManagerのコンテンツの基底クラス.
/// </summary>
public class UIMulti_ContentBase : MonoBehaviour {

	protected readonly string 	_tagLog = "MultiWindow";

	protected UIMultiManager 	_mMgr;
	protected UIMultiWindow 	_window;


	#region UIMultiWindowの継承
	private void Awake() {
		_mMgr = GameObject.FindWithTag("UIManager").GetComponent<UIMultiManager>();
		// The window is looked up three transform levels up, so every panel must sit at exactly
		// that depth under UIMultiWindow.
		_window = transform.parent.parent.parent.gameObject.GetComponent<UIMultiWindow>();
	}

	private void Start() {
		Init();
	}

	public virtual void Init() {
	}

	#endregion

}
