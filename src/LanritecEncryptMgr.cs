using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// 暗号化・ハッシュ
/// MakeHash : UTF-8文字列のSHA-256を小文字16進(64文字)で返す（APIの sig / HASH ヘッダー、保存データの改ざんチェック）
/// Encrypt/Decrypt : AES-256-CBC(PKCS7)。鍵は鍵文字列のSHA-256、IVはIV文字列のMD5。暗号文はBase64
/// </summary>
public static class LanritecEncryptMgr
{
	private const string _tagLog = "LanritecEncryptMgr";
	private const string _passwordChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

	public static string MakeHash(string src)
	{
		using (SHA256 sha = SHA256.Create()) {
			byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(src ?? string.Empty));
			StringBuilder sb = new StringBuilder(hash.Length * 2);
			foreach (byte b in hash) {
				sb.Append(b.ToString("x2"));
			}
			return sb.ToString();
		}
	}

	public static string Encrypt(string plain, string key, string iv)
	{
		try {
			using (Aes aes = CreateAes(key, iv))
			using (ICryptoTransform enc = aes.CreateEncryptor()) {
				byte[] src = Encoding.UTF8.GetBytes(plain ?? string.Empty);
				byte[] dst = enc.TransformFinalBlock(src, 0, src.Length);
				return Convert.ToBase64String(dst);
			}
		}
		catch (Exception e) {
			LanritecDebug.LogWarning("暗号化失敗 " + e.Message, _tagLog);
			return string.Empty;
		}
	}

	public static string Decrypt(string encrypted, string key, string iv)
	{
		try {
			using (Aes aes = CreateAes(key, iv))
			using (ICryptoTransform dec = aes.CreateDecryptor()) {
				byte[] src = Convert.FromBase64String(encrypted ?? string.Empty);
				byte[] dst = dec.TransformFinalBlock(src, 0, src.Length);
				return Encoding.UTF8.GetString(dst);
			}
		}
		catch (Exception e) {
			LanritecDebug.LogWarning("復号失敗 " + e.Message, _tagLog);
			return string.Empty;
		}
	}

	/// <summary>
	/// 英数字のランダムなパスワードを生成する
	/// </summary>
	public static string GeneratePassword(int length)
	{
		StringBuilder sb = new StringBuilder(length);
		byte[] rnd = new byte[Math.Max(length, 0)];
		using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) {
			rng.GetBytes(rnd);
		}
		for (int i = 0; i < rnd.Length; i++) {
			sb.Append(_passwordChars[rnd[i] % _passwordChars.Length]);
		}
		return sb.ToString();
	}

	private static Aes CreateAes(string key, string iv)
	{
		Aes aes = Aes.Create();
		aes.Mode = CipherMode.CBC;
		aes.Padding = PaddingMode.PKCS7;
		using (SHA256 sha = SHA256.Create()) {
			aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key ?? string.Empty));
		}
		using (MD5 md5 = MD5.Create()) {
			aes.IV = md5.ComputeHash(Encoding.UTF8.GetBytes(iv ?? string.Empty));
		}
		return aes;
	}
}
