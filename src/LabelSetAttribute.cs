/*
 * Carries a replacement Inspector label string for a property drawer to read.
 */
using UnityEngine;

/// <summary>
/// 表示する変数名を変更する
/// </summary>
public class LabelSetAttribute : PropertyAttribute
{
    public string Label;

    public LabelSetAttribute(string label)
    {
        Label = label;
    }
}
