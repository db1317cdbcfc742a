using UnityEngine;

/// <summary>
/// MonoBehaviourのシングルトン
/// Instance : シーンにあればそれを、無ければ新しいGameObjectに生成して返す（シーンをまたいで残す）
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

	public static T Instance {
		get {
			if (_instance == null) {
				_instance = (T)FindObjectOfType(typeof(T));
				if (_instance == null) {
					GameObject go = new GameObject(typeof(T).Name);
					DontDestroyOnLoad(go);
					_instance = go.AddComponent<T>();
				}
			}
			return _instance;
		}
	}

	protected virtual void Awake()
	{
		if (_instance == null) {
			_instance = this as T;
		}
		else if (_instance != this) {
			Destroy(this);
		}
	}
}
