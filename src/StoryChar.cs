/*
 * Animates a story character texture with up to three independent tasks that Update advances: a
 * color fade, a move by an offset, and a destroy after a frame count. Each task is a small object
 * that is null when idle. Update lerps by elapsed over finish time and, once elapsed passes the
 * finish time, snaps to the end value and clears the task. A new color change replaces a running
 * one, while a move is refused until the current move ends.
 */
using UnityEngine;
using System;

public class StoryChar : MonoBehaviour
{
    class ChangeColTask
    {
        public UITexture Texure;
        public Color StCol;
        public Color EdCol;
        public float ElapsedTime;
        public float FinishTime;
        public Action FinishAction;
    }
    private ChangeColTask _changeCol;

    class MoveTask
    {
        public UITexture Texure;
        public Vector3 StPos;
        public Vector3 EdPos;
        public float ElapsedTime;
        public float FinishTime;
    }
    private MoveTask _move;

    class DestroyTask
    {
        public int frame;
    }
    private DestroyTask _destroy;

    void Update()
    {
        if (_changeCol != null)
        {
            _changeCol.ElapsedTime += Time.deltaTime;
            if (_changeCol.ElapsedTime > _changeCol.FinishTime)
            {
                _changeCol.Texure.color = _changeCol.EdCol;
                // FinishAction runs once, after the final color is set and before the task clears.
                if (_changeCol.FinishAction != null) { _changeCol.FinishAction(); }
                _changeCol = null;
            }
            else { _changeCol.Texure.color = Color.Lerp(_changeCol.StCol, _changeCol.EdCol, _changeCol.ElapsedTime / _changeCol.FinishTime); }
        }

        if (_move != null)
        {
            _move.ElapsedTime += Time.deltaTime;
            if (_move.ElapsedTime > _move.FinishTime)
            {
                _move.Texure.transform.localPosition = _move.EdPos;
                _move = null;
            }
            else { _move.Texure.transform.localPosition = Vector3.Lerp(_move.StPos, _move.EdPos, _move.ElapsedTime / _move.FinishTime); }
        }

        if (_destroy != null)
        {
            // A count of 0 destroys the object on the next Update; a count of 2 decrements twice
            // and destroys on the third.
            if (_destroy.frame == 0) { Destroy(this.gameObject); }
            else { _destroy.frame--; }
        }
    }

    /// <summary>
    /// 色の変更を開始
    /// </summary>
    /// <param name="tex">変更するテクスチャ</param>
    /// <param name="col">変更先の色</param>
    /// <param name="time">変更までにかかる時間</param>
    /// <param name="action">変更完了時の処理</param>
    public void StartColorChange(UITexture tex, Color col, float time, Action action = null)
    {
        _changeCol = new ChangeColTask();
        _changeCol.Texure = tex;
        _changeCol.StCol = tex.color;
        _changeCol.EdCol = col;
        _changeCol.FinishTime = time;
        _changeCol.FinishAction = action;
    }

    /// <summary>
    /// 位置の変更を開始
    /// </summary>
    /// <param name="tex">移動するテクスチャ</param>
    /// <param name="x">X方向の移動量</param>
    /// <param name="y">Y方向の移動量</param>
    /// <param name="time">移動にかかる時間</param>
    public void StartMove(UITexture tex, float x, float y, float time)
    {
        if (_move != null) { LanritecDebug.LogErrorContinue("移動が完了するまでは次の移動はできません", this.GetType().Name); return; }
        _move = new MoveTask();
        _move.Texure = tex;
        _move.StPos = tex.transform.localPosition;
        // The end keeps the start z: a start of (10, 20, 0) with x 5 and y -4 ends at (15, 16, 0)
        // and passes (12.5, 18, 0) at half the time.
        _move.EdPos = _move.StPos;
        _move.EdPos.x += x;
        _move.EdPos.y += y;
        _move.FinishTime = time;
    }

    /// <summary>
    /// 破壊を開始する
    /// </summary>
    /// <param name="frame">破壊までのフレーム数</param>
    public void StartDestroy(int frame)
    {
        _destroy = new DestroyTask();
        _destroy.frame = frame;
    }
}
