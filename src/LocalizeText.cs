/*
 * Holds localized text tables and turns a table, an entry id and the selected language into a
 * display string. Awake registers the single instance, allocates a fixed 113-slot array plus a
 * master array sized from _masterTblLocText, and stores the serialized error table; other code
 * then fills slots through SetMasterText. Lookups map an eLocalizeText value to one of the two
 * arrays, find the entry whose Id matches, and pick the string at the index of SelectedLanguage.
 * The format variants then run string.Format with a newline as argument 0. Ability and skill
 * helpers build those arguments from master data and can highlight values that changed.
 */
using UnityEngine;
using System;


/// <summary>
/// All public members are static and read Instance, so they can only be used after Awake has run on
/// the one live component.
/// </summary>
public class LocalizeText : LanritecSingletonMonoBehaviour
{
    [SerializeField]
    public string[] _language;
    [SerializeField]
    public string[] _masterTblLocText;
    [SerializeField]
    public string _scriptableObjectFolder;
    [SerializeField]
    public string _excelPath;
    [SerializeField]
    public string _excelSheet;

    [SerializeField]
    LocText _localizeErrText;

    /// <summary>
    /// _localizeText covers enum values below its length (113); _masterText holds the rest, so
    /// value 113 + k lands in _masterText[k].
    /// </summary>
    LocText[] _localizeText;
    LocText[] _masterText;

    private string _tagLog;
    /// <summary>
    /// Index into each entry's Text array; defaults to JP and is shared by every lookup, so
    /// changing it switches the language of all later calls.
    /// </summary>
    private static eLanguage _selectedLanguage = eLanguage.JP;
    public static eLanguage SelectedLanguage
    {
        get { return _selectedLanguage; }
        set { _selectedLanguage = value; }
    }

    static LocalizeText Instance;

    /// <summary>
    /// エラーテキスト表(LocalizeErrText)のId: ダイアログのボタンの文字
    /// (Title.csのダイアログと同じく、5が決定、15がキャンセル)
    /// </summary>
    public enum eLocTextErrNum
    {
        /// <summary>
        /// Ok and Yes share id 5, so both resolve to the same error-table entry.
        /// </summary>
        Button_Ok = 5,
        Bottun_Yes = 5,
        Bottun_No = 15,
    }


    void Awake()
    {
        // A second component destroys its own GameObject and leaves the first Instance and its
        // tables in place.
        if (Instance != null) {
            LanritecDebug.LogError("シングルトン二重起動", "?");
            Destroy(gameObject);
            return;
        }

        Instance = this;
        _tagLog = GetType().Name;

        // Both arrays must exist before the SetMasterText call below, which writes into them
        // through Instance.
        _localizeText = new LocText[113];
        _masterText = new LocText[_masterTblLocText.Length];

        SetMasterText(eLocalizeText.LocalizeErrText, _localizeErrText);

        FinishInitialize();
    }

    /// <summary>
    /// Enum values below _localizeText.Length are stored there directly; larger ones are shifted
    /// down by that length, e.g. with 113 slots value 115 is stored in _masterText[2]. A value
    /// beyond both arrays throws an index exception.
    /// </summary>
    public static void SetMasterText(eLocalizeText type, LocText locText)
    {
        if ((int)type < Instance._localizeText.Length)
        {
            Instance._localizeText[(int)type] = locText;
        }
        else
        {
            Instance._masterText[(int)type - Instance._localizeText.Length] = locText;
        }
    }

    /// <summary>
    /// Accepts an asset file name: a trailing ".asset" is cut, then a lower-case name is matched to
    /// the enum's proper casing. Example: "locabilitydesc.asset" becomes "locabilitydesc", matches
    /// "LocAbilityDesc" and is stored under that value. Names that match no enum value are logged
    /// and dropped.
    /// </summary>
    public static void SetMasterText(string enumName, LocText locText)
    {
        if(enumName.Substring(enumName.Length-6, 6) == ".asset")
        {
            enumName = enumName.Substring(0, enumName.Length - 6);
        }

        foreach (var s in Enum.GetNames(typeof(eLocalizeText)))
        {
            // Only an all-lower-case input can match here; a name already in exact enum casing
            // skips the loop and still passes IsDefined below.
            if (s.ToLower() == enumName)
            {
                enumName = s;
                break;
            }
        }

        if (Enum.IsDefined(typeof(eLocalizeText), enumName))
        {
            SetMasterText(
            (eLocalizeText)Enum.Parse(typeof(eLocalizeText), enumName, true), 
            locText);
        }
        else
        {
            LanritecDebug.LogError("無効なenum名が指定されました。:" + enumName, Instance._tagLog);
        }
    }

