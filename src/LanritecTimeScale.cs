/*
 * Wraps Time.timeScale with a remembered speed, pause, toggle and a one-frame step, and keeps a
 * single instance in Awake. _timeScale is the speed that Resume restores, so Pause can set 0
 * without losing it.
 */
using UnityEngine;
using System.Collections;

public class LanritecTimeScale : LanritecSingletonMonoBehaviour
{
    public static LanritecTimeScale Instance;
    bool _flagPause = false;
    float _timeScale = 1;
    string _tagLog;

    private IEnumerator _frameAdvanceCorutine;

    void Awake()
    {
        if (Instance != null)
        {
            LanritecDebug.LogError("シングルトン二重起動");
            Destroy(gameObject);
            return;
        }
        Instance = this;

    }

    void Start()
    {
        _tagLog = GetType().Name;
        // Applies the stored scale, 1 by default, at startup.
        Time.timeScale = _timeScale;

        FinishInitialize();
    }


    private void Update()
    {
    }

    public void SetTimeScale(float timeScale)
    {
        LanritecDebug.Assert(timeScale > 0, "timeScale > 0 でなければならない", _tagLog);

        // Updates both the remembered scale and the live Time.timeScale.
        _timeScale = Time.timeScale = timeScale;
    }

    public void FrameAdvance()
    {
        // A step already in progress is stopped, so only one resume-then-pause is ever pending.
        if (_frameAdvanceCorutine != null)
        {
            StopCoroutine(_frameAdvanceCorutine);
        }

        _frameAdvanceCorutine = CrFrameAdvance();
        StartCoroutine(_frameAdvanceCorutine);
    }

    private IEnumerator CrFrameAdvance()
    {
        Resume();

        // Runs at the remembered speed for exactly one frame, then pauses again.
        yield return null;

        Pause();
        _frameAdvanceCorutine = null;
    }

    public void PauseToggle()
    {
        if (_flagPause)
        {
            Resume();
        }
        else
        {
            Pause();
        }
    }

    public void Pause()
    {
        _flagPause = true;
        Time.timeScale = 0;
    }

    public void Resume()
    {
        _flagPause = false;
        Time.timeScale = _timeScale;
    }

    public bool IsPause()
    {
        return _flagPause;
    }
}
