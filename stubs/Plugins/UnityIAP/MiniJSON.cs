// Stand-in for Unity IAP's bundled MiniJSON (UnityEngine.Purchasing.MiniJSON): the same reader and writer as
// MiniJSON.Json (stubs/Plugins/JSON).
namespace UnityEngine.Purchasing.MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json) { return global::MiniJSON.Json.Deserialize(json); }
		public static string Serialize(object obj) { return global::MiniJSON.Json.Serialize(obj); }
	}
}