    /// <summary>
    /// A missing id logs and returns an empty string instead of throwing; the table slot itself
    /// must already be set, since text is dereferenced without a check.
    /// </summary>
    public static string GetLocalizeText(eLocalizeText type, int id)
    {
        LocText text = (int)type < Instance._localizeText.Length ? 
            Instance._localizeText[(int)type] : 
            Instance._masterText[(int)type - Instance._localizeText.Length];

        LocText.Param p = text.param.Find(obj => obj.Id == id);
        if (p == null)
        {            
            LanritecDebug.LogErrorContinue(string.Format("テキストが見つからない\nType:{0} ID:{1} Lang:{2}", type.ToString(), id, _selectedLanguage.ToString()), Instance._tagLog);
            return string.Empty;
        }

        return p.Text[(int)_selectedLanguage];
    }

    public static string GetLocalizeTextFormat(eLocalizeText type, int id, params object[] args)
    {
        LocText text = (int)type < Instance._localizeText.Length ? 
            Instance._localizeText[(int)type] : 
            Instance._masterText[(int)type - Instance._localizeText.Length];

        LocText.Param p = text.param.Find(obj => obj.Id == id);
        if (p == null)
        {
            LanritecDebug.LogErrorContinue(string.Format("テキストが見つからない\nType:{0} ID:{1} Lang:{2}", type.ToString(), id, _selectedLanguage.ToString()), Instance._tagLog);
            return string.Empty;
        }

        // Argument 0 is always a newline, so stored text can write {0} for a line break and caller
        // arguments start at {1}; e.g. "Atk {1}{0}Def {2}" with args 10, 20 gives "Atk 10", a
        // newline, then "Def 20".
        object[] senddata = new object[args.Length + 1];
        senddata[0] = "\n";
        args.CopyTo(senddata, 1);
        return string.Format(p.Text[(int)_selectedLanguage], senddata);
    }

    /// <summary>
    /// Reads fixed slot 3 of _localizeText, using the eLocTextNum value as the entry id.
    /// </summary>
    public static string GetLocalizeTextFormat(eLocTextNum id, params object[] args)
    {
        return GetLocalizeTextFormat(Instance._localizeText[3], (int)id, args);
    }

    /// <summary>
    /// Reads fixed slot 112, the last slot of the 113-entry array, with the raw id.
    /// </summary>
    public static string GetLocalizeErrTextFormat(int id, params object[] args)
    {
        return GetLocalizeTextFormat(Instance._localizeText[112], id, args);
    }

    public static string GetLocalizeTextItemName(int itemType, int id, params object[] args)
    {
        eLocalizeText locType;
        string retStr = string.Empty;
        // Type 101 reads LocCharName_jp through the unformatted lookup, so args are ignored there;
        // other types build an enum name such as "LocItemNameType3" for type 3.
        if (itemType == 101)
        {
            retStr = GetLocalizeText(eLocalizeText.LocCharName_jp, id);
        }
        else if (LanritecUtilSmallThings.Str2enum(string.Format("LocItemNameType{0}", itemType), out locType, false) == false)
        {
            LanritecDebug.LogErrorContinue("指定されたタイプのデータが無い", Instance._tagLog);
        }
        else
        {
            // The parsed value indexes _localizeText directly without the master split, so it must
            // be below that array's length.
            retStr = GetLocalizeTextFormat(Instance._localizeText[(int)locType], id, args);
        }
        return retStr;
    }
    public static string GetLocalizeTextItemDesc(int itemType, int id, params object[] args)
    {
        eLocalizeText locType;
        string retStr = string.Empty;
        // Type 101 has no description and yields an empty string; other types resolve
        // "LocItemDescType" plus the number the same way item names do.
        if (itemType == 101)
        {
            retStr = string.Empty;
        }
        else if (LanritecUtilSmallThings.Str2enum(string.Format("LocItemDescType{0}", itemType), out locType, false) == false)
        {
            LanritecDebug.LogErrorContinue("指定されたタイプのデータが無い", Instance._tagLog);
        }
        else
        {
            retStr = GetLocalizeTextFormat(Instance._localizeText[(int)locType], id, args);
        }
        return retStr;
    }

