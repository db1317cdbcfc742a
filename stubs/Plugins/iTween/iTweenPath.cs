// Stand-in for iTween's iTweenPath: a named list of nodes, registered while enabled; GetPath returns its nodes.
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
	public string pathName = "";
	public List<Vector3> nodes = new List<Vector3>();

	static readonly Dictionary<string, iTweenPath> _paths = new Dictionary<string, iTweenPath>();

	void OnEnable() { _paths[(pathName ?? "").ToLowerInvariant()] = this; }

	void OnDisable()
	{
		string key = (pathName ?? "").ToLowerInvariant();
		if (_paths.TryGetValue(key, out var p) && p == this) _paths.Remove(key);
	}

	// The nodes of the path of that name, or null when no enabled path has it.
	public static Vector3[] GetPath(string requestedName)
	{
		if (requestedName != null && _paths.TryGetValue(requestedName.ToLowerInvariant(), out var p) && p != null && p.gameObject != null) return p.nodes.ToArray();
		Debug.Log("iTweenPath: no path named " + requestedName);
		return null;
	}
}
