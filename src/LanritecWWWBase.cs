using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// WWW通信の実行クラス
/// POSTを送信し、完了・エラー・タイムアウト・キャンセル・未接続をコールバックで通知する
/// </summary>
public abstract class LanritecWWWBase : MonoBehaviour
{
	private const string _tagLogWWW = "LanritecWWWBase";

	/// <summary>
	/// 通信結果の通知先
	/// </summary>
	public interface LanritecWWWCallback {
		void OnFinish(WWW www);
		void OnError(WWW www);
		void OnTimeout();
		void OnCancel();
		void OnNotConnected();
	}

	private WWW						_www;
	private LanritecWWWCallback		_wwwCallback;

	/// <summary>
	/// 通信中かどうか
	/// </summary>
	protected bool IsHttpBusy {
		get { return _wwwCallback != null; }
	}

	/// <summary>
	/// HTTP POSTを開始する（結果はcbへ通知）
	/// </summary>
	/// <param name="url">送信先</param>
	/// <param name="body">送信ボディ（URLエンコード済み）</param>
	/// <param name="headers">追加ヘッダー</param>
	/// <param name="cb">通知先</param>
	/// <param name="timeout">タイムアウト秒（0以下なら無制限）</param>
	protected void StartHttpPost(string url, string body, Dictionary<string, string> headers,
								 LanritecWWWCallback cb, float timeout)
	{
		StartCoroutine(CrHttpPost(url, body, headers, cb, timeout));
	}

	private IEnumerator CrHttpPost(string url, string body, Dictionary<string, string> headers,
								   LanritecWWWCallback cb, float timeout)
	{
		_wwwCallback = cb;

		// 端末がネットワーク未接続
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			LanritecDebug.LogWarning("ネットワーク未接続: " + url, _tagLogWWW);
			_wwwCallback = null;
			cb.OnNotConnected();
			yield break;
		}

		byte[] postData = Encoding.UTF8.GetBytes(body ?? string.Empty);
		_www = new WWW(url, postData, headers);
		float startTime = Time.realtimeSinceStartup;

		while (!_www.isDone) {
			if (timeout > 0.0f && (Time.realtimeSinceStartup - startTime) >= timeout) {
				LanritecDebug.LogWarning("通信タイムアウト: " + url, _tagLogWWW);
				_www.Dispose();
				_www = null;
				_wwwCallback = null;
				cb.OnTimeout();
				yield break;
			}
			yield return null;
		}

		WWW www = _www;
		_www = null;
		_wwwCallback = null;
		if (!string.IsNullOrEmpty(www.error)) {
			LanritecDebug.LogWarning("通信エラー: " + url + " " + www.error, _tagLogWWW);
			cb.OnError(www);
		}
		else {
			cb.OnFinish(www);
		}
		www.Dispose();
	}

	/// <summary>
	/// 通信中に破棄された場合は通信をキャンセル扱いにする
	/// </summary>
	protected virtual void OnDestroy()
	{
		if (_wwwCallback == null) {
			return;
		}
		LanritecWWWCallback cb = _wwwCallback;
		_wwwCallback = null;
		if (_www != null) {
			_www.Dispose();
			_www = null;
		}
		cb.OnCancel();
	}
}
