/*
 * Static file helpers over per-purpose storage roots. Each call maps an eUse value to a base
 * folder from a path list built on first use, joins the file name with "/", and does the file
 * operation. Failures come back as the caught Exception rather than thrown, and null means
 * success. Writes first create the file's parent folders. Reads from StreamingAssets on Android go
 * through WWW instead of File.
 */
using System;
using System.IO;
using System.Text;
using System.Linq; // Empty<T>()を使用するため

public class LanritecStorage : InterfaceFileIO
{
	private const string _tagLog = "LanritecStorage";


	public static string GetStoragePath(eUse use)
	{
		// InitPathList runs on first use; the eUse value then indexes the list directly.
		if(!_initialize){
			InitPathList();
		}
		LanritecDebug.Assert((int)use >= 0 || (int)use < 4, "ストレージの用途が不正値", _tagLog);
		return _pathList[(int)use];
	}
	public static string GetStoragePath(eUse use, string filename)
	{
		if(!_initialize){
			InitPathList();
		}
		LanritecDebug.Assert((int)use >= 0 || (int)use < 4, "ストレージの用途が不正値", _tagLog);
		// filename may hold subfolders; "save/a.bin" under root R gives R/save/a.bin.
		return _pathList[(int)use] + "/" + filename;
	}

// バイナリデータ ///////////////////////////////////////////////////////////////////////////
	public static System.Exception WriteBinary(eUse use, string filename, byte[] data)
	{
		LanritecDebug.Assert(use != eUse.StreamAsset, "StreamingAssetsは不可", _tagLog);
		System.Exception res;
		// Parent folders are created first so nested names can be written; if that fails, its
		// exception is returned and nothing is written.
		res = MakeFolderFilename(use, filename);
		if(res != null){
			return res;
		}
		try{
			File.WriteAllBytes(GetStoragePath(use, filename), data);
		}catch(System.Exception e){
			LanritecDebug.LogWarning(e.Message, _tagLog);
			return e;
		}
		return null;
	}
	public static System.Exception ReadBinary(eUse use, string filename, out byte[] data)
	{
		// data is an empty array, not null, on every failure path.
		data = Enumerable.Empty<byte>().ToArray();
		// On Android, StreamingAssets sit inside the APK archive where File cannot open them; WWW
		// reads them, and the empty loop blocks until the read completes.
		if(use == eUse.StreamAsset && UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android){	// Androidは特殊
			using (var www = new UnityEngine.WWW(GetStoragePath(use, filename))){
				while(!www.isDone){}
				if(!string.IsNullOrEmpty(www.error)){
					LanritecDebug.LogWarning(www.error, _tagLog);
					return new System.Exception("ReadStreamingAssets(Binary)");
				}
				data = www.bytes;
			}
		}else{
			try{
				data = File.ReadAllBytes(GetStoragePath(use, filename));
			}catch(System.Exception e){
				LanritecDebug.LogWarning(e.Message, _tagLog);
				return e;
			}
		}
		return null;
	}

// テキストデータ ///////////////////////////////////////////////////////////////////////////
	public static System.Exception WriteText(eUse use, string filename, string text)
	{
		LanritecDebug.Assert(use != eUse.StreamAsset, "StreamingAssetsは不可", _tagLog);
		System.Exception res;
		res = MakeFolderFilename(use, filename);
		if(res != null){
			return res;
		}
		try{
			// Encoding.UTF8 writes a byte order mark, which ReadAllText detects when the file is
			// read back.
			File.WriteAllText(GetStoragePath(use, filename), text, Encoding.UTF8);
		}catch(System.Exception e){
			LanritecDebug.LogWarning(e.Message, _tagLog);
			return e;
		}
		return null;
	}
	public static System.Exception AppendText(eUse use, string filename, string text)
	{
		LanritecDebug.Assert(use != eUse.StreamAsset, "StreamingAssetsは不可", _tagLog);
		System.Exception res;
		res = MakeFolderFilename(use, filename);
		if(res != null){
			return res;
		}
		try{
			// Creates the file if it is absent, otherwise appends to its end.
			File.AppendAllText(GetStoragePath(use, filename), text, Encoding.UTF8);
		}catch(System.Exception e){
			LanritecDebug.LogWarning(e.Message, _tagLog);
			return e;
		}
		return null;
	}
	public static System.Exception ReadText(eUse use, string filename, out string text)
	{
		// text stays empty on every failure path.
		text = string.Empty;
		if(use == eUse.StreamAsset && UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android){	// Androidは特殊
			using (var www = new UnityEngine.WWW(GetStoragePath(use, filename))){
				while(!www.isDone){}
				if(!string.IsNullOrEmpty(www.error)){
					LanritecDebug.LogWarning(www.error, _tagLog);
					return new System.Exception("ReadStreamingAssets(text)");
				}
				text = www.text;
			}
		}else{
			try{
				text = File.ReadAllText(GetStoragePath(use, filename));
			}catch(System.Exception e){
				LanritecDebug.LogWarning(e.Message, _tagLog);
				return e;
			}
		}
		return null;
	}

// ファイル/フォルダ 共通 ///////////////////////////////////////////////////////////////////////////
	public static System.Exception Delete(eUse use, string filename)
	{
		LanritecDebug.Assert(use != eUse.StreamAsset, "StreamingAssetsは不可", _tagLog);
		try{
			// File.Delete does not throw for a missing file in an existing folder, so that case
			// returns null.
			File.Delete(GetStoragePath(use, filename));
		}catch(System.Exception e){
			LanritecDebug.LogWarning(e.Message, _tagLog);
			return e;
		}
		return null;
	}

// ファイル ///////////////////////////////////////////////////////////////////////////
	public static bool Exist(eUse use, string filename)
	{
		LanritecDebug.Assert(use != eUse.StreamAsset, "StreamingAssetsは不可", _tagLog);
		// Checks files only; a folder with the same name gives false.
		return File.Exists(GetStoragePath(use, filename));
	}

// フォルダ ///////////////////////////////////////////////////////////////////////////
	public static System.Exception MakeFolderPath(eUse use, string path)
	{
		LanritecDebug.Assert(use != eUse.StreamAsset, "StreamingAssetsは不可", _tagLog);
		try{
			// A folder that already exists is not an error, and missing parent folders are created
			// too.
			Directory.CreateDirectory(GetStoragePath(use, path));
		}catch(System.Exception e){
			LanritecDebug.LogWarning(e.Message, _tagLog);
			return e;
		}
		return null;
	}
	public static System.Exception MakeFolderFilename(eUse use, string filename)
	{
		LanritecDebug.Assert(use != eUse.StreamAsset, "StreamingAssetsは不可", _tagLog);
		try{
			// Creates only the directory part; "a/b.txt" under root R creates R/a.
			Directory.CreateDirectory(Path.GetDirectoryName(GetStoragePath(use, filename)));
		}catch(System.Exception e){
			LanritecDebug.LogWarning(e.Message, _tagLog);
			return e;
		}
		return null;
	}
	public static System.Exception DeleteFolder(eUse use, string path)
	{
		LanritecDebug.Assert(use != eUse.StreamAsset, "StreamingAssetsは不可", _tagLog);
		try{
			// Recursive, so contents go too; a missing folder comes back as the caught exception.
			Directory.Delete(GetStoragePath(use, path), true);
		}catch(System.Exception e){
			LanritecDebug.LogWarning(e.Message, _tagLog);
			return e;
		}
		return null;
	}
	public static System.Exception GetFileList(eUse use, string path, bool subFolder, out string[] list, bool fullpath)
	{
		LanritecDebug.Assert(use != eUse.StreamAsset, "StreamingAssetsは不可", _tagLog);
		// list is an empty array if the listing fails.
		list = Enumerable.Empty<string>().ToArray();
		var fullpathTemp = GetStoragePath(use, path);
		try{
			list = Directory.GetFiles(fullpathTemp, "*", subFolder ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
		}catch(System.Exception e){
			LanritecDebug.LogWarning(e.Message, _tagLog);
			return e;
		}
		if(!fullpath){
			for(int i=0; i<list.Length; ++i){
				// Strips the base folder by length: base R/dl with entry R/dl/x.bin leaves the
				// separator followed by x.bin. With subFolder set, entries keep their subfolder
				// path.
				list[i] = list[i].Substring(fullpathTemp.Length);
			}
		}
		return null;
	}
}
