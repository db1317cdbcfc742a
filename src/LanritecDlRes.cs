using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// アセットバンドルのダウンロード
/// ダウンロードリストのアセットバンドルをLanritecAssetBundleManagerに登録し、
/// is_downloadのものは先にダウンロードしてキャッシュ(BaseDownload/AssetBundle/名前)に保存する
/// </summary>
public class LanritecDlRes
{
	private const string _tagLog = "LanritecDlRes";
	private const string _cacheFolder = "AssetBundle/";

	/// <summary>
	/// ダウンロードリストのアセットバンドル1件
	/// </summary>
	public class ABDlList
	{
		public string	name;			// アセットバンドル名
		public string	url;			// 取得先
		public int		size;			// サイズ
		public string	hash;			// ハッシュ値
		public bool		is_download;	// 事前にダウンロードするか
	}

	/// <summary>
	/// アセットバンドルを登録して事前ダウンロードする。最後にtrue(成功)/false(失敗)を返す
	/// </summary>
	public static IEnumerator CrDownload(List<ABDlList> list)
	{
		bool success = true;
		long total = 0;
		foreach (ABDlList ab in list) {
			LanritecAssetBundleManager.AddAssetBundle(ab);
			if (ab.is_download) {
				total += ab.size;
			}
		}
		long done = 0;
		int count = 0;
		foreach (ABDlList ab in list) {
			if (!ab.is_download) {
				continue;
			}
			count++;
			LanritecCommStatus.SetResourceDownloadInfo(LanritecCommStatus.eResDlType.BulkDownload, ab.name, done, total, list.Count, count);
			if (LoadCache(ab) == null) {
				IEnumerator cr = CrDownloadBytes(ab.url);
				while (cr.MoveNext()) {
					yield return cr.Current;
				}
				byte[] data = cr.Current as byte[];
				if (data == null || !CheckHash(ab, data)) {
					LanritecDebug.LogWarning("アセットバンドルのダウンロード失敗: " + ab.name, _tagLog);
					success = false;
					continue;
				}
				LanritecDlResSave.Save(GetCacheFile(ab.name), data);
			}
			done += ab.size;
		}
		yield return success;
	}

	/// <summary>
	/// キャッシュ済みのアセットバンドルを読む（無い・ハッシュ不一致ならnull）
	/// </summary>
	public static byte[] LoadCache(ABDlList ab)
	{
		byte[] data = LanritecDlResSave.Load(GetCacheFile(ab.name));
		if (data == null || !CheckHash(ab, data)) {
			return null;
		}
		return data;
	}

	public static string GetCacheFile(string abName)
	{
		return _cacheFolder + abName;
	}

	/// <summary>
	/// URLからデータを取得する。最後のCurrentが取得したbyte[]（失敗ならnull）
	/// </summary>
	public static IEnumerator CrDownloadBytes(string url)
	{
		float timeout = LanritecAppCfg.Instance != null ? LanritecAppCfg.Instance.CommCfg.TimeoutDlRes : 0.0f;
		float start = Time.realtimeSinceStartup;
		using (WWW www = new WWW(url)) {
			while (!www.isDone) {
				if (timeout > 0.0f && Time.realtimeSinceStartup - start >= timeout) {
					LanritecDebug.LogWarning("ダウンロードタイムアウト: " + url, _tagLog);
					yield return null;
					yield break;
				}
				yield return null;
			}
			if (!string.IsNullOrEmpty(www.error)) {
				LanritecDebug.LogWarning("ダウンロード失敗: " + url + " " + www.error, _tagLog);
				yield return null;
				yield break;
			}
			yield return www.bytes;
		}
	}

	private static bool CheckHash(ABDlList ab, byte[] data)
	{
		if (string.IsNullOrEmpty(ab.hash)) {
			return true;
		}
		return LanritecDlResSave.MakeHash(data) == ab.hash;
	}
}
