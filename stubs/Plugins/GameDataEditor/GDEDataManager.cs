// Stand-in for the GameDataEditor plug-in (namespace GameDataEditor). The game only imports the namespace
// (SpineManager.cs) and calls none of its members, so this holds the namespace and an empty data store.
namespace GameDataEditor
{
	public static class GDEDataManager { }
}
