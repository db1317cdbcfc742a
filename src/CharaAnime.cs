/*
 * Shows a character portrait with a separate eye layer and plays a short blink on it.
 * SetCharaTexture loads the body texture and three eye frames from asset dictionaries built from
 * one base name, then places both layers. SetEyeAnime resets the timer and shows the eye layer,
 * and Update then steps through the frames and hides the layer when the cycle ends.
 */
using UnityEngine;

public class CharaAnime : MonoBehaviour
{
	[SerializeField]
	private UITexture _chara;

	[SerializeField]
	private UITexture _eye;

	/// <summary>
	/// Starts past 0.5, so the first Update hides the eye layer until SetEyeAnime resets it.
	/// </summary>
	private float timer = 1f;

	private Texture[] _eyeTex = new Texture[3];

	public void SetCharaTexture(string abBase, int bx, int by, int fx, int fy)
	{
		string key = abBase;
		string key2 = abBase + ".png";
		_chara.mainTexture = LanritecAssetBundleLoader.GetAssetDic(key, false)[key2] as Texture;
		if (_chara.mainTexture == null)
		{
			LanritecDebug.LogError("キャラ立ち絵がロードされていません");
		}
		for (int i = 0; i < 3; i++)
		{
			// For i = 0 the bundle key is abBase + "_mepachi01" and the asset name is the same
			// with ".png" appended; the frames are numbered 01 to 03.
			key = abBase + "_mepachi" + (i + 1).ToString("00");
			key2 = abBase + "_mepachi" + (i + 1).ToString("00") + ".png";
			_eyeTex[i] = LanritecAssetBundleLoader.GetAssetDic(key, false)[key2] as Texture;
			if (_eyeTex[i] == null)
			{
				LanritecDebug.LogError("キャラ立ち絵がロードされていません");
			}
		}
		_chara.MakePixelPerfect();
		_chara.transform.localPosition = new Vector3(bx, by, 0f);
		_eye.transform.localPosition = new Vector3(fx, fy, 0f);
		// The eye layer starts on the first frame before any blink runs.
		_eye.mainTexture = _eyeTex[0];
		_eye.MakePixelPerfect();
	}

	public void SetEyeAnime()
	{
		timer = 0f;
		_eye.enabled = true;
	}

	private void Update()
	{
		timer += Time.deltaTime;
		// Each frame lasts 0.1 s and the order is 0, 1, 2, 1, 0, so a blink lasts 0.5 s.
		if (timer < 0.1f)
		{
			_eye.mainTexture = _eyeTex[0];
		}
		else if (timer < 0.2f)
		{
			_eye.mainTexture = _eyeTex[1];
		}
		else if (timer < 0.3f)
		{
			_eye.mainTexture = _eyeTex[2];
		}
		else if (timer < 0.4f)
		{
			_eye.mainTexture = _eyeTex[1];
		}
		else if (timer < 0.5f)
		{
			_eye.mainTexture = _eyeTex[0];
		}
		else
		{
			// The timer keeps growing after this, so the layer stays hidden on every frame until
			// SetEyeAnime resets it.
			_eye.enabled = false;
		}
	}
}
