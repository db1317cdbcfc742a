using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ガチャ演出（サブシーン Gacha_Direction）
/// 引いた数だけ球を出し(色は GachaDirectionLot の抽選)、順に割ってキャラはカットインを見せ、カードを並べる。
/// 演出が終わった後のタップでガチャトップに戻る(UIGachaManager.UnloadDirection)
/// </summary>
public class UIGachaDirection : MonoBehaviour
{
    [SerializeField]
    private GameObject
        _ballGridObj
        , _ballPref
        , _cardGridObj
        , _cardPref
        ;
    [SerializeField]
    private UIGachaCutIn _cutIn;

    private UIGachaManager _gMgr;
    private bool _isFinished;

    IEnumerator Start()
    {
        _gMgr = GameObject.FindGameObjectWithTag("UIManager").GetComponent<UIGachaManager>();
        List<ApiDef.t_rewardData> rewards = DataGacha.Data.Rewards;

        //球を出す
        List<GachaBall> balls = new List<GachaBall>();
        foreach (ApiDef.t_rewardData reward in rewards)
        {
            GachaBall ball = NGUITools.AddChild(_ballGridObj, _ballPref).GetComponent<GachaBall>();
            ball.OnChangeColor(reward.Item_type_id == ApiDef.eItem.CHARA
                ? GachaDirectionLot.LotBall(_gMgr.CurrentGachaType, DataMaster.GetCharaInfo(reward.Item_id).m_rare_id)
                : GachaDirectionLot.LotBallItem());
            balls.Add(ball);
        }
        yield return new WaitForSeconds(1f);

        //順に割って結果を見せる
        for (int i = 0; i < rewards.Count; i++)
        {
            balls[i].ShowResult();
            if (rewards[i].Item_type_id == ApiDef.eItem.CHARA)
            {
                _cutIn.gameObject.SetActive(true);
                _cutIn.StartGachaCutIn(rewards[i].Item_id);
                while (_cutIn.gameObject.activeSelf) yield return null;
            }
            if (rewards[i].Item_type_id == ApiDef.eItem.CHARA || rewards[i].Item_type_id == 100)
            {
                NGUITools.AddChild(_cardGridObj, _cardPref).GetComponent<UnitCard>().SetUp(DataMaster.GetCharaInfo(rewards[i].Item_id), null, 0);
            }
        }
        _isFinished = true;
    }

    /// <summary>画面タップ</summary>
    public void OnPushScreen()
    {
        if (!_isFinished) return;
        _isFinished = false;

        _gMgr.UnloadDirection();
    }
}
