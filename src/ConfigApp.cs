/*
 * Groups the app's compile-time version constants in one class: internal and display version
 * strings, per-platform bundle version integers, and the master data version number.
 */
using UnityEngine;


public class ConfigApp {

    //バージョン設定
    public const string VerInternal = "1.1.0.05";
    public const string VerDisplay = "1.1.0";
    public const string VerDispBefore = "1.1.0";
    /// <summary>
    /// バンドルバージョン。
    /// </summary>
    public const int BundleVer_Android = 1010005;
    public const int BundleVer_iOS = 1010005;
    /// <summary>
    /// マスターデータのバージョン。
    /// </summary>
    public const int MasterVersion = 108;
}
