// Stand-in for CodeStage Anti-Cheat Toolkit's obscured types: holds the plain value (no in-memory scrambling) and
// converts to and from the plain type. The game only imports the namespace
// (BattleManager.Multi.cs), so only ObscuredInt is here.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredInt : IEquatable<ObscuredInt>, IComparable<ObscuredInt>
	{
		readonly int _value;
		ObscuredInt(int value) { _value = value; }
		public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
		public static implicit operator int(ObscuredInt value) { return value._value; }
		public static ObscuredInt operator ++(ObscuredInt v) { return new ObscuredInt(v._value + 1); }
		public static ObscuredInt operator --(ObscuredInt v) { return new ObscuredInt(v._value - 1); }
		public bool Equals(ObscuredInt other) { return _value == other._value; }
		public int CompareTo(ObscuredInt other) { return _value.CompareTo(other._value); }
		public override bool Equals(object obj) { return obj is ObscuredInt o && Equals(o); }
		public override int GetHashCode() { return _value.GetHashCode(); }
		public override string ToString() { return _value.ToString(); }
	}
}
