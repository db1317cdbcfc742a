using UnityEngine;

/// <summary>
/// オブジェクトの取得した上でInspector上での数値変化を受けない
/// </summary>
public class CheckOnlyAttribute : PropertyAttribute
{
   
}
