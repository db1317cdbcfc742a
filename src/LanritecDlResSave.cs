using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

/// <summary>
/// ダウンロードしたリソースの保存
/// 保存はバックグラウンドで行い、IsFinishAutoLoadで全て書き終えたかを確認する
/// </summary>
public static class LanritecDlResSave
{
	private const string _tagLog = "LanritecDlResSave";
	private static readonly List<Task> _saving = new List<Task>();

	/// <summary>
	/// ダウンロードしたデータを保存する（InterfaceFileIO.eUse.BaseDownload 以下）
	/// </summary>
	public static void Save(string filename, byte[] data)
	{
		lock (_saving) {
			_saving.Add(Task.Run(() => {
				System.Exception e = LanritecStorage.WriteBinary(InterfaceFileIO.eUse.BaseDownload, filename, data);
				if (e != null) {
					LanritecDebug.LogWarning("保存失敗: " + filename + " " + e.Message, _tagLog);
				}
			}));
		}
	}

	/// <summary>
	/// 保存中のものがすべて書き終わったか
	/// </summary>
	public static bool IsFinishAutoLoad()
	{
		lock (_saving) {
			_saving.RemoveAll(t => t.IsCompleted);
			return _saving.Count == 0;
		}
	}

	/// <summary>
	/// 保存済みのデータを読む（無ければnull）
	/// </summary>
	public static byte[] Load(string filename)
	{
		lock (_saving) {
			Task.WaitAll(_saving.ToArray());
		}
		if (!LanritecStorage.Exist(InterfaceFileIO.eUse.BaseDownload, filename)) {
			return null;
		}
		byte[] data;
		if (LanritecStorage.ReadBinary(InterfaceFileIO.eUse.BaseDownload, filename, out data) != null) {
			return null;
		}
		return data;
	}

	/// <summary>
	/// データのハッシュ（SHA-256の小文字16進、LanritecEncryptMgr.MakeHashと同じ形式）
	/// </summary>
	public static string MakeHash(byte[] data)
	{
		using (SHA256 sha = SHA256.Create()) {
			byte[] hash = sha.ComputeHash(data ?? new byte[0]);
			StringBuilder sb = new StringBuilder(hash.Length * 2);
			foreach (byte b in hash) {
				sb.Append(b.ToString("x2"));
			}
			return sb.ToString();
		}
	}
}
