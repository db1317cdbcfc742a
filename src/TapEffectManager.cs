/*
 * Draws touch feedback: a press emits one particle at the touch point and starts a hold effect
 * that follows the pointer until release. Both particle systems are stepped by hand each frame
 * with unscaled time, so they keep animating while the game's time scale is slowed or zero.
 */
using UnityEngine;

public class TapEffectManager : MonoBehaviour
{
    ParticleSystem _tapEffectPtcl;
    ParticleSystem _holdEffectPtcl;

    Camera _tapEffectCamera;

    private Vector3 _tapPos;

    void Awake ()
    {
        _tapEffectPtcl = transform.Find("PointEffect").gameObject.GetComponent<ParticleSystem>();
        _holdEffectPtcl = transform.Find("TapEffect").gameObject.GetComponent<ParticleSystem>();
        _tapEffectCamera = transform.Find("TapEffectCamera").gameObject.GetComponent<Camera>();
    }

    // Use this for initialization
    void Start()
    {
        _holdEffectPtcl.Stop();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            _tapPos = _tapEffectCamera.ScreenToWorldPoint(Input.mousePosition);
            // The depth from the camera conversion is replaced by a fixed z of 10.
            _tapPos.z = 10.0f;

            _tapEffectPtcl.transform.position = _tapPos;
            _tapEffectPtcl.Emit(1);

            _holdEffectPtcl.Play();
        }

        if (Input.GetMouseButton(0))
        {
            _tapPos = _tapEffectCamera.ScreenToWorldPoint(Input.mousePosition);
            _tapPos.z = 10.0f;

            _holdEffectPtcl.transform.position = _tapPos;
        }

        if (Input.GetMouseButtonUp(0))
        {
            _holdEffectPtcl.Stop();
        }

        // Advances each system by the real frame time, including its children, without restarting
        // it.
        _tapEffectPtcl.Simulate(Time.unscaledDeltaTime, true, false);
        _holdEffectPtcl.Simulate(Time.unscaledDeltaTime, true, false);
    }
}
