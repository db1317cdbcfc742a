/*
 * Drives one on-screen buff icon for a unit; the icon can hold several buff entries and cycle
 * through them. _buffList and _valueList are parallel lists kept in step by AddBuff,
 * ChangeValueBuff and RemoveBuff, and _idx marks the entry drawn now. SetUpIcon or SetUpIconLoop
 * fill the lists with counting off, and ChangeIcon turns counting on, after which Update advances
 * _idx once per second. Every draw goes through SetBuffIconSprite, which picks sprites by the
 * value's sign. A zero value removes its entry, and removing the last entry destroys the icon's
 * parent object and reports it to the owning Unit.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class BuffIcon : MonoBehaviour
{
    List<eBuffIcon> _buffList = new List<eBuffIcon>();
    List<int> _valueList = new List<int>();
    Unit _unit = null;

    /// <summary>
    /// EnumのBuffIconのカテゴリをリターンする
    /// </summary>
    public static eBuffCate GetBuffCategory(eBuffIcon icon)
    {
        // Groups icon kinds into three categories; any value not listed, such as Hate or Max,
        // falls to Max, and an alias such as Attack matches the Damage case because it shares that
        // number.
        switch (icon)
        {
            case eBuffIcon.Damage:
            case eBuffIcon.Critical:
            case eBuffIcon.KnockBack:

                return eBuffCate.A;

            case eBuffIcon.Defense:
            case eBuffIcon.Decoy:
            case eBuffIcon.Hide:
            case eBuffIcon.Counter:
            case eBuffIcon.ResistDebuff:

                return eBuffCate.B;

            case eBuffIcon.Speed:
            case eBuffIcon.Regene:

                return eBuffCate.C;

            default:
                return eBuffCate.Max;

        }
    }

    public enum eBuffCate
    {
        A,
        B,
        C,
        Max,
    }

    public enum eBuffIcon
    {
        /// <summary>
        /// These ordinals index _iconBuffList and _iconDebuffList in SetBuffIconSprite, so the
        /// sprite lists must follow this order.
        /// </summary>
        Damage,
        Defense,
        Speed,
        Decoy,
        Hide,
        Critical,
        KnockBack,
        Regene,
        Counter,
        Hate,
        ResistDebuff,
        Max,

        // 別名: Unit.CheckBuffIcon の書き方 (buff_value は Max 個)
        Attack = Damage,
        /// <summary>
        /// Aliases add no new numbers, so any switch or sprite lookup treats, for example, Blow
        /// exactly like KnockBack.
        /// </summary>
        Defence = Defense,
        Blow = KnockBack,
        CriticalChance = Critical,
        Reflection = Counter,
        Regen = Regene,
    }

    [SerializeField]
    SpriteRenderer _nowIcon = null;

    [SerializeField]
    SpriteRenderer _arrow = null;
    [SerializeField]
    SpriteRenderer _arrow_bk = null;

    [SerializeField]
    Text _pow_text = null;

    [SerializeField]
    List<Sprite> _iconBuffList = null;

    [SerializeField]
    List<Sprite> _iconDebuffList = null;

    /// <summary>
    /// SetBuffIconSprite reads index 0 of _arrowList for positive values and index 1 for negative
    /// ones.
    /// </summary>
    [SerializeField]
    List<Sprite> _arrowList = null;
    [SerializeField]
    List<Sprite> _arrowBkList = null;

    /// <summary>
    /// Kept from setup and handed back to the Unit by Switch and RemoveIcon.
    /// </summary>
    eBuffCate _cate;

    /// <summary>
    /// Seconds left until the next rotation step; reset to 1 after each step.
    /// </summary>
    float _timer = 0;

    /// <summary>
    /// Index into both parallel lists of the entry on display.
    /// </summary>
    int _idx = 0;

    /// <summary>
    /// Gates rotation in Update: the setup methods clear it and ChangeIcon sets it.
    /// </summary>
    bool isCount = false;

    /// <summary>
    /// Shows both arrow renderers for the six kinds listed and hides them for every other kind; a
    /// null renderer is skipped.
    /// </summary>
    void SetParts(eBuffIcon icon)
    {
        switch (icon)
        {
            case eBuffIcon.Damage:
            case eBuffIcon.Defense:
            case eBuffIcon.Speed:
            case eBuffIcon.Critical:
            case eBuffIcon.KnockBack:
            case eBuffIcon.ResistDebuff:

                if (_arrow != null)
                {
                    _arrow.enabled = true;
                }
                if (_arrow_bk != null)
                {
                    _arrow_bk.enabled = true;
                }
                break;

            default:

                if (_arrow != null)
                {
                    _arrow.enabled = false;
                }
                if (_arrow_bk != null)
                {
                    _arrow_bk.enabled = false;
                }

                break;

        }
    }

    /// <summary>
    /// Builds the label under the icon: a percent sign for the first group, a count suffix for
    /// Decoy and Hide, and an empty string for anything else, such as Regene or Hate.
    /// </summary>
    string GetValueText(eBuffIcon icon, int value)
    {
        string ret_val = string.Empty;

        switch (icon)
        {
            case eBuffIcon.Damage:
            case eBuffIcon.Defense:
            case eBuffIcon.Speed:
            case eBuffIcon.Critical:
            case eBuffIcon.KnockBack:
            case eBuffIcon.Counter:
            case eBuffIcon.ResistDebuff:

                ret_val = value.ToString() + "%";

                break;

            case eBuffIcon.Decoy:
            case eBuffIcon.Hide:

                ret_val = value.ToString() + "回";

                break;

            default:

                break;

        }

        return ret_val;
    }

    void Update()
    {
        if (isCount)
        {
            _timer -= Time.deltaTime;

            // Rotation needs two or more entries; with one, the timer just keeps falling without
            // effect. With [Damage, Defense] and _idx 1, _idx becomes 2, which is not less than
            // Count, so it wraps to 0.
            if (_timer <= 0 && _buffList.Count > 1)
            {
                _idx++;

                _timer = 1;

                if (_buffList.Count <= _idx)
                {
                    _idx = 0;
                }

                // A zero value draws nothing and returns false, so that entry is dropped here.
                if (!SetBuffIconSprite(_buffList[_idx], _valueList[_idx]))
                {
                    RemoveBuff(_buffList[_idx]);
                }
            }
        }
    }

    /// <summary>
    /// SetUpIcon
    /// </summary>
    /// <param name="cate">A,B,Cで並びが変わる</param>
    /// <param name="type">BuffDebuff</param>
    /// <param name="value">数値</param>
    public void SetUpIcon(Unit unit, eBuffCate cate, eBuffIcon type, int value)
    {
        _timer = 1f;
        _unit = unit;
        _cate = cate;
        // With empty lists and _idx 0, the new entry lands at index 0 and is drawn at once; a zero
        // value is removed straight away.
        ChangeValueBuff(type, value);
        isCount = false;

    }

    public void SetUpIconLoop(Unit unit, eBuffCate cate, List<eBuffIcon> type, List<int> value)
    {
        _timer = 1f;
        _unit = unit;
        _cate = cate;
        // value is read at the same indices, so it needs at least type.Count entries; a repeated
        // type just overwrites its earlier value.
        for (int i = 0; i < type.Count; i++)
        {
            ChangeValueBuff(type[i], value[i]);
        }

        isCount = false;

    }

    public void ChangeIcon(eBuffIcon type, int value)
    {
        isCount = true;

        // Draws directly without touching the lists, so the next rotation step draws from the
        // lists again.
        SetBuffIconSprite(type, value);
    }

    /// <summary>
    /// No duplicate check here, unlike ChangeValueBuff; with a duplicate, IndexOf would only ever
    /// find the first copy.
    /// </summary>
    public void AddBuff(eBuffIcon type, int value)
    {
        _buffList.Add(type);
        _valueList.Add(value);
    }

    public void ChangeValueBuff(eBuffIcon type, int value)
    {
        int idx = _buffList.IndexOf(type);

        if (idx < 0)
        {
            AddBuff(type, value);
            idx = _valueList.Count - 1;
        }

        _valueList[idx] = value;

        // Only the entry on display is redrawn; any other entry is just dropped when its value is
        // zero.
        if (_idx == idx)
        {
            if (!SetBuffIconSprite(type, value))
            {
                RemoveBuff(type);
            }
        }
        else
        {
            if (value == 0)
            {
                RemoveBuff(type);
            }
        }
    }

    public bool SetBuffIconSprite(eBuffIcon type, int value)
    {
        SetParts(type);

        // A negative value draws the debuff sprite, or clears the sprite if that slot is null, and
        // shows the value's magnitude.
        if (value < 0)
        {
            if (_iconDebuffList[(int)type] != null)
            {
                _nowIcon.sprite = _iconDebuffList[(int)type];
            }
            else
            {
                _nowIcon.sprite = null;
            }

            if (_pow_text != null)
            {
                _pow_text.text = GetValueText(type, -value);
            }
            if (_arrow != null)
            {
                _arrow.sprite = _arrowList[1];
            }
            if (_arrow_bk != null)
            {
                _arrow_bk.sprite = _arrowBkList[1];
            }
            return true;
        }
        else if (value > 0)
        {
            _nowIcon.sprite = _iconBuffList[(int)type];

            if (_pow_text != null)
            {
                _pow_text.text = GetValueText(type, value);
            }
            if (_arrow != null)
            {
                _arrow.sprite = _arrowList[0];
            }
            if (_arrow_bk != null)
            {
                _arrow_bk.sprite = _arrowBkList[1];
            }
            return true;
        }

        // Zero leaves the sprite as it was, though SetParts has already run; false tells callers
        // to remove the entry.
        return false;
    }

    public void UpdateIcon(Sprite sprite)
    {
        _nowIcon.sprite = sprite;
    }

    public void RemoveBuff(eBuffIcon type)
    {
        // With one entry or none, the whole icon is destroyed instead of emptying the lists.
        if (_buffList.Count <= 1)
        {
            RemoveIcon();
        }
        else
        {
            // Keeps _idx on the same entry: with [Damage, Speed, Hide], _idx 2 and Damage removed
            // at 0, _idx drops to 1 and still shows Hide. Removing the shown entry zeroes _timer
            // so Update steps on the next frame while counting.
            for (int i = 0; i < _buffList.Count; i++)
            {
                if (_buffList[i] == type)
                {
                    if (_idx < i)
                    {

                    }
                    else if (_idx > i)
                    {
                        _idx--;
                    }
                    else
                    {
                        _timer = 0;
                    }

                    break;
                }
            }

            // type must be present, since IndexOf returns -1 otherwise and RemoveAt would throw.
            int idx = _buffList.IndexOf(type);

            _buffList.RemoveAt(idx);
            _valueList.RemoveAt(idx);

            // Covers removing the last entry while it was shown.
            if (_idx >= _buffList.Count)
            {
                _idx = 0;
            }

            SetBuffIconSprite(_buffList[_idx], _valueList[_idx]);
        }
    }

    public void Switch()
    {
        // Passes the lists and the parent's local position to the Unit, then destroys the parent
        // along with this icon.
        _unit.CreateBuffLoopIcon(_cate, _buffList, _valueList, this.transform.parent.localPosition);

        GameObject.DestroyObject(this.transform.parent.gameObject);

    }

    public void RemoveIcon()
    {
        // The Unit is told the category and current sprite before the object goes.
        _unit.RemoveBuffIcon(_cate, _nowIcon.sprite);
        DestroyObject(this.transform.parent.gameObject);
    }

    /// <summary>
    /// アイコンをDestroy
    /// </summary>
    public void DestroyIcon()
    {
        // Unlike RemoveIcon, the Unit is not notified.
        DestroyObject(this.transform.parent.gameObject);
    }
}
