/*
 * Static checks for signs of a modified device or app: root or jailbreak, USB debugging, installed
 * packages from a list, the package signing certificate, and Unity's genuine-build flag. The
 * Android checks make AndroidJavaClass and AndroidJavaObject calls into the Java runtime,
 * PackageManager and Settings.Secure. They read a Java exception as a negative or failed answer.
 * Each positive result is written to LanritecDebug under one shared tag. The methods keep no state
 * between calls, so they can be called in any order, but CheckAppGenuine is a coroutine and has to
 * be driven with StartCoroutine.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.Permissions;
using UnityEngine;


/// <summary>
/// チート（もしくは、危ない）状態もしくは可能性があるかをチェックするAPIです。
/// そのチェックが、ゲームコアシステムの最低条件であるとき、
/// ゲームスタート時にチェックする事をオススメします。
/// こういう行為は、一見不正に当たる行為でも、それが推奨などされる場合もあると弁えておいた方
/// が良いと考えます。LanritecDebug参照。
/// </summary>
public static class LanritecCheatChecker
{
    /// <summary>
    /// Tag passed to every LanritecDebug.Log call in this class, so all checker messages can be
    /// filtered together.
    /// </summary>
    const string _tagLog = "LanritecCheatChecker";

    //パッケージをチェックする対象
    static string[] defaultCheatPackages = new string[]
    {
            "com.noshufou.android.su",
            "com.koushikdutta.superuser",
            "eu.chainfire.supersu",
            "com.gam.kil.ler",
            "com.game.killy",
            "com.slash.gamebuster",
            "co.gamecheat.gamecheats",
            "com.felixheller.sharedprefseditor",
            "com.app.helper",
            "com.cheatsnew.egr",
            "org.xssembler.gamingcheats",
            "id.janobyl.apkchest",
            "com.latenightbirds.mobilegamecheats",
            "com.batuhankilic.oyunhileleri",
            "com.wikia.app.GameGuides"
    };


    /// <summary>
    /// iPhoneがジェイルブレイク（android端末がルート化）されているかどうか取得する。
    /// ゲームの性質上、ROOT化やOS改変が出来ないケースも考えられるゲーム達と思うので。
    /// iOS双方のチェックをsnkpが行うようにして警告を出すようにしても良いし、ロジック組み込んでくれても構いませんね。
    /// 私は暴こうとはせず、本来の実装方法でルーティングするロジックのみを用意しました。
    /// </summary>
    /// <returns>ルート化・ジェイルブレークされた端末ならTrue</returns>
    public static bool IsRoot()
    {
        bool isJailBreak = false;

        // Only Android and iPhone have cases; every other platform, editor included, leaves
        // isJailBreak false.
        switch (Application.platform)
        {
            // The device is assumed rooted until proven otherwise: if starting an "su" process
            // succeeds the flag stays true, and if exec throws, the resulting AndroidJavaException
            // clears it.
            case RuntimePlatform.Android:

                //Androidの場合Runtime.getRuntime().exec("su")を実行
                isJailBreak = true;
                try
                {
                    AndroidJavaClass clsRuntime = new AndroidJavaClass("java.lang.Runtime");
                    AndroidJavaObject objRuntime = clsRuntime.CallStatic<AndroidJavaObject>("getRuntime");
                    AndroidJavaObject objProcess = objRuntime.Call<AndroidJavaObject>("exec", "su");
                    // The started process is destroyed at once; only whether exec succeeded
                    // matters.
                    objProcess.Call("destroy");
                }
                catch (AndroidJavaException)
                {
                    isJailBreak = false;
                }
                break;

            // File.Exists returns false rather than throwing when the path is missing or
            // unreadable, so this branch needs no try block.
            case RuntimePlatform.IPhonePlayer:
                //iOSの場合/bin/bashの存在確認
                isJailBreak = System.IO.File.Exists("/bin/bash");
                break;
        }

        // Logged only on detection; a false result produces no output.
        if (isJailBreak)
        {
            LanritecDebug.Log("ROOT化端末", _tagLog);
        }

        return isJailBreak;
    }


    /// <summary>
    /// 設定 > 開発者オプション > USBデバッグ で有効かどうか取得する
    /// </summary>
    /// <returns>USBデバッグモードのyue</returns>
    public static bool IsDebugMode()
    {
        // Non-Android platforms return false before any Java interop is touched.
        if (Application.platform != RuntimePlatform.Android)
        {
            return false;
        }

        bool isDebug = false;
        // Any AndroidJavaException is swallowed and leaves isDebug false, so a failed query reads
        // as debugging switched off.
        try
        {
            // The current Activity is reached through UnityPlayer to get a ContentResolver, which
            // Settings.Secure.getInt needs.
            AndroidJavaClass clsUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject objActivity = clsUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject objResolver = objActivity.Call<AndroidJavaObject>("getContentResolver");

            AndroidJavaClass clsEnv = new AndroidJavaClass("android.provider.Settings$Secure");
            // Reads the "adb_enabled" secure setting with a default of 0; any non-zero value
            // counts as enabled.
            isDebug = (clsEnv.CallStatic<int>("getInt", objResolver, "adb_enabled", 0) != 0);
        }
        catch (AndroidJavaException)
        {
        }

        if (isDebug)
        {
            LanritecDebug.Log("デバッグモード", _tagLog);
        }

        return isDebug;
    }

    /// <summary>
    /// チートツールがインストールされているを確認
    /// </summary>
    /// <param name="packages">チェックしたいアプリパッケージ。nullを指定するとデフォルトを用いる</param>
    /// <returns>対象のパッケージいずれかがインストールされていればtrue</returns>
    public static bool IsCheatPackageInstalled(string[] packages = null)
    {
        // A null argument selects defaultCheatPackages; an empty array skips the loop and returns
        // false.
        if (packages == null)
        {
            packages = defaultCheatPackages;
        }

        bool isFound = false;
        // The loop does not stop at the first hit, so every listed package that is installed gets
        // logged; the result is true if at least one was found.
        for (int i = 0; i < packages.Length; ++i)
        {
            if (IsPackageInstalled(packages[i]))
            {
                LanritecDebug.Log("チートツール検出 [" + packages[i] + "]", _tagLog);
                isFound = true;
            }
        }

        return isFound;
    }

    /// <summary>
    /// アプリがインストールされているを確認
    /// </summary>
    /// <param name="packageName">アプリパッケージ名</param>
    /// <returns>対象のパッケージがインストールされていればtrue</returns>
    public static bool IsPackageInstalled(string packageName)
    {
        // Off Android this returns false, so nothing counts as installed there.
        if (Application.platform != RuntimePlatform.Android)
        {
            return false;
        }

        bool isSuccess = true;
        try
        {
            AndroidJavaClass clsUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject objActivity = clsUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject objPackageMgr = objActivity.Call<AndroidJavaObject>("getPackageManager");

            // getApplicationInfo throws NameNotFoundException for an unknown package, which
            // arrives here as AndroidJavaException; its return value is not used.
            objPackageMgr.Call<AndroidJavaObject>("getApplicationInfo", packageName, 0);
        }
        catch (AndroidJavaException)
        {
            isSuccess = false;
        }

        if (isSuccess)
        {
            LanritecDebug.Log("不正パッケージ検出 : " + packageName, _tagLog);
        }

        return isSuccess;
    }


    /// <summary>
    /// アプリパッケージの署名を取得し、指定したものと一致するかチェックする
    /// </summary>
    /// <param name="packageName">署名のチェックを行うアプリパッケージ名</param>
    /// <param name="signature">一致したかどうか</param>
    /// <returns></returns>
    public static bool CheckPackageSignature(string packageName, string signature)
    {
        // Off Android this returns true, so the signature test counts as passed there, the
        // opposite default from the detection methods.
        if (Application.platform != RuntimePlatform.Android)
        {
            return true;
        }

        // Fails in three logged cases: no signatures could be read, a count other than exactly
        // one, or a text mismatch. Example: a package signed with two certificates returns false
        // even if one of them matches.
        string[] signs = GetPackageSignatures(packageName);
        if (signs == null)
        {
            LanritecDebug.Log("署名が取得できなかった", _tagLog);
            return false;
        }
        if (signs.Length != 1)
        {
            LanritecDebug.Log("署名数が１以外である(１以外は不正)", _tagLog);
            return false;
        }
        // Ordinal string comparison against the toCharsString form, so signature must be supplied
        // in that same character form.
        if (signs[0] != signature)
        {
            LanritecDebug.Log("署名が異なる", _tagLog);
            return false;
        }

        return true;
    }

    /// <summary>
    /// アプリパッケージの署名を取得する
    /// </summary>
    /// <param name="packageName">署名を取得するアプリパッケージ名</param>
    /// <returns>署名の配列</returns>
    public static string[] GetPackageSignatures(string packageName)
    {
        // Null means no signatures are available; it is returned off Android, on any Java
        // exception, and for an empty signature array.
        if (Application.platform != RuntimePlatform.Android)
        {
            return null;
        }

        string[] signs;
        try
        {
            AndroidJavaClass clsUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject objActivity = clsUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject objPackageMgr = objActivity.Call<AndroidJavaObject>("getPackageManager");
            AndroidJavaObject objPackageInfo = objPackageMgr.Call<AndroidJavaObject>("getPackageInfo", packageName, 0x40); //PackageManager.GET_SIGNATURES
            AndroidJavaObject[] signatures = objPackageInfo.Get<AndroidJavaObject[]>("signatures");
            signs = new string[signatures.Length];
            for (int i = 0; i < signatures.Length; ++i)
            {
                // Each Signature is converted to its character-string form so it can be compared
                // as a C# string.
                signs[i] = signatures[i].Call<string>("toCharsString");
            }
        }
        catch (AndroidJavaException)
        {
            return null;
        }

        if (signs.Length == 0)
        {
            return null;
        }

        return signs;
    }

    /// <summary>
    /// アプリ本体の正規性をチェックする
    /// 未チェックの状態からチェック状態に戻らない
    /// </summary>
    /// <param name="act">チェック完了時に１フレームだけ呼ばれるデリゲート。非正規でも正規でもタイムアウトでもチェック未確定でもない状態で呼ばれる</param>
    /// <returns></returns>
    public static IEnumerator CheckAppGenuine(System.Action<eGenuine> act)
    {
        // Yields one frame at a time until Unity reports the genuine check as available; if that
        // never happens the coroutine never ends and act is never called.
        while (Application.genuineCheckAvailable == false)
        {
            yield return null;// 通常タイミングで行われる処理を待つ
        }


        // Only Genuine or Pirated is produced here; Checking is never passed to act.
        eGenuine genuine = Application.genuine ? eGenuine.Genuine : eGenuine.Pirated;

        // act is called once, after the wait, and may be null.
        if (act != null) act(genuine);
    }

    //チェック時の状態
    public enum eGenuine
    {
        Checking, // チェック中     // 初期化時
        Genuine, // チェック終了後(正規)
        Pirated, // チェック終了後(非正規)
    }
}
