/*
 * Holds values XOR-masked in memory and masks them again with a fresh key on every read and write,
 * so the stored bits keep changing even when the value does not. All wrappers take their keys from
 * the shared static _random. Each access advances _random by _randUpdate or by twice that amount.
 * Awake seeds both; before Awake runs both are zero, so keys are zero and do not move. The Ex
 * variants keep a second copy, masked with key + _randUpdate or stored as a duplicated byte. On a
 * mismatch they call FalsifyVariable, which counts the event and raises the Memory cheat flag
 * through LanritecApi.
 */
using UnityEngine;
using System.Runtime.InteropServices;


/// <summary>
/// 暗号化変数。スピードハック・メモリ改竄対策用。
/// 値はValueアクセサを介して使用する。
/// </summary>
public class LanritecCipherVar: LanritecSingletonMonoBehaviour
{
    /// <summary>
    /// Public running total of mismatches detected across all wrappers; this class never resets it.
    /// </summary>
    public static int FalsifyCount = 0;//改竄を検出した数
    const string _tagLog = "LanritecCipherVar";
    /// <summary>
    /// Next key to hand out; every get or set takes it and then steps it by a multiple of
    /// _randUpdate, wrapping silently on int overflow.
    /// </summary>
    static int _random;
    /// <summary>
    /// Step added to _random; Awake only keeps a value whose four bytes each have 3 to 5 set bits.
    /// </summary>
    static int _randUpdate;

    static LanritecCipherVar Instance;
    /// <summary>
    /// Shared scratch unions that reinterpret bits inside the getters without allocating.
    /// </summary>
    static BoolConv _blc = new BoolConv();
    static FloatConv _flc1 = new FloatConv();
    static FloatConv _flc2 = new FloatConv();
    /// <summary>
    /// 暗号化した／した事がある Bool型
    /// 別に [HideInInspector] とかかない限り、何かしていないと値が初期化されちゃうので、
    /// プログラマが明示的に初期化すること。
    /// </summary>
    public struct Bool
    {
        byte _value1b; // [0〜7][0〜3][4]　[8〜15][16〜19][20] の　[4]と[20]をBoolとして使用する。(8bit固定長で統一してるだけ)
        byte _key;

        public bool Value
        {
            get
            {
                // Unmasks with the old key and stores the same plain byte under a new key; only
                // bit 4 carries the bool, and the other bits are filler.
                byte val = (byte)(_value1b ^ _key);

                _key = (byte)_random;
                _random += _randUpdate * 2; //_valuebとの交換回数間は、2つの変数の合計value値を変えない

                _value1b = (byte)(val ^ _key);

                return (val & (0x1 << 4)) != 0;
            }

            set
            {
                _key = (byte)_random;
                _random += _randUpdate * 2;//_valuebとの交換回数間は、2つの変数の合計value値を変えない
                // Filler bits come from the stepped _random + _randUpdate with bit 4 cleared, then
                // bit 4 is set from value. Example: value true with filler 0xA3 gives 0xB3 before
                // masking.
                _value1b = (byte)((((_random + _randUpdate) & ~(0x1 << 4))
                                | (value ? (0x1 << 4) : 0)) ^ _key);

            }
        }
    }

