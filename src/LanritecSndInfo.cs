using System.Collections.Generic;

using UnityEngine;
using System.Xml.Serialization;

public class LanritecSndInfo : ScriptableObject{

	public List<Param> param = new List<Param>();

	[System.Serializable]
	public class Param{
		public string	Code ;                      // SEキュー指定コード

		public LanritecSndEnum.eName	Name ;                      // サウンドID
		public LanritecSndGroup.eSubGroup	SubGroup ;        // サブグループ

		public float	Volume			;           // ベースのボリューム設定
		public float	Pan				;           // パン値
		public float	PitchMin		;           // 変動ピッチ最低値
		public float	PitchMax		;           // 変動ピッチ最大値
		public int		LoopNum			;           // ループ回数
		public float	LoopStartTime	;           // ループ開始時間
		public float	LoopEndTime		;           // ループ終了時間
		public float	PlayableTime	;           // 演奏時間
		public float	Guarantee		;           // 優先度を保証して再生する時間

		public LanritecSndChannel.eOverWrite	OverWrite;                    // 上書き設定の方法
		public int						Priority;     // 上書き設定優先度
		public string					SrcName;      // 使用しているソースファイル名
		public string					AssetBundleName;// アセットバンドル名
	}
}
