using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 汎用ユーティリティ（コルーチン用の遅延実行）
/// 呼び出し側のMonoBehaviourでStartCoroutineして使う
/// </summary>
public class LanritecUtil
{
	private static readonly LanritecUtil _instance = new LanritecUtil();

	public static LanritecUtil Instance {
		get { return _instance; }
	}

	/// <summary>
	/// 指定秒数待ってからactionを実行する
	/// </summary>
	public IEnumerator DelayAction(float waitTime, Action action)
	{
		if (waitTime > 0.0f) {
			yield return new WaitForSeconds(waitTime);
		}
		if (action != null) {
			action();
		}
	}

	/// <summary>
	/// 指定フレーム数待ってからactionを実行する
	/// </summary>
	public IEnumerator DelayFrame(int frame, Action action)
	{
		for (int i = 0; i < frame; i++) {
			yield return null;
		}
		if (action != null) {
			action();
		}
	}
}
