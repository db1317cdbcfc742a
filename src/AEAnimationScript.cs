using UnityEngine;
using System.Collections;

/// <summary>
/// HEDGE-Core（アニメーションエディタ）用のAEアニメーション
///  AfterEffectAnimation に、イベントから呼ぶ操作（不透明度の変化）を足したもの
/// </summary>
public class AEAnimationScript : AfterEffectAnimation
{
	private Coroutine _crOpacity;

	/// <summary>
	/// 全レイヤーの不透明度を from から to へ time 秒で変える
	/// </summary>
	public void AEAnimationOpacity(float from, float to, float time)
	{
		if (_crOpacity != null)
			StopCoroutine(_crOpacity);
		_crOpacity = StartCoroutine(CrOpacity(from, to, time));
	}

	private IEnumerator CrOpacity(float from, float to, float time)
	{
		float t = 0f;
		while (t < time)
		{
			SetOpacity(Mathf.Lerp(from, to, t / time));
			t += Time.deltaTime;
			yield return null;
		}
		SetOpacity(to);
		_crOpacity = null;
	}

	private void SetOpacity(float alpha)
	{
		foreach (AEFootage footage in _footages)
		{
			Color c = footage.color;
			c.a = alpha;
			footage.color = c;
		}
	}
}
