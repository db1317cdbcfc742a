using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// アクティブスキルマスタ（エクセルから取り込んだデータ）
/// </summary>
public class ActiveSkillData : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int								SkillID;
		public int								SkillEffectTime;
		public int								SkillCountMin;		// 最小Lvの使用回数
		public Skill_Base.eSkillCameraType		_SkillCameraType;
		public Skill_Base.eSkillActionType		_SkillActionType;
		public int[]							MethodParam = new int[0];
	}
}