    /// <summary>
    /// Shared by the fixed-slot and item helpers that already hold a LocText; its missing-id log
    /// omits the table type because only the LocText is passed in.
    /// </summary>
    static string GetLocalizeTextFormat(LocText text, int id, params object[] args)
    {
        LocText.Param p = text.param.Find(obj => obj.Id == id);
        if (p == null)
        {
            LanritecDebug.LogErrorContinue(string.Format("テキストが見つからない\nID:{0} Lang:{1}", id.ToString(), _selectedLanguage.ToString()), Instance._tagLog);
            return string.Empty;
        }

        object[] senddata = new object[args.Length + 1];
        senddata[0] = "\n";
        args.CopyTo(senddata, 1);
        return string.Format(p.Text[(int)_selectedLanguage], senddata);
    }

    /// <summary>
    /// Returns the number of entries in the table; entries are matched by Id value elsewhere, so
    /// this count need not equal any Id.
    /// </summary>
    public static int GetLocalizeTextCount(eLocalizeText type)
    {
        LocText text = (int)type < Instance._localizeText.Length ? 
            Instance._localizeText[(int)type] : 
            Instance._masterText[(int)type - Instance._localizeText.Length];
        return text.param.Count;
    }

    /// <summary>
    /// アビリティ用の説明文テキスト取得
    /// </summary>
    public static string GetAbilityDesc(int mAbilityType, float abX, float abY, float abZ, float abW)
    {
		// Values are rounded to two places (1.234 shows as 1.23) and passed W first, so the text
		// sees W at {1}, X at {2}, Y at {3}, Z at {4} and the hit count at {5}; ids of 0 or below
		// yield an empty string.
		if (mAbilityType > 0) 
        {
            // The hit count comes from ability master data only when NotCommApi is false;
            // otherwise 0 is passed.
            if (DataCommon.Data.Common.NotCommApi == false)
            {
                // マスターデータから見てる
                DataMaster.Ability abMst = DataMaster.GetAbilityInfo(mAbilityType);
                return GetLocalizeTextFormat(eLocalizeText.LocAbilityDesc, mAbilityType,
                     System.Math.Round(abW, 2), System.Math.Round(abX, 2), System.Math.Round(abY, 2), System.Math.Round(abZ, 2), abMst.hit_count);
            }
            else
            {
                return GetLocalizeTextFormat(eLocalizeText.LocAbilityDesc, mAbilityType,
                     System.Math.Round(abW, 2), System.Math.Round(abX, 2), System.Math.Round(abY, 2), System.Math.Round(abZ, 2), 0);
            }
		} 
        else 
        {
			return string.Empty;
		}
    }

    /// <summary>
    /// アビリティ用の説明文テキスト取得
    /// </summary>
    public static string GetAbilityDesc(int mAbilityType, float abAX, float abAY, float abAZ, float abAW,
                                                       float abBX, float abBY, float abBZ, float abBW,
                                                       string color = "[00f708]")
    {
		if (mAbilityType > 0) 
        {
            // Each A value that differs from its B counterpart is wrapped in color and "[-]"; e.g.
            // abAX 1.5 against abBX 1.2 gives "[00f708]1.5[-]" with the default color, while equal
            // values stay plain.
            string A_X;
            if (abAX != abBX)
            {
                A_X = color + System.Math.Round(abAX, 2).ToString() + "[-]";
            }
            else
            {
                A_X = System.Math.Round(abAX, 2).ToString();
            }
            string A_Y;
            if (abAY != abBY)
            {
                A_Y = color + System.Math.Round(abAY, 2).ToString() + "[-]";
            }
            else
            {
                A_Y = System.Math.Round(abAY, 2).ToString();
            }
            string A_Z;
            if (abAZ != abBZ)
            {
                A_Z = color + System.Math.Round(abAZ, 2).ToString() + "[-]";
            }
            else
            {
                A_Z = System.Math.Round(abAZ, 2).ToString();
            }
            string A_W;
            if (abAW != abBW)
            {
                A_W = color + System.Math.Round(abAW, 2).ToString() + "[-]";
            }
            else
            {
                A_W = System.Math.Round(abAW, 2).ToString();
            }

            if (DataCommon.Data.Common.NotCommApi == false)
            {
                // マスターデータから見てる
                DataMaster.Ability abMst = DataMaster.GetAbilityInfo(mAbilityType);
                // The hit count is converted to a string here, while the fallback branch passes
                // the integer 0; string.Format renders both the same way.
                return GetLocalizeTextFormat(eLocalizeText.LocAbilityDesc, mAbilityType,
                     A_W, A_X, A_Y, A_Z, abMst.hit_count.ToString());
            }
            else
            {
                return GetLocalizeTextFormat(eLocalizeText.LocAbilityDesc, mAbilityType,
                     A_W, A_X, A_Y, A_Z, 0);
            }
        } 
        else 
        {
			return string.Empty;
		}
    }

