/*
 * Typed wrapper over PlayerPrefs whose keys come from the eKey enum. Every stored key string is
 * the enum member's name, and bools are stored as ints while classes are stored as JsonUtility
 * JSON strings.
 */
using UnityEngine;

public static class PlayerPrefsMgr
{
    /// <summary>
    /// PlayerPrefsのキー
    /// </summary>
    public enum eKey
    {
        /// <summary>
        /// Stored key strings are the member names, so renaming a member loses its saved value
        /// while reordering members has no effect.
        /// </summary>
        DataVersion,
        ApiTid,
        ApiSid,
        ApiGuid,
        Tutorial,

        ServerCfg,

        LastMessageId,
        NewsIdRead,
        Receipt,
        DlResSave,
        // フレッシュマン
        Freshman,
        StayQuestStage,

        // コンフィグ
        Config_BGM,
        Config_SE,
        Config_Soliloquy,

        // 以下デバッグ項目
        Dbg_BGMVolume,
        Dbg_SEVolume,
        Dbg_VoiceVolume,

        //フレンド
        FriendList,

        //TOP画面表示初回フラグ
        HomeFirstLogin,
    }

    public static void DeleteKey(eKey key)
    {
        PlayerPrefs.DeleteKey(key.ToString());
    }
    public static bool ExistKey(eKey key)
    {
        return PlayerPrefs.HasKey(key.ToString());
    }

    /// <summary>
    /// 文字列
    /// </summary>
    public static string GetString(eKey key, string def = null)
    {
        // Default is null, so a missing key returns null unless the caller passes a default.
        return PlayerPrefs.GetString(key.ToString(), def);
    }
    public static void SetString(eKey key, string value)
    {
        PlayerPrefs.SetString(key.ToString(), value);
    }

    /// <summary>
    /// int 値
    /// </summary>
    public static int GetInt(eKey key, int def = 0)
    {
        return PlayerPrefs.GetInt(key.ToString(), def);
    }
    public static void SetInt(eKey key, int value)
    {
        PlayerPrefs.SetInt(key.ToString(), value);
    }

    /// <summary>
    /// float 値
    /// </summary>
    public static float GetFloat(eKey key, float def = 0)
    {
        return PlayerPrefs.GetFloat(key.ToString(), def);
    }
    public static void SetFloat(eKey key, float value)
    {
        PlayerPrefs.SetFloat(key.ToString(), value);
    }

    /// <summary>
    /// クラス
    /// </summary>
    public static T GetClass<T>(eKey key) where T : class
    {
        // A missing key and an empty stored string both yield null instead of a parsed object.
        var json = PlayerPrefs.GetString(key.ToString(), null);
        if (string.IsNullOrEmpty(json)) return null;

        // Json 解析
        return JsonUtility.FromJson<T>(json);
    }
    public static void SetClass<T>(eKey key, T value) where T : class
    {
        // Json 生成
        var json = JsonUtility.ToJson(value);

        // Overwrites any earlier value under the same key with the full JSON text.
        PlayerPrefs.SetString(key.ToString(), json);
    }

    /// <summary>
    /// bool
    /// </summary>
    public static bool GetBool(eKey key, bool def = false)
    {
        // The default is mapped to 1 or 0 so a missing key returns def; any stored int other than
        // 1 reads as false.
        return PlayerPrefs.GetInt(key.ToString(), (def) ? 1 : 0) == 1;
    }
    public static void SetBool(eKey key, bool value)
    {
        PlayerPrefs.SetInt(key.ToString(), (value) ? 1 : 0);
    }
}
