/*
 * Collects log lines in a static buffer and mirrors chosen ones to the Unity console. Every call
 * goes through LogOutput. It formats a timestamped, tab-aligned line, adds a caller stack trace
 * for errors, and appends the result to a buffer capped at 5120 characters by dropping the oldest
 * entries. The first error sends the buffer, preceded by device details from LanritecDebugInfo,
 * through a coroutine on GameManager, then switches buffering off for the rest of the run. The
 * same error message repeated in a row is ignored.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

//////////////////////////////////////////////////
// ログ出力
//////////////////////////////////////////////////

/// <summary>
/// ログを溜めておき、エラー発生時にまとめて送信する
/// </summary>
public class LanritecDebug : LanritecSingletonMonoBehaviour
{
    private const int _tagTabChar = 4;     // タブ１つ分の文字数
    private const int _tagTabCount = 7;    // タグ欄のタブ数
    private const int _apiMaxSize = 5120;  // 送信用に溜めるログの最大文字数

    /// <summary>
    /// Set by the first Awake; any later instance destroys itself.
    /// </summary>
    private static LanritecDebug Instance;
    /// <summary>
    /// Set once the buffer exists; the static log methods can run before any Awake, so both Awake
    /// and LogOutput check it.
    /// </summary>
    private static bool _initFlag;
    private static int _apiNowSize;
    private static List<string> _apiLog;
    private static bool _enableConsole;
    private static bool _enableFile;

    private static string _tagLog = "LanritecDebug";
    private static readonly bool _targetLogDisable = true;
    private static bool _apiLogEnable = true;
    private static string _lastErrorMsg = string.Empty;

    //////////////////////////////////////////////////
    // 初期化
    void Awake()
    {
        if (Instance != null) // Awake開始の時点でシングルトンが既にある
        {
            // This goes through LogError, so it also triggers the error event and sends the
            // buffered log.
            LogError("シングルトン二重起動", "?");
            Destroy(this.gameObject);
            return;
        }
        Instance = this;

        if (!_initFlag)
        { Initialize(); }

        _lastErrorMsg = string.Empty;
        FinishInitialize();
    }

    private static void Initialize()
    {
        _initFlag = true;
        _apiLog = new List<string>();
        _apiNowSize = 0;
    }
    // 初期化
    //////////////////////////////////////////////////

    //////////////////////////////////////////////////
    // ログ出力
    public static void Log(string msg, string tag = "?")
    {
        // Buffer only: this overload keeps console output off.
        LogOutput("L", tag, msg, false, false, true, false);
    }

    public static void Log(string msg, bool display, bool console, string tag = "?")
    {
        LogOutput("L", tag, msg, console, display, true, false);
    }

    public static void LogWarning(string msg, string tag = "?")
    {
        LogOutput("W", tag, msg, true, true, true, false);
    }

    /// <summary>
    /// エラーログ（エラー処理は行わない）
    /// </summary>
    public static void LogErrorContinue(string msg, string tag = "?")
    {
        // 同じエラーの連続は無視
        if (_lastErrorMsg == msg)
        { return; }
        // The last error text is shared with LogError, so a message already reported by either
        // method is skipped when it comes again right after.
        _lastErrorMsg = msg;

        LogOutput("E", tag, msg, true, true, true, true);
    }

    /// <summary>
    /// エラーログ（エラー処理を行う）
    /// </summary>
    public static void LogError(string msg, string tag = "?")
    {
        // 同じエラーの連続は無視
        if (_lastErrorMsg == msg)
        { return; }
        _lastErrorMsg = msg;

        // Error handling runs before the message is logged and the buffer is sent.
        LanritecErrorEvent.Instance.ErrorStandard();
        LogOutput("E", tag, msg, true, true, true, true);
    }

    private static void LogOutput(string lv, string tag, string msg, bool console, bool display, bool file, bool stacktrace)
    {
        if (!_initFlag)
        { Initialize(); }

        // 呼び出し元以降のスタックトレースを集める
        var stackLines = new List<string>();
        if (stacktrace)
        {
            string[] lines = LanritecUtilSmallThings.StrSplitLine(Environment.StackTrace);
            // Frames are walked in order: skip those before the first LanritecDebug frame, then
            // skip LanritecDebug's own frames, and keep the caller and everything below it.
            int step = 0; // 0:LanritecDebugより前 1:LanritecDebug内 2:呼び出し元以降
            foreach (string line in lines)
            {
                string[] parts = ExtractStacktrace(line);
                switch (step)
                {
                    case 0:
                        if (parts[0].StartsWith("LanritecDebug."))
                        { step++; }
                        break;
                    case 1:
                        if (!parts[0].StartsWith("LanritecDebug."))
                        { step++; }
                        break;
                }
                if (step >= 2)
                {
                    stackLines.Add(string.Format("* {0}()\t{1}", parts[0], parts[1]));
                }
            }
        }

        // タグの長さに合わせてタブで揃える
        int tabCount = Math.Max(0, _tagTabCount - tag.Length / _tagTabChar);
        // Tag column width is 7 tabs minus one per four tag characters, never below 0; tag "?"
        // gets 7 tabs, and a 13-character tag gets 7 - 3 = 4. Time is right-aligned in 10
        // characters with three decimals, e.g. "    12.345".
        string log = string.Format("{4,10:0.000}\t{0}\t{1}{2}{3}\n", lv, tag, new string('\t', tabCount), msg, Time.realtimeSinceStartup);
        string stackLog = null;
        if (stacktrace)
        {
            stackLog = string.Format("\n{0}\n\n", string.Join("\n", stackLines.ToArray()));
        }

        if (console)
        {
            // Only errors carry the stack block to the console; warnings and plain logs print the
            // line alone.
            if (lv == "E") { Debug.LogError(log + stackLog); } else if (lv == "W") { Debug.LogWarning(log); } else { Debug.Log(log); }
        }

        if (_apiLogEnable)
        {
            ApiLogAdd(log);
            if (stackLog != null)
            { ApiLogAdd(stackLog); }

            // エラーならばログを送信し、以降は溜めない
            if (lv == "E")
            {
                // Sending comes before the buffer is dropped, since ApiLogGetString reads it;
                // after this, later messages skip buffering entirely.
                ApiLogSend();
                _apiLogEnable = false;
                _apiLog = null;
            }
        }
    }
    // ログ出力
    //////////////////////////////////////////////////

    //////////////////////////////////////////////////
    // スタックトレース1行からメソッド名と行番号を取り出す
    private static string[] ExtractStacktrace(string s)
    {
        string[] result = new string[2];
        s = s.Replace("\\", "/");

        // After backslashes become slashes, the method name is the text between a fixed
        // six-character frame prefix and the first "(".
        int index = s.IndexOf("(");
        if (index >= 0)
        { result[0] = s.Substring(6, index - 6); }
        else
        { result[0] = string.Empty; }

        index = s.IndexOf(":line");
        if (index >= 0)
        { result[1] = string.Format("[{0}]", s.Substring(index + 6)); }
        else
        { result[1] = string.Empty; }

        return result;
    }

    public static void ClearDispLog()
    {
    }

    public static string GetDispLog()
    {
        return string.Empty;
    }

    //////////////////////////////////////////////////
    // 送信用ログ
    private static void ApiLogAdd(string log)
    {
        // _apiNowSize counts the characters of every entry still held.
        _apiLog.Add(log);
        _apiNowSize += log.Length;

        // 最大サイズを超えたら古いものから捨てる
        while (_apiNowSize > _apiMaxSize)
        {
            // Oldest entries go first. With 5100 held, adding 100 makes 5200, and front entries
            // are removed until the total is 5120 or less. An entry longer than the whole limit is
            // itself removed, leaving an empty buffer.
            _apiNowSize -= _apiLog[0].Length;
            _apiLog.RemoveAt(0);
        }
    }

    private static string ApiLogGetString()
    {
        var sb = new StringBuilder();
        // A header with platform, app version and local time, then device details, then the
        // buffered lines in order.
        sb.AppendFormat("実行環境 [{0}] Ver.{3} LOCAL {2}\n", Application.platform, DateTime.UtcNow.ToString("s"), DateTime.Now.ToString("s"), "1.1.0.05");
        sb.AppendFormat("{0}", LanritecDebugInfo.ShowSystemErrLog());
        sb.AppendFormat("{0}\n", string.Join(string.Empty, _apiLog.ToArray()));
        return sb.ToString();
    }

    /// <summary>
    /// When offline, nothing is sent, but LogOutput still discards the buffer afterwards.
    /// </summary>
    private static void ApiLogSend()
    {
        // ネットワークに繋がっていなければ送らない
        if (Application.internetReachability == NetworkReachability.NotReachable)
        { return; }

        var param = new Dictionary<string, string>();
        param["type"] = "applog";
        param["log"] = ApiLogGetString();
        // The coroutine runs on GameManager's instance because this method is static.
        GameManager.Instance.StartCoroutine(Api_89001_TelemetryDiag.CrApiComm(param));
    }
    // 送信用ログ
    //////////////////////////////////////////////////

    public static void Assert(bool condition, string msg, string tag = "?")
    {
        // A false condition is handled as a full error, with the error event and log sending.
        if (!condition)
        { LogError(msg, tag); }
    }
}
