using System.Collections.Generic;

using UnityEngine;
using System.Xml.Serialization;

public class LocText : ScriptableObject{
	public List<Param> param = new List<Param>();

	[System.Serializable]
	public class Param{
		public int		Id;								// ID
		public	string[]	Text;							// 文字列
	}

}
