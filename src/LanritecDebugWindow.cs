/*
 * Opens a copy of a debug window prefab and forwards a community call; the component destroys its
 * own object as soon as it wakes.
 */
using UnityEngine;

/// <summary>
/// デバッグウィンドウ
/// </summary>
public class LanritecDebugWindow : LanritecSingletonMonoBehaviour
{
    public static LanritecDebugWindow Instance;

    [SerializeField] private GameObject _debugWindow;
    private GameObject windowInstance;

    void Awake()
    {
        Destroy(this.gameObject);
    }

    void Start()
    {
        FinishInitialize();
    }

    void Update()
    {
    }

    public void ShowDebugWindow()
    {
        if (_debugWindow != null)
        {
            windowInstance = Instantiate<GameObject>(_debugWindow);
            // Reusing the prefab's name drops the "(Clone)" suffix that Unity adds.
            windowInstance.name = _debugWindow.name;
        }
    }

    public void GoLobi()
    {
        CommunityBridge.officialCommunityHandler();
    }
}
