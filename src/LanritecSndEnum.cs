/// <summary>
/// サウンド名の列挙
/// 値はサウンド情報テーブル(LanritecSndInfo.param)の並び順のインデックス（LanritecSndData.AudioClipListの添字）
/// アセット名(拡張子なし)と同名で、Enum.Parseでアセット名から引かれる
/// </summary>
public static class LanritecSndEnum
{
	public enum eName
	{
		Non		= -1,		// なし

		// BGM
		bgm_002 = 0,
		bgm_003,
		bgm_004,
		bgm_005,
		bgm_006,
		bgm_007,
		bgm_008,
		bgm_024,
		bgm_032,
		bgm_035,
		bgm_038,
		bgm_038_1,

		// SE
		se_spn_common_011_2_s,
		se_spn_common_011_s,
		se_spn_common_013_s,
		se_spn_common_016,
		se_spn_common_017,
		se_spn_common_018_s,
		se_spn_common_019_s,
		se_spn_common_031,
		se_spn_common_032,
		se_spn_common_033,
		se_spn_common_034,
		se_spn_common_035,
		se_spn_common_043_s,
		se_spn_common_050,
		se_spn_common_051,
		se_spn_common_052,
		se_spn_common_053_s,
		se_spn_common_054,
		se_spn_common_055_s,
		se_spn_common_056_s,
		se_ui_bt_007,
		se_ui_bt_008_s,
		se_ui_bt_009,
		se_ui_bt_010_lp,
		se_ui_bt_012,
		se_ui_bt_016_s,
		se_ui_bt_019,
		se_ui_bt_020,
		se_ui_bt_023,
		se_ui_bt_024,
		se_ui_bt_025_s,
		se_ui_bt_031,
		se_ui_home_001_s,
		se_ui_home_002,
		se_ui_home_003,
		se_ui_home_004,
		se_ui_home_005,
		se_ui_home_006,
		se_ui_home_007,
		se_ui_home_008,
		se_ui_home_009,
		se_ui_home_011,
		se_ui_home_012,
		se_ui_home_013,
		se_ui_home_014,
		se_ui_home_019,
		se_ui_home_020,
		se_ui_home_025,
		se_ui_home_026,
		se_ui_home_027,
	}
}