    /// <summary>
    /// スキル用の説明文テキスト取得
    /// </summary>
    public static string GetSkillDesc(int mSkillId, ApiDef.eSkillMaster type, int skillAtack)
    {
        // Only passive skills have description text; other types, and ids of 0 or below, return an
        // empty string.
        if (type == ApiDef.eSkillMaster.Passive) 
        {
            if (mSkillId > 0)
            {
                DataMaster.SkillPassive ds = DataMaster.GetPassiveSkillInfo(mSkillId);
                // Time-type skills show skillAtack divided by 100 with two decimals (250 becomes
                // "2.50"); Standard and any other type show the raw integer. Placeholders {2} to
                // {4} receive the three method parameters.
                switch (ds.param_type)
                {
                    case DataMaster.eSkillParamType.Time:
                        // ターン系
                        return GetLocalizeTextFormat(eLocalizeText.LocPassiveSkillDesc, mSkillId, (skillAtack / 100.0f).ToString("F2"), ds.method_param_1, ds.method_param_2, ds.method_param_3);

                    case DataMaster.eSkillParamType.Standard:
                    default:
                        // 通常
                        return GetLocalizeTextFormat(eLocalizeText.LocPassiveSkillDesc, mSkillId, skillAtack, ds.method_param_1, ds.method_param_2, ds.method_param_3);
                }
            }
            else
            {
                return string.Empty;
            }
        }
        else
        {
            // 今のスキル用説明分は無し
            return string.Empty;
        }
    }

    /// <summary>
    /// スキル用の説明文テキスト取得
    /// </summary>
    public static string GetSkillDesc(int mSkillId, ApiDef.eSkillMaster type, int skillAtack, int prev_skillAtack, string color = "[00f708]")
    {
        if (type == ApiDef.eSkillMaster.Passive)
        {
            if (mSkillId > 0)
            {
                DataMaster.SkillPassive ds = DataMaster.GetPassiveSkillInfo(mSkillId);
                switch (ds.param_type)
                {
                    case DataMaster.eSkillParamType.Time:
                        // ターン系
                        if (skillAtack != prev_skillAtack)
                        {
                            return GetLocalizeTextFormat(eLocalizeText.LocPassiveSkillDesc, mSkillId,
                                color + (skillAtack / 100.0f).ToString("F2") + "[-]", 
                                ds.method_param_1, ds.method_param_2, ds.method_param_3);
                        }
                        else
                        {
                            return GetLocalizeTextFormat(eLocalizeText.LocPassiveSkillDesc, mSkillId,
                                (skillAtack / 100.0f).ToString("F2"),
                                 ds.method_param_1, ds.method_param_2, ds.method_param_3);
                        }

                    case DataMaster.eSkillParamType.Standard:
                    default:
                        // 通常
                        if (skillAtack != prev_skillAtack)
                        {
                            return GetLocalizeTextFormat(eLocalizeText.LocPassiveSkillDesc, mSkillId, 
                                color + skillAtack.ToString() + "[-]",
                                ds.method_param_1, ds.method_param_2, ds.method_param_3);
                        }
                        else
                        {
                            return GetLocalizeTextFormat(eLocalizeText.LocPassiveSkillDesc, mSkillId,
                                skillAtack, 
                                ds.method_param_1, ds.method_param_2, ds.method_param_3);
                        }

                }
            }
            else
            {
                return string.Empty;
            }
        }
        else
        {
            // 今のスキル用説明分は無し
            return string.Empty;
        }
    }

}
