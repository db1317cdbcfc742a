using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// パッシブスキルマスタ（エクセルから取り込んだデータ）
/// </summary>
public class PassiveSkillData : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int								SkillID;
		public Skill_Base.eSkillCategory		_SkillCategory;
		public Skill_Base.eTargetType			TargetType;
		public int								SkillParamMin;		// 最小Lvの効果量
		public int[]							MethodParam = new int[0];
	}
}
