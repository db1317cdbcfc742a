using UnityEngine;

/// <summary>
/// ルームプロパティの中で扱う項目
/// </summary>
internal static class CustomPropertyEnum {
	// 文字列に変換する
	public static string CustomPropertyString (this PhotonManager.CustomPropertyColumn value) {
		string[] _customProperty = new string[]{
			// ルームID
			"RoomId",
			// 相手をサーチするルームのID
			"WatchId",
			// ステージID
			"StageId",
			// 緯度
			"Latitude",
			// 経度
			"Longitude",
			// フレンド限定か
			"IsFriendOnly",
			// ホストユーザーのID
			"HostUserID",
			// ホストユーザーの名前
			"HostName",
			// ホストユーザーのレベル
			"HostLevel",
			// ホストユーザーのキャラID
			"HostCharaID",
			// 現在の招待モード
			"NowInviteMode",
			// ルーム作成時間
			"CreateRoomTime"};
		// Entries are indexed by the enum's int value, so their order must match the enum;
		// undefined values throw IndexOutOfRangeException.
		return _customProperty[(int)value];
	}
}
