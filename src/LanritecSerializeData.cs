/*
 * Saves objects as JSON with a hash and reads them back, storing the encrypted text in
 * PlayerPrefs. Saving runs Serialize, which builds the JSON and its hash. WriteData then encrypts
 * hash plus JSON with the serialized key and IV and stores the result under the PlayerPrefsMgr key
 * named by the file argument. Loading runs ReadData, which decrypts and splits the text, then
 * Deserialize, which rejects data whose hash no longer matches. Reset creates a new key and IV in
 * the editor.
 */
using UnityEngine;
using System;

/// <summary>
/// ハッシュ付き・暗号化したデータの保存と読み込み
/// </summary>
public class LanritecSerializeData : MonoBehaviour
{
    /// <summary>
    /// The hash sits first in the stored text, and splitting it off on read works only if every
    /// hash is exactly this many characters.
    /// </summary>
    private const int _hashLength = 64;

    [SerializeField] protected string _staticKey = string.Empty;
    [SerializeField] protected string _staticIV = string.Empty;

    //////////////////////////////////////////////////
    // シリアライズ
    protected SerialData Serialize<T>(T data) where T : class
    {
        var serial = new SerialData();
        // The hash covers this exact JSON text, so any change to it, even in spacing, fails the
        // check on read.
        serial.ContentJson = JsonUtility.ToJson(data, true);
        if (string.IsNullOrEmpty(serial.ContentJson))
        {
            LanritecDebug.LogError("JSONデータ変換エラー", "?");
            return null;
        }

        serial.ContentHash = LanritecEncryptMgr.MakeHash(serial.ContentJson);
        if (string.IsNullOrEmpty(serial.ContentHash))
        { return null; }

        return serial;
    }

    protected T Deserialize<T>(SerialData serialdata) where T : class
    {
        // 改ざんチェック
        if (serialdata.ContentHash != LanritecEncryptMgr.MakeHash(serialdata.ContentJson))
        {
            LanritecDebug.LogError("ハッシュ値照合エラー", "?");
            return null;
        }

        // JSON is parsed only after the hash has matched.
        T data = JsonUtility.FromJson<T>(serialdata.ContentJson);
        if (data == null)
        {
            LanritecDebug.LogError("デシリアライズエラー", "?");
            return null;
        }
        return data;
    }
    // シリアライズ
    //////////////////////////////////////////////////

    //////////////////////////////////////////////////
    // 書き込み
    protected Exception WriteData(SerialData serialdata, string file)
    {
        // Hash first, then JSON, matching how ReadData splits the text.
        string plain = serialdata.ContentHash + serialdata.ContentJson;
        string encrypted = LanritecEncryptMgr.Encrypt(plain, _staticKey, _staticIV);
        if (string.IsNullOrEmpty(encrypted))
        { return new Exception("暗号化失敗"); }

        Exception ex = null;
        PlayerPrefsMgr.eKey key;
        // The file name must spell a PlayerPrefsMgr.eKey value; any other name fails with an
        // exception that carries no custom message.
        if (!LanritecUtilSmallThings.Str2enum<PlayerPrefsMgr.eKey>(file, out key, false))
        { ex = new Exception(); }
        else
        { PlayerPrefsMgr.SetString(key, encrypted); }

        if (ex != null)
        { LanritecDebug.LogWarning("書き込み失敗 \n " + ex.Message, "?"); }
        else
        { LanritecDebug.Log(file + ":書き込み完了", "?"); }
        // Null means success; failure comes back as a returned Exception rather than a thrown one.
        return ex;
    }
    // 書き込み
    //////////////////////////////////////////////////

    //////////////////////////////////////////////////
    // 読み込み
    protected SerialData ReadData(string file)
    {
        string encrypted = null;
        Exception ex = null;
        PlayerPrefsMgr.eKey key;
        if (!LanritecUtilSmallThings.Str2enum<PlayerPrefsMgr.eKey>(file, out key, false))
        { ex = new Exception(); }
        else if (!PlayerPrefsMgr.ExistKey(key))
        { ex = new Exception(); }
        else
        { encrypted = PlayerPrefsMgr.GetString(key, null); }

        if (ex != null)
        {
            LanritecDebug.LogWarning("読み込み失敗 \n " + ex.Message, "?");
            return null;
        }

        string plain = LanritecEncryptMgr.Decrypt(encrypted, _staticKey, _staticIV);
        if (string.IsNullOrEmpty(plain))
        { return null; }

        // A text of 64 characters or fewer has no JSON after the hash and is rejected.
        if (_hashLength >= plain.Length)
        {
            LanritecDebug.LogError("読み込みデータ長が短い", "?");
            return null;
        }

        // 先頭がハッシュ、残りがJSON
        var serial = new SerialData();
        serial.ContentHash = plain.Substring(0, _hashLength);
        serial.ContentJson = plain.Substring(_hashLength, plain.Length - _hashLength);
        LanritecDebug.Log(file + ":読み込み完了", "?");
        return serial;
    }
    // 読み込み
    //////////////////////////////////////////////////

    void Reset()
    {
        // Reset runs when the component is added or reset in the editor; the new key and IV leave
        // data written with the old ones unreadable.
        UnityEngine.Random.InitState(Environment.TickCount);
        print(Environment.TickCount);
        _staticKey = LanritecEncryptMgr.GeneratePassword(32);
        _staticIV = LanritecEncryptMgr.GeneratePassword(32);
    }

    public class SerialData
    {
        public string ContentJson;
        public string ContentHash;
    }
}
