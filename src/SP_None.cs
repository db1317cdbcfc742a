/*
 * SP implementation with no effect that only unpacks its parameters through ReturnParam.
 */
using UnityEngine;

public class SP_None : Sp_Base
{
    public override void InvokeMethod(object param)
    {
		// 何もしない
        ReturnParam(param);
    }
}
