/*
 * Shows a text or image whose alpha can be set, and destroys its own GameObject either when
 * disabled or after a 0.5 delay once OnTweenEnd is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class DamageValue : MonoBehaviour
{
    Text ThisText;
    Image Image;

    void Awake()
    {
        ThisText = GetComponent<Text>();
        Image = GetComponent<Image>();
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnDisable()
    {
        Destroy(this.gameObject);
    }

    public void OnTweenEnd()
    {
        StartCoroutine(LanritecUtil.Instance.DelayAction(0.5f, () => {
            Destroy(this.gameObject);
        }));
    }

    public void SetAlpha(float value)
    {
        if(ThisText != null)
        {
            // The value is on a 0–255 scale and is truncated, so 127.6 gives alpha 127; the RGB is
            // always reset to white.
            ThisText.color = new Color32(255, 255, 255, (byte)value);
        }
        if(Image != null)
        {
            Image.color = new Color32(255, 255, 255, (byte)value);
        }
    }
}
