using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ファイル(静的データCSVなど)のダウンロード
/// ダウンロードリストのファイルを取得して InterfaceFileIO.eUse.BaseDownload/savePath に保存する
/// </summary>
public class LanritecWWWDlRes
{
	private const string _tagLog = "LanritecWWWDlRes";

	/// <summary>
	/// ダウンロードリストのファイル1件
	/// </summary>
	public class DlList
	{
		public string	url;				// 取得先
		public string	savePath;			// 保存先（BaseDownloadからの相対パス）
		public int		size;				// サイズ
		public string	hash;				// ハッシュ値
		public bool		checkExistResHash;	// 保存済みファイルのハッシュを照合して、一致すればダウンロードしない
		public bool		checkDlHash;		// ダウンロードしたデータのハッシュを照合する
	}

	/// <summary>
	/// リストのファイルをダウンロードして保存する。最後にtrue(成功)/false(失敗)を返す
	/// </summary>
	public static IEnumerator CrDownload(List<DlList> list)
	{
		bool success = true;
		long total = 0;
		foreach (DlList dl in list) {
			total += dl.size;
		}
		long done = 0;
		for (int i = 0; i < list.Count; i++) {
			DlList dl = list[i];
			LanritecCommStatus.SetResourceDownloadInfo(LanritecCommStatus.eResDlType.BulkDownload, dl.savePath, done, total, list.Count, i + 1);

			if (!NeedDownload(dl)) {
				done += dl.size;
				continue;
			}
			IEnumerator cr = LanritecDlRes.CrDownloadBytes(dl.url);
			while (cr.MoveNext()) {
				yield return cr.Current;
			}
			byte[] data = cr.Current as byte[];
			if (data == null) {
				success = false;
				continue;
			}
			if (dl.checkDlHash && LanritecDlResSave.MakeHash(data) != dl.hash) {
				LanritecDebug.LogWarning("ダウンロードデータのハッシュ不一致: " + dl.savePath, _tagLog);
				success = false;
				continue;
			}
			LanritecDlResSave.Save(dl.savePath, data);
			done += dl.size;
		}
		yield return success;
	}

	private static bool NeedDownload(DlList dl)
	{
		if (!LanritecStorage.Exist(InterfaceFileIO.eUse.BaseDownload, dl.savePath)) {
			return true;
		}
		if (!dl.checkExistResHash) {
			return false;
		}
		byte[] data = LanritecDlResSave.Load(dl.savePath);
		return data == null || LanritecDlResSave.MakeHash(data) != dl.hash;
	}
}
