using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;

/// <summary>
/// アセットバンドルのロード
/// アセットバンドルのデータは、アセットをファイルとして入れたzipアーカイブ:
///   .prefab → 空のプレハブ、.mat → マテリアル、.asset → ScriptableObject（JSON、クラス名は m_Script、アセット参照は同じアセットバンドルのファイル名）、.txt .csv .json .bytes など → TextAsset、.png .jpg → Texture2D、.wav .ogg .mp3 → AudioClip（名前は拡張子付きのファイル名）
/// 取得先はダウンロードリストのURL（キャッシュがあればキャッシュ）、リストに無ければ StreamingAssets/AssetBundles/名前、どこにも無ければ空
/// ロードしたものはグループごとに保持し、ReleaseAssetBundle(グループ)でまとめて解放する
/// </summary>
public class LanritecAssetBundleLoader : MonoBehaviour
{
	private const string _tagLog = "LanritecAssetBundleLoader";

	private class LoadedAB
	{
		public InterfaceABCache.eGroup			Group;
		public int								CacheLv;
		public Dictionary<string, Object>		Assets;
	}

	private static LanritecAssetBundleLoader _instance;
	private static readonly Dictionary<string, LoadedAB> _loaded = new Dictionary<string, LoadedAB>();
	private static readonly HashSet<string> _loading = new HashSet<string>();

	/// <summary>
	/// コルーチン実行用のインスタンス（無ければ生成する）
	/// </summary>
	public static LanritecAssetBundleLoader Instance {
		get {
			if (_instance == null) {
				GameObject go = new GameObject("LanritecAssetBundleLoader");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<LanritecAssetBundleLoader>();
			}
			return _instance;
		}
	}

	void Awake()
	{
		if (_instance != null && _instance != this) {
			Destroy(this);
			return;
		}
		_instance = this;
	}

	/// <summary>
	/// アセットバンドルをロードする（ロード済みなら何もしない）
	/// </summary>
	/// <param name="abName">アセットバンドル名</param>
	/// <param name="group">解放の単位</param>
	/// <param name="cacheLv">キャッシュレベル（1以上ならグループ解放でも残す）</param>
	public static IEnumerator CrLoadAssetBundle(string abName, InterfaceABCache.eGroup group, int cacheLv = 0)
	{
		while (_loading.Contains(abName)) {
			yield return null;
		}
		if (_loaded.ContainsKey(abName)) {
			yield break;
		}
		_loading.Add(abName);

		byte[] data = null;
		LanritecDlRes.ABDlList ab = LanritecAssetBundleManager.GetAssetBundleInfo(abName);
		if (ab != null) {
			data = LanritecDlRes.LoadCache(ab);
			if (data == null) {
				IEnumerator cr = LanritecDlRes.CrDownloadBytes(ab.url);
				while (cr.MoveNext()) {
					yield return cr.Current;
				}
				data = cr.Current as byte[];
				if (data != null) {
					LanritecDlResSave.Save(LanritecDlRes.GetCacheFile(abName), data);
				}
			}
		}
		else {
			byte[] local;
			if (LanritecStorage.ReadBinary(InterfaceFileIO.eUse.StreamAsset, "AssetBundles/" + abName, out local) == null) {
				data = local;
			}
			yield return null;	// Unityのロードと同じく、終わるのは次のフレーム以降
		}
		_loading.Remove(abName);

		// 配信されていない（ダウンロードリストにもStreamingAssetsにも無い）アセットバンドルは、中身の無いものとして扱う
		Dictionary<string, Object> assets = data != null ? Unpack(abName, data) : ReadFolder(Path.Combine(Application.streamingAssetsPath, "AssetBundles", abName));
		if (assets == null) {
			yield break;
		}
		_loaded[abName] = new LoadedAB { Group = group, CacheLv = cacheLv, Assets = assets };
		LanritecDebug.Log("アセットバンドルロード: " + abName + " [" + group + "] " + assets.Count + "件", _tagLog);
	}

	/// <summary>
	/// ロード済みアセットバンドルのアセット（キーは拡張子付きファイル名）。未ロードならnull
	/// </summary>
	/// <param name="abName">アセットバンドル名</param>
	/// <param name="errLog">未ロードならエラーログを出すか</param>
	public static Dictionary<string, Object> GetAssetDic(string abName, bool errLog = true)
	{
		LoadedAB ab;
		if (_loaded.TryGetValue(abName, out ab)) {
			return ab.Assets;
		}
		if (errLog) {
			LanritecDebug.LogErrorContinue("アセットバンドルが未ロード: " + abName, _tagLog);
		}
		return null;
	}

	/// <summary>
	/// グループのアセットバンドルを解放する（キャッシュレベル1以上は残す）
	/// </summary>
	public static void ReleaseAssetBundle(InterfaceABCache.eGroup group)
	{
		List<string> release = new List<string>();
		foreach (KeyValuePair<string, LoadedAB> pair in _loaded) {
			if (pair.Value.Group == group && pair.Value.CacheLv <= 0) {
				release.Add(pair.Key);
			}
		}
		foreach (string name in release) {
			_loaded.Remove(name);
		}
	}

