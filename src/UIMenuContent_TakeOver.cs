/*
 * Offers two take-over choices: one switches the menu to the password-issue content, the other
 * opens a popup window prefab under the UIRoot-tagged object. Both first check the UI event
 * manager.
 */
using UnityEngine;

public class UIMenuContent_TakeOver : MonoBehaviour
{
	private UIMenuManager _mMgr;
	[SerializeField]
	private GameObject _takeoverWindowPref;

    void Awake()
    {
        _mMgr = GameObject.FindGameObjectWithTag("UIManager").GetComponent<UIMenuManager>();
    }

	void Start()
    {
    
    }

    void Update()
    {

    }
    
    public void OnPushTo()
    {
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false))
		{
			return;
		}
        _mMgr.ChangeContent(UIMenuManager.eContent.IssuePass, false);
    }
    
    public void OnPushFrom()
    {
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false))
		{
			return;
		}
		GameObject obj = GameObject.FindGameObjectWithTag("UIRoot");
		UIMenuWindow popupWindow = NGUITools.AddChild(obj, _takeoverWindowPref).GetComponent<UIMenuWindow>();
    }
}
