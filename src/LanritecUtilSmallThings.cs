using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// 細かい便利関数（文字列変換・時間変換など）
/// Str2xxx : 文字列を変換する。変換できなければfalse。
///           permitEmptyがtrueなら、null・空文字は既定値(0/false/空文字)で成功扱いにする
/// </summary>
public static class LanritecUtilSmallThings
{
	private static readonly DateTime _unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	#region 文字列変換
	public static bool Str2int(string src, out int dst, bool permitEmpty = false)
	{
		dst = 0;
		if (string.IsNullOrEmpty(src)) {
			return permitEmpty;
		}
		return int.TryParse(src.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out dst);
	}

	public static bool Str2long(string src, out long dst, bool permitEmpty = false)
	{
		dst = 0;
		if (string.IsNullOrEmpty(src)) {
			return permitEmpty;
		}
		return long.TryParse(src.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out dst);
	}

	public static bool Str2float(string src, out float dst, bool permitEmpty = false)
	{
		dst = 0.0f;
		if (string.IsNullOrEmpty(src)) {
			return permitEmpty;
		}
		return float.TryParse(src.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out dst);
	}

	/// <summary>"1"/"0" または "true"/"false"</summary>
	public static bool Str2bool(string src, out bool dst, bool permitEmpty = false)
	{
		dst = false;
		if (string.IsNullOrEmpty(src)) {
			return permitEmpty;
		}
		string s = src.Trim();
		int num;
		if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out num)) {
			dst = (num != 0);
			return true;
		}
		return bool.TryParse(s, out dst);
	}

	public static bool Str2str(string src, out string dst, bool permitEmpty = false)
	{
		if (string.IsNullOrEmpty(src)) {
			dst = string.Empty;
			return permitEmpty;
		}
		dst = src;
		return true;
	}

	/// <summary>列挙子の名前または数値から変換する</summary>
	public static bool Str2enum<T>(this string src, out T dst, bool permitEmpty = false) where T : struct
	{
		dst = default(T);
		if (string.IsNullOrEmpty(src)) {
			return permitEmpty;
		}
		string s = src.Trim();
		T val;
		if (!Enum.TryParse<T>(s, false, out val)) {
			return false;
		}
		// 名前の場合は定義済みのものだけ
		if (!char.IsDigit(s[0]) && s[0] != '-' && !Enum.IsDefined(typeof(T), val)) {
			return false;
		}
		dst = val;
		return true;
	}

	public static bool IsNullOrWhiteSpace(string src)
	{
		if (src == null) {
			return true;
		}
		for (int i = 0; i < src.Length; i++) {
			// 全角スペースも空白扱い
			if (!char.IsWhiteSpace(src[i]) && src[i] != '\u3000') {
				return false;
			}
		}
		return true;
	}

	/// <summary>改行(CRLF/LF/CR)で分解する</summary>
	public static string[] StrSplitLine(string src)
	{
		if (src == null) {
			return new string[0];
		}
		return src.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
	}

	/// <summary>
	/// コメント(commentMark以降)を削除し、空白・タブ・カンマで分解する
	/// コメントのみ・空行なら要素数0
	/// </summary>
	public static string[] StrDelCommentSplit(string src, string commentMark = "//")
	{
		if (string.IsNullOrEmpty(src)) {
			return new string[0];
		}
		string s = src;
		if (!string.IsNullOrEmpty(commentMark)) {
			int idx = s.IndexOf(commentMark, StringComparison.Ordinal);
			if (idx >= 0) {
				s = s.Substring(0, idx);
			}
		}
		return s.Split(new char[] { ' ', '\t', ',', '\u3000' }, StringSplitOptions.RemoveEmptyEntries);
	}
	#endregion

	#region 時間
	/// <summary>UNIX時間(秒)を端末のローカル時刻に変換する</summary>
	public static DateTime UnixTime2DateTime(long unixTime)
	{
		return _unixEpoch.AddSeconds(unixTime).ToLocalTime();
	}

	/// <summary>UNIX時間(秒)までの残り秒数（サーバ時間基準、過ぎていれば0）</summary>
	public static int GetLeftTime(long unixTime)
	{
		long now = LanritecApi.GetNowTimeConvServer() / 1000;
		long left = unixTime - now;
		if (left < 0) {
			left = 0;
		}
		if (left > int.MaxValue) {
			left = int.MaxValue;
		}
		return (int)left;
	}
	#endregion

	/// <summary>外部ブラウザでURLを開く</summary>
	public static void BootBrowser(string url)
	{
		LanritecDebug.Log("ブラウザ起動: " + url, "LanritecUtilSmallThings");
		Application.OpenURL(url);
	}
}