    /// <summary>
    /// 暗号化した／した事がある Bool型（改竄チェック付き）
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct BoolEx   //○
    {
        /// <summary>
        /// Explicit layout overlays the two bytes on the short _cipher; the setter puts the same
        /// plain byte in both, and the getter decodes through BoolConv and compares the halves.
        /// </summary>
        [FieldOffset(0)]
        byte _value1b; // [0〜7][0〜3][4]　[8〜15][16〜19][20] の　[4]と[20]をBoolとして使用する。(8bit固定長で統一してるだけ)
        [FieldOffset(1)]
        byte _value2b;
        [FieldOffset(0)]
        short _cipher;
        [FieldOffset(2)]
        short _key;
        public bool Value
        {
            get
            {
                _blc.C = (short)(_cipher ^ _key);

                // The halves differ only if memory was altered; the value is still masked again
                // and returned after reporting.
                if (_blc.V1 != _blc.V2)
                    FalsifyVariable();

                _key = (short)_random;   //互いに改竄をチェックし合う値の内容を同じにしておきたい
                _random += _randUpdate;

                _cipher = (short)(_blc.C ^ _key);

                return (_blc.V1 & (0x1 << 4)) != 0;
            }

            set
            {
                _key = (short)_random;
                _random += _randUpdate * 2;

                byte val = (byte)(((_random + _randUpdate) & ~(0x1 << 4))
                                | (value ? (0x1 << 4) : 0));
                // Both bytes of the short hold val, so the XOR with the 16-bit key masks each copy
                // with a different key byte.
                _cipher = (short)(((val << 8) | val) ^ _key);

            }
        }
    }

    /// <summary>
    /// 暗号化した／した事がある int型
    /// 別に [HideInInspector] とかかない限り、何かしていないと値が初期化されちゃうので、
    /// プログラマが明示的に初期化すること。
    /// </summary>
    public struct Int   //○
    {
        int _value1i;   //暗号化処理、改竄される度に値の存在位置が変わる
        int _key;   //全く法則性を見出せない乱数を生成して、暗号化する。

        public int Value
        {
            get
            {

                // Recovers the plain value, then masks it again under the current _random, so the
                // stored int changes on every read.
                int val = _value1i ^ _key;

                _key = _random;   //互いに改竄をチェックし合う値の内容を同じにしておきたい
                _random += _randUpdate;

                _value1i = val ^ _key;
                return val;
            }

            set
            {
   
                _key = _random;
                _random += _randUpdate;
                _value1i = value ^ _key;
            }
        }
    }

    /// <summary>
    /// 暗号化した／した事がある int型
    /// </summary>
    public struct IntEx  //○
    {
        int _value1i;   //暗号化処理、改竄される度に値の存在位置が変わる
        int _value2i;
        int _key;   //全く法則性を見出せない乱数を生成して、暗号化する。

        public int Value
        {
            get
            {

                int val = _value1i ^ _key;
                // The second copy uses key + _randUpdate, so the two stored ints differ while
                // encoding the same value; altering just one breaks the match.
                int val2 = _value2i ^ (_key + _randUpdate);

                if (val != val2)
                    FalsifyVariable();

                _key = _random;   //互いに改竄をチェックし合う値の内容を同じにしておきたい
                // Stepping by twice _randUpdate keeps the next key different from the key +
                // _randUpdate used for the second copy.
                _random += _randUpdate * 2;

                _value1i = val ^ _key;
                _value2i = val2 ^ (_key + _randUpdate);

                return val;
            }

            set
            {
                _key = _random;
                _random += _randUpdate * 2;

                _value1i = value ^ _key;
                _value2i = value ^ (_key + _randUpdate);

            }
        }
    }

    /// <summary>
    /// 暗号化した／した事がある float型
    /// 別に [HideInInspector] とかかない限り、何かしていないと値が初期化されちゃうので、
    /// プログラマが明示的に初期化すること。
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct Float  //○
    {
        /// <summary>
        /// _value1f and _value1i share offset 0, so the setter writes the float and then XORs its
        /// raw bits in place through the int view.
        /// </summary>
        [FieldOffset(0)]
        float _value1f;   //暗号化処理、改竄される度に値の存在位置が変わる
        [FieldOffset(0)]
        int _value1i;
        [FieldOffset(4)]
        int _key;   //全く法則性を見出せない乱数を生成して、暗号化する。
        public float Value
        {
            get
            {
                // FloatConv turns the unmasked int bits back into the float that is returned.
                _flc1.I = _value1i ^ _key;

                _key = _random;   //互いに改竄をチェックし合う値の内容を同じにしておきたい
                _random += _randUpdate * 2;
                _value1i = _flc1.I ^ _key;

                return _flc1.F;
            }

            set
            {

                _key = _random;
                _random += _randUpdate;
                _value1f = value;
                _value1i = _value1i ^ _key;
            }
        }
    }

