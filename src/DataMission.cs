/*
 * Holds the player's mission list, five boolean flags and the received reward presents. Each
 * constructed instance registers itself as the static Data, so the newest instance replaces any
 * earlier one.
 */
using System.Collections.Generic;
using static ApiDef;

/*
 * プレイヤーの現在のミッション達成状況を管理する.
 * ミッションが更新される際には、『DataMission.data.' ~ = new ();』みたいな感じで新規作成する.
 */

#region API仕様
/*
 * ApiMenuMission(path_missionInfo)
　*　プレイヤーのミッション達成状況
 */
public class DataMission {
	public List<missionData> MissionList = new List<missionData>();								// mission
    public bool[] MissionPoti = new bool[5];
	public List<t_presentData> ReceivePresents = new List<t_presentData>(); // reward
	// --- ---
	// 静的なパラメータ
	public static DataMission	Data;
	
	// --- ---
	// コンストラクド
	public DataMission() 
	{
		Data = this;
	}
}
#endregion
