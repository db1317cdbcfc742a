/*
 * Base class for singleton components: subclasses call FinishInitialize, and others read
 * IsFinishInitialize.
 */
using UnityEngine;

public abstract class LanritecSingletonMonoBehaviour : MonoBehaviour
{
    protected bool _initialize = false;

    public bool IsFinishInitialize
    {
        get { return _initialize; }
    }

    protected void FinishInitialize()
    {
        _initialize = true;
    }
}
