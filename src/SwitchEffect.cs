/*
 * Plays every child particle system on start, then counts two timers down each frame: when
 * switch_timer reaches zero SecondEffect is activated, and when first_end_timer reaches zero
 * FirstEffect is destroyed, each only once.
 */
using UnityEngine;

public class SwitchEffect : MonoBehaviour
{
    //切り替えタイマー（切り替えエフェクトの再生開始時をセロとする）
    public float switch_timer = 0.0f;
    //先に再生するパーティクルの再生終了までの時間
    public float first_end_timer = 0.0f;
    //先に再生させるエフェクト
    public GameObject FirstEffect = null;
    //後から再生させるエフェクト
    public GameObject SecondEffect = null;

    //切り替えを行ったかどうか
    bool is_switched = false;
    //先のパーティクルの再生が終わったかどうか
    bool is_first_end = false;

    // Use this for initialization
    void Start()
    {
        //子オブジェクトのすべてのパーティクルシステムをPlayする
        ParticleSystem[] childPS = GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem ps in childPS)
        {
            ps.Play();
        }
    }

    void LateUpdate()
    {
        if (is_switched == false)
        {
            switch_timer -= Time.deltaTime;
            // A timer left at its default zero fires on the first frame.
            if (switch_timer <= 0.0f)
            {
                SecondEffect.SetActive(true);
                is_switched = true;
            }
        }
        // This runs independently of the switch, so FirstEffect may be destroyed before or after
        // SecondEffect appears.
        if (is_first_end == false)
        {
            first_end_timer -= Time.deltaTime;
            if (first_end_timer <= 0.0f)
            {
                DestroyObject(FirstEffect);
                is_first_end = true;
            }
        }
    }
}
