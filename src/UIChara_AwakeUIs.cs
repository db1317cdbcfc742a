/*
 * Forwards setup and refresh calls to the awake content object; setup also turns on character
 * parameters in the power-up panel.
 */
using UnityEngine;

public class UIChara_AwakeUIs : MonoBehaviour
{
    [SerializeField]
    UIChara_PowupPanel _pwPnl;

        [SerializeField]
    public UICharaContants_Awake _contentObj_Awake;
    
    public void SetParam()
    {
        _contentObj_Awake.SetParam();
        _pwPnl.SetCharaParamEnable(true);
    }

    public void UpdateParam()
    {
        _contentObj_Awake.UpdateParam();
    }
}