    /// <summary>
    /// 暗号化した／した事がある float型
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct FloatEx  //○
    {
        [FieldOffset(0)]
        float _value1f;   //暗号化処理、改竄される度に値の存在位置が変わる
        [FieldOffset(0)]
        int _value1i;
        [FieldOffset(4)]
        int _value2i;
        [FieldOffset(8)]
        int _key;   //全く法則性を見出せない乱数を生成して、暗号化する。
        public float Value
        {
            get
            {
                _flc1.I = _value1i ^ _key;
                _flc2.I = _value2i ^ (_key + _randUpdate);

                if (_flc1.I != _flc2.I)
                    FalsifyVariable();

                _key = _random;   //互いに改竄をチェックし合う値の内容を同じにしておきたい
                _random += _randUpdate * 2;
                _value2i = _flc1.I ^ (_key + _randUpdate);
                _value1i = _flc1.I ^ _key;

                return _flc1.F;
            }

            set
            {

                _key = _random;
                _random += _randUpdate * 2;
                _value1f = value;
                // _value2i is derived from the unmasked bits before _value1i is masked in place,
                // so these two lines must stay in this order.
                _value2i = _value1i ^ (_key + _randUpdate);
                _value1i = _value1i ^ _key;
            }
        }
    }

    [StructLayout(LayoutKind.Explicit)]
    struct BoolConv
    {
        [FieldOffset(0)]
        public byte V1;
        [FieldOffset(1)]
        public byte V2;
        [FieldOffset(0)]
        public short C;
    }

    [StructLayout(LayoutKind.Explicit)]
    struct FloatConv
    {
        [FieldOffset(0)]
        public float F;
        [FieldOffset(0)]
        public int I;
    }

    void Awake()
    {
        // A second instance logs an error and destroys its GameObject without reseeding the shared
        // keys.
        if (Instance != null)
        {
            LanritecDebug.LogError("シングルトン二重起動");
            Destroy(gameObject);
            return;
        }
        Instance = this;

        //_randUpdate の各バイトで立っているビット数が3〜5個になるまで生成し直す。
        bool retry = true;
        // Example: a byte 0x0F has 4 set bits and passes, while 0x03 (2 bits) or 0xFC (6 bits)
        // forces a redraw of the whole int.
        while (retry)
        {
            // Random.Range with int arguments excludes the maximum, so int.MaxValue itself is
            // never drawn.
            _randUpdate = Random.Range(int.MinValue, int.MaxValue);
            retry = false;
            for (int i = 0; i < 4; ++i)
            {
                int bitCount = 0;
                for (int j = 0; j < 8; ++j)
                {
                    // Shift binds tighter than &, so this tests bit i*8+j of _randUpdate.
                    if ((1 << i * 8 + j & _randUpdate) != 0)
                    {
                        bitCount++;
                    }
                }
                if (bitCount <= 2 || bitCount >= 6)
                {
                    retry = true;
                    break;
                }
            }
        }

        _random = Random.Range(int.MinValue, int.MaxValue);

        FinishInitialize();
    }


    void Start()
    {
        LanritecDebug.Log("暗号化変数 乱数初期化完了", _tagLog);
    }

    /// <summary>
    /// 変数を改竄されてしまった場合のメソッド
    /// </summary>
    private static void FalsifyVariable()
    {
        // Every mismatch increments the counter, logs it and sets the Memory cheat flag again, so
        // repeated tampering is counted each time.
        FalsifyCount++;
        LanritecDebug.Log("データ改竄 : " + FalsifyCount, _tagLog);

        LanritecApi.SetCheatFlag(LanritecApi.eCheatFlag.Memory);
    }
}
