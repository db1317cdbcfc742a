/*
 * Stores a float min and max for an Inspector drawer to limit values to.
 */
using UnityEngine;

/// <summary>
/// 数値を指定した範囲の数値で制限する
/// </summary>
public class RangeFormAttribute : PropertyAttribute
{

    // 最小値
    public float min;

    // 最大値
    public float max;

    public RangeFormAttribute(float min, float max)
    {
        this.min = min;
        this.max = max;
    }
}
