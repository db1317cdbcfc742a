/*
 * Abstract base for SP behaviours: InvokeMethod receives a packed object array and subclasses call
 * ReturnParam to unpack it into the shared fields _baseSp, _baseUnit and _strParams before using
 * them. The nested enums list where an effect is aimed and where it appears.
 */
using UnityEngine;

public abstract class Sp_Base : MonoBehaviour
{
    protected UnitSp _baseSp;
    protected Unit _baseUnit;
    protected string[] _strParams;
    /// <summary>
    /// SPの実装関数
    /// </summary>
    public abstract void InvokeMethod(object param);

    protected void ReturnParam(object param)
    {
        // param must be an object[] whose element 0 is the UnitSp and whose remaining elements are
        // the string parameters, so an array of n elements yields n-1 strings.
        object[] param_array = (object[])param;
        _strParams = new string[param_array.Length - 1];
        _baseSp = param_array[0] as UnitSp;
        // The Unit is taken from the same GameObject as the UnitSp.
        _baseUnit = _baseSp.transform.GetComponent<Unit>();

        // Element i+1 goes to slot i so positions are kept; null entries and entries whose text is
        // empty leave their slot null, so for {sp, "a", null, "b"} _strParams is {"a", null, "b"}.
        for (int i = 0; i < param_array.Length - 1; i++)
        {
            if (param_array[i + 1] == null)
            {
                continue;
            }
            if(param_array[i + 1].ToString() == string.Empty)
            {
                continue;
            }
            _strParams[i] = param_array[i + 1].ToString();
        }
    }

	/// <summary>
	/// エフェクトの対象を決める条件
	/// </summary>
	public enum eEffectCameraType {
		AimingActivePlayer = 0,				// アクティブな味方カメラ
		AimingBetweenActiveUnitAndTarget,	// アクティブな味方と対象のカメラ
		AimingAllPlayer,					// 味方全体カメラ
		AimingTargetEnemy,					// 対象の敵カメラ
		AimingAllEnemy,						// 敵全体
		AimingCameraPositionBone,			// カメラに張り付いているエフェクト用カメラ
	};
	/// <summary>
	/// エフェクトの出現位置を決める条件
	/// </summary>
	public enum eEffectPosType {
		ActiveUnit = 0,						// アクティブな味方
		BetweenActiveUnitAndTarget,			// アクティブな味方と対象の間
		TargetFriendAll,					// 味方全員
		TargetFrienIndividual,				// 指定した味方
		TargetEnemy,						// 指定した敵
		TargetEnemyAll,						// 敵全体
		TargetEnemyIndividual,				// 指定した敵 個別
	}
}
