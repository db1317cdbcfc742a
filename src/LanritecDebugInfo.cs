/*
 * Builds text reports about the screen, storage paths, device, graphics hardware and feature
 * support. ShowSystem gives the full multi-section report. ShowSystemErrLog gives a short screen
 * and device summary, which LanritecDebug places ahead of the buffered lines in the error log it
 * sends. The component registers itself as the singleton in Awake but destroys its own object in
 * Start, so only the static builders stay usable afterwards.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

//////////////////////////////////////////////////
// デバッグ情報
//////////////////////////////////////////////////

/// <summary>
/// 端末・システム情報
/// </summary>
public class LanritecDebugInfo : LanritecSingletonMonoBehaviour
{
    private const float _allocSize = 1048576f;

    [SerializeField] private int _updateDeltaTimeMax;
    [SerializeField] private stShowInfoColor _colorBaseInfo;
    [SerializeField] private stShowInfoColor _colorSubInfo;
    [SerializeField] private stShowInfoColor _colorTouchManager;

    public Font FontData;
    /// <summary>
    /// Set in Awake and not cleared when Start destroys the object.
    /// </summary>
    public static LanritecDebugInfo Instance;

    private float _fpsAvg;
    private int _fpsCount;
    private float _lastCollectNum;
    private float _lastCollect;
    private float _lastCollectDelta;
    private float _allocMem;
    private float _allocPeak;
    private string _tagLog;
    private List<float> _updateDeltaTime = new List<float>();

    [SerializeField]
    public eDebugInfo[] DispInfos = new eDebugInfo[1];
    public bool Show = true;
    public float TargetFontScale = 2f;
    public int FontSizeBase = 12;
    public int FontSizeSub = 11;
    [NonSerialized]
    public string BaseInfoAppend = string.Empty;

    //////////////////////////////////////////////////
    // プロパティ
    public float LastCollectDelta { get { return _lastCollectDelta; } }
    public float AllocMem { get { return _allocMem; } }
    public float AllocPeak { get { return _allocPeak; } }
    // プロパティ
    //////////////////////////////////////////////////

    void Awake()
    {
        // A second copy reports through LanritecDebug.LogError, which also fires the error event
        // and sends the buffered log, then removes itself without replacing Instance.
        if (Instance != null) // Awake開始の時点でシングルトンが既にある
        {
            LanritecDebug.LogError("シングルトン二重起動", "?");
            Destroy(this.gameObject);
            return;
        }
        Instance = this;
        // The log tag is the runtime class name.
        _tagLog = this.GetType().Name;
        FinishInitialize();
    }

    void Start()
    {
        this.useGUILayout = false;
        // Destruction is deferred until after the current update loop, so the object is gone
        // before its first rendered frame.
        Destroy(this.gameObject);
    }

    //////////////////////////////////////////////////
    // システム情報
    public static string ShowSystem()
    {
        var sb = new StringBuilder();
        // Each section is a "<<Name>>" header followed by bracketed fields and ends with a blank
        // line.
        sb.AppendFormat("<<Screen>>\n[Width] {0}\t[Height] {1}\n\n", Screen.width, Screen.height);
        sb.AppendFormat("<<StoragePath>>\n[Data  ]{0}\n[Cache ]{1}\n[Stream]{2}\n\n",
            Application.persistentDataPath, Application.temporaryCachePath, Application.streamingAssetsPath);
        sb.AppendFormat("<<Device>>\n[Model] {0}\n[Type] {1}\n[OS] {2}\n[CoreType] {3}\n[CoreCount] {4}\t[SysMem] {5}MB\n\n",
            SystemInfo.deviceModel, SystemInfo.deviceType, SystemInfo.operatingSystem,
            SystemInfo.processorType, SystemInfo.processorCount, SystemInfo.systemMemorySize);
        // Argument 10 is a tab that separates fields sharing one line.
        sb.AppendFormat("<<Graphic>>\n[DevID] {0}{10}[DevType] {2}\n[DevName] {1}\n[Vendor] {3}{10}[VenderID] {4}\n[DevVer] {5}\n[MemSize] {6}MB\n[MultiThread] {7}{10}[ShaderLv] {8}{10}[MaxTexSize] {9}\n\n",
            SystemInfo.graphicsDeviceID, SystemInfo.graphicsDeviceName, SystemInfo.graphicsDeviceType,
            SystemInfo.graphicsDeviceVendor, SystemInfo.graphicsDeviceVendorID, SystemInfo.graphicsDeviceVersion,
            SystemInfo.graphicsMemorySize, SystemInfo.graphicsMultiThreaded, SystemInfo.graphicsShaderLevel,
            SystemInfo.maxTextureSize, "\t");
        // Argument 0 is the tab separator here, so the values start at index 1.
        sb.AppendFormat("<<Support>>\n[RenderTargetCnt] {1}{0}[3DTexture] {2}{0}[ComputeShader] {3}\n[ImageEfct] {4}{0}[Instancing] {5}{0}[RenderTex] {6}\n[CubeMap] {7}{0}[Shadow] {8}{0}[SparseTex] {9}\n[Stencil] {10}{0}[Accelerometer] {11}{0}[Gyroscope] {12}\n[Location] {13}{0}[Vibration] {14}\n\n",
            "\t", SystemInfo.supportedRenderTargetCount, SystemInfo.supports3DTextures, SystemInfo.supportsComputeShaders,
            SystemInfo.supportsImageEffects, SystemInfo.supportsInstancing, SystemInfo.supportsRenderTextures,
            SystemInfo.supportsRenderToCubemap, SystemInfo.supportsShadows, SystemInfo.supportsSparseTextures,
            SystemInfo.supportsStencil, SystemInfo.supportsAccelerometer, SystemInfo.supportsGyroscope,
            SystemInfo.supportsLocationService, SystemInfo.supportsVibration);
        return sb.ToString();
    }

    /// <summary>
    /// エラーログ送信用のシステム情報
    /// </summary>
    public static string ShowSystemErrLog()
    {
        var sb = new StringBuilder();
        sb.AppendFormat("<<Screen>>\t\t[Width] {0}\t[Height] {1}\n", Screen.width, Screen.height);
        // The device fields sit on one tab-separated line so the error report stays short.
        sb.AppendFormat("<<Device>>\n[Model] {0}\t[OS] {2}\t[CoreType] {3}\t[CoreCount] {4}\t[SysMem] {5}MB\n\n",
            SystemInfo.deviceModel, SystemInfo.deviceType, SystemInfo.operatingSystem,
            SystemInfo.processorType, SystemInfo.processorCount, SystemInfo.systemMemorySize);
        return sb.ToString();
    }
    // システム情報
    //////////////////////////////////////////////////

    /// <summary>
    /// 表示する情報の種類
    /// </summary>
    public enum eDebugInfo
    {
        /// <summary>
        /// Explicit numbers keep stored values stable, since Unity saves enum fields such as
        /// DispInfos as integers.
        /// </summary>
        None = 0,
        FpsGraph = 1,
        BaseInfo = 2,
        BaseInfoSimple = 3,
        TouchManager = 4,
        Systyem = 5,
        DebugText = 6,
        SoundInfo = 7,
        SoundChannelInfo = 8,
        SoundHistory = 9,
        AppText1 = 10,
        AppText2 = 11,
        AppText3 = 12,
    }

    /// <summary>
    /// Serializable so Unity saves the text and background colors of each info block and shows them
    /// in the Inspector.
    /// </summary>
    [Serializable]
    private struct stShowInfoColor
    {
        public Color TextColor;
        public Color BackColor;
    }
}
