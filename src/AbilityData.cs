using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// アビリティマスタ（エクセルから取り込んだデータ）
/// </summary>
public class AbilityData : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int							ID;
		public Ability_Base.eAbilityType	_AbilityCategory;
		public Ability_Base.eTargetType		_TargetType;
		public Ability_Base.eRange			_RangeType;
		public string						AbilityEffectName;
		public Unit_Base.eAttribute			_Attr;
		// 最小Lvのパラメータ
		public float						min_w;
		public float						min_x;
		public float						min_y;
		public float						min_z;
	}
}
