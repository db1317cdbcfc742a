/*
 * A single instance runs the app data initializer assigned in the inspector during Awake, then
 * marks itself ready.
 */
using UnityEngine;

public class LanritecAppData : LanritecSingletonMonoBehaviour
{
	private static LanritecAppData Instance;
	[SerializeField]
	private InterfaceAppData _interfaceAppData;

	private void Awake()
	{
		if(Instance != null){
			LanritecDebug.LogError("シングルトン二重起動", "?");
			Destroy(this.gameObject);
			return;
		}
		Instance = this;

		_interfaceAppData.Initialize();
		
		FinishInitialize();
	}
}