	/// <summary>
	/// すべてのアセットバンドルを解放する（再起動時）
	/// </summary>
	public static void ReleaseAll()
	{
		_loaded.Clear();
	}

	[System.Serializable]
	private class ScriptAsset
	{
		public string m_Script;
	}

	private static Dictionary<string, Object> Unpack(string abName, byte[] data)
	{
		Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
		try {
			using (MemoryStream ms = new MemoryStream(data))
			using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Read)) {
				foreach (ZipArchiveEntry entry in zip.Entries) {
					if (string.IsNullOrEmpty(entry.Name)) {
						continue;	// フォルダ
					}
					byte[] bytes;
					using (Stream s = entry.Open())
					using (MemoryStream buf = new MemoryStream()) {
						s.CopyTo(buf);
						bytes = buf.ToArray();
					}
					files[entry.Name] = bytes;
				}
			}
			return MakeAssets(files);
		}
		catch (System.Exception e) {
			LanritecDebug.LogErrorContinue("アセットバンドルの展開失敗: " + abName + " " + e.Message, _tagLog);
			return null;
		}
	}

	/// <summary>
	/// StreamingAssets/AssetBundles/名前 のフォルダ（展開済みのアセットバンドル）。無ければ空
	/// </summary>
	private static Dictionary<string, Object> ReadFolder(string path)
	{
		Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
		if (Directory.Exists(path)) {
			foreach (string file in Directory.GetFiles(path)) {
				files[Path.GetFileName(file)] = File.ReadAllBytes(file);
			}
		}
		return MakeAssets(files);
	}

	/// <summary>
	/// アセットバンドルのファイル（キーは拡張子付きファイル名）からアセットを作る
	/// ScriptableObject（.asset）が他のアセットを参照するフィールドは、JSONでは同じアセットバンドルのファイル名（文字列）
	/// </summary>
	private static Dictionary<string, Object> MakeAssets(Dictionary<string, byte[]> files)
	{
		Dictionary<string, Object> assets = new Dictionary<string, Object>();
		foreach (KeyValuePair<string, byte[]> file in files) {
			assets[file.Key] = MakeAsset(file.Key, file.Value);
		}
		foreach (KeyValuePair<string, byte[]> file in files) {
			if (assets[file.Key] is ScriptableObject) {
				LinkReferences(assets[file.Key], Encoding.UTF8.GetString(file.Value), assets);
			}
		}
		return assets;
	}

	/// <summary>
	/// ScriptableObjectのアセット参照（ファイル名）を、同じアセットバンドルのアセットにつなぐ
	/// </summary>
	private static void LinkReferences(Object asset, string json, Dictionary<string, Object> assets)
	{
		Dictionary<string, object> fields = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
		foreach (KeyValuePair<string, object> field in fields) {
			string fileName = field.Value as string;
			System.Reflection.FieldInfo info = asset.GetType().GetField(field.Key, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
			Object target;
			if (fileName != null && info != null && typeof(Object).IsAssignableFrom(info.FieldType)
				&& assets.TryGetValue(fileName, out target) && info.FieldType.IsInstanceOfType(target)) {
				info.SetValue(asset, target);
			}
		}
	}

	private static Object MakeAsset(string fileName, byte[] bytes)
	{
		string ext = Path.GetExtension(fileName).ToLowerInvariant();
		Object asset;
		if (ext == ".prefab") {
			// プレハブ: 絵やレイアウトは無く、求められた部品を持つ空の代用品（スタンドインのプレースホルダ）
			return Engine.CreatePlaceholderAsset(Path.GetFileNameWithoutExtension(fileName));
		}
		if (ext == ".asset") {
			// ScriptableObject: JSON、クラス名は m_Script
			string json = Encoding.UTF8.GetString(bytes);
			ScriptAsset script = JsonUtility.FromJson<ScriptAsset>(json);
			asset = ScriptableObject.CreateInstance(script.m_Script);
			JsonUtility.FromJsonOverwrite(json, asset);
			asset.name = Path.GetFileNameWithoutExtension(fileName);
			return asset;
		}
		if (ext == ".png" || ext == ".jpg" || ext == ".jpeg") {
			Texture2D tex = new Texture2D(2, 2);
			tex.LoadImage(bytes);
			asset = tex;
		}
		else if (ext == ".wav" || ext == ".ogg" || ext == ".mp3") {
			asset = AudioClip.Create(Path.GetFileNameWithoutExtension(fileName), 1, 1, 44100, false);
		}
		else if (ext == ".mat") {
			asset = new Material(Shader.Find(Path.GetFileNameWithoutExtension(fileName)));
		}
		else if (ext == ".bytes") {
			asset = new TextAsset(bytes);
		}
		else {
			asset = new TextAsset(Encoding.UTF8.GetString(bytes));
		}
		asset.name = Path.GetFileNameWithoutExtension(fileName);
		return asset;
	}
}
