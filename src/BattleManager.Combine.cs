using System.Collections.Generic;
using UnityEngine;

public partial class BattleManager : MonoBehaviour
{
    // CombineAttackPlayersUnits: the identical field in BattleManager.cs builds
#if BATTLE_UNUSED_COPY
    public Dictionary<Unit, CombineTargetClass> CombineAttackPlayersUnits = new Dictionary<Unit, CombineTargetClass>();
#endif

    public void StartHeroCombineAttack()
    {
        //　メインに通常の攻撃アクションからそのままコンバインの攻撃アクションに移行するように

        _state = State.CombineAttackPhase;



        Camera.main.GetComponent<CameraController>().CombineCamera.gameObject.SetActive(false);


        p_Con.GetActiveUnit().GetComponent<Unit>().TurnCirecle.SetActive(false);
        CombineAttackPlayersUnits.Clear();
        CombineAttackEnemysUnits.Clear();
        CombineAttackMainUnit = null;



        CombineCutInDataUnit.Clear();//新しくカットイン用のユニットを管理

        isCombineAttackReserve = false;
        p_Con._transformReserveObject.SetActive(false);
        p_Con._transformObjectMask.SetActive(true);
        p_Con._transformObjectThumb.SetActive(true);
        Camera.main.GetComponent<CameraController>().CombineCamera.gameObject.GetComponent<CombineManager>().DisableCombineUpButton();

        RushEndCount = 0;
        CBBackGround.SetActive(true);
        CBBackGround.transform.FindChild("Ryuhai_set_02").gameObject.SetActive(true);
        StageBG.SetActive(false);
        EnablePlayerUnitCanvasUI(false);


        isNowCombineCutIn = false;//カットインが始まってるかどうか
        _TransformGauge = 0;

        foreach (GameObject player in PlayersList)
        {
            if (player.GetComponent<Unit>().isDead == false && player.GetComponent<UnitCondition>().IsImmobile() == false)
            {
                if (CombineAttackMainUnit == null)
                {
                    CombineAttackMainUnit = player;
                }
                CombineAttackPlayersUnits.Add(player.GetComponent<Unit>(), null);
               
            }
        }
        CombinePlayerUnitCnt = CombineAttackPlayersUnits.Count;

        foreach (GameObject enemy in EnemysList)
        {
            if (enemy.GetComponent<Unit>().isDead == false)
            {
                CombineAttackEnemysUnits.Add(enemy.GetComponent<Unit>());
            }
        }
        CombineEnemyUnitCnt = CombineAttackEnemysUnits.Count;

        


        if (isMultiPlay == true)
        {
            CombineTargetObj = EnemysList[0];
        }
        else
        {
            if (AttackTargetObjBT == null)
            {
                CombineTargetObj = ReturnNearAttackTimeUnit(false);
            }
            else
            {
                CombineTargetObj = AttackTargetObjBT;
            }
        }

        DisableEnemyUnit(CombineTargetObj);

       

        CombineAttackSetPlayerUnitPosition();

        foreach (KeyValuePair<Unit, BattleManager.CombineTargetClass> CombineAttackUnit in CombineAttackPlayersUnits)
        {
            CombineAttackUnit.Key.StartCombineRushDashUnitAnimation(CombineTargetObj, CombineAttackUnit.Value.TargetPosition);
        }

        // ヴォイス兼合の場合
        for (int i = 0; i < PlayersList.Count; ++i)
        {
            if (!CombineAttackPlayersUnits.ContainsKey(PlayersList[i].GetComponent<Unit>()))
            {
                continue;
            }
            VoiceController.Instance.PlayVoice(
                PlayersList[i].GetComponent<Unit>().Param.UnitMID,
                VoiceController.eVoiceCategory.YuujyouGattaiAttack
                );
        }
    }

    void CombineAttackSetPlayerUnitPosition()
    {
        int AttackUnitCount = 0, ShooterUnitCount = 0;

        List<Unit> UnitList = new List<Unit>();

        foreach (KeyValuePair<Unit, CombineTargetClass> pair in CombineAttackPlayersUnits)
        {
            UnitList.Add(pair.Key);
        }

        for (int i = 0; i < UnitList.Count; i++)
        {
            if (UnitList[i].UnitType == Unit_Base.eUnitType.Attacker)
            {
                CombineAttackPlayersUnits[UnitList[i]] = ReturnCombineAttackUnitPosition(UnitList[i].GetComponent<Unit>(), AttackUnitCount, Unit_Base.eUnitType.Attacker);
                AttackUnitCount++;
            }
            else if (UnitList[i].UnitType == Unit_Base.eUnitType.Shooter)
            {
                CombineAttackPlayersUnits[UnitList[i]] = ReturnCombineAttackUnitPosition(UnitList[i].GetComponent<Unit>(), ShooterUnitCount, Unit_Base.eUnitType.Shooter);
                ShooterUnitCount++;
            }
        }

    }

    public bool CheckCombineAttack()
    {
        if (GetArriveUnitNum() <= 1)
        {
            return false;
        }
        if (GetArriveUnitNum() - GetStanAndHyouketuUnitNum() <= 1)
        {
            return false;
        }
        return true;
    }

    CombineTargetClass ReturnCombineAttackUnitPosition(Unit AttackUnit, int SetPositionCase, Unit_Base.eUnitType _AttackType)
    {
        CombineTargetClass _CombineTarget = new CombineTargetClass();

        Vector3 _TargetPotision = new Vector3();
        Unit TargetUnit = CombineTargetObj.GetComponent<Unit>();
        AttackUnit.AttackTargetObj = TargetUnit.gameObject;

        if (_AttackType == Unit_Base.eUnitType.Attacker)
        {

            switch (SetPositionCase)
            {
                case 0:
                    switch (ReturnAttackerUnitCount())
                    {
                        case 1:
                        case 3:
                            _TargetPotision = TargetUnit.transform.position;
                            _TargetPotision.x = _TargetPotision.x - AttackUnit.GetComponent<BoxCollider>().size.x / 2 - TargetUnit.GetComponent<BoxCollider>().size.x / 2;
                            break;
                        case 2:
                        case 4:
                            _TargetPotision = TargetUnit.transform.position;
                            _TargetPotision.x = _TargetPotision.x - AttackUnit.GetComponent<BoxCollider>().size.x / 2 - TargetUnit.GetComponent<BoxCollider>().size.x / 2;
                            _TargetPotision.z = _TargetPotision.z + 1;
                            break;
                    }
                    break;
                case 1:
                    switch (ReturnAttackerUnitCount())
                    {
                        case 2:
                            _TargetPotision = TargetUnit.transform.position;
                            _TargetPotision.x = _TargetPotision.x - AttackUnit.GetComponent<BoxCollider>().size.x / 2 - TargetUnit.GetComponent<BoxCollider>().size.x / 2;
                            _TargetPotision.z = _TargetPotision.z - 1;
                            break;
                        case 3:
                            _TargetPotision = TargetUnit.transform.position;
                            _TargetPotision.x = _TargetPotision.x - TargetUnit.GetComponent<BoxCollider>().size.x / 2;
                            _TargetPotision.z = _TargetPotision.z + 2;
                            break;
                        case 4:
                            _TargetPotision = TargetUnit.transform.position;
                            _TargetPotision.x = _TargetPotision.x - AttackUnit.GetComponent<BoxCollider>().size.x / 2 - TargetUnit.GetComponent<BoxCollider>().size.x / 2;
                            _TargetPotision.z = _TargetPotision.z - 1;
                            break;
                    }
                    break;
                case 2:
                    switch (ReturnAttackerUnitCount())
                    {
                        case 3:
                            _TargetPotision = TargetUnit.transform.position;
                            _TargetPotision.x = _TargetPotision.x - TargetUnit.GetComponent<BoxCollider>().size.x / 2;
                            _TargetPotision.z = _TargetPotision.z - 2;
                            break;
                        case 4:
                            _TargetPotision = TargetUnit.transform.position;
                            _TargetPotision.x = _TargetPotision.x - TargetUnit.GetComponent<BoxCollider>().size.x / 2;
                            _TargetPotision.z = _TargetPotision.z + 2;
                            break;
                    }
                    break;
                case 3:
                    _TargetPotision = TargetUnit.transform.position;
                    _TargetPotision.x = _TargetPotision.x - TargetUnit.GetComponent<BoxCollider>().size.x / 2;
                    _TargetPotision.z = _TargetPotision.z - 2;
                    break;
            }
        }
        else if (_AttackType == Unit_Base.eUnitType.Shooter)
        {
            switch (SetPositionCase)
            {
                case 0:
                    switch (ReturnShooterUnitCount())
                    {
                        case 1:
                        case 3:
                            _TargetPotision = TargetUnit.transform.position;
                            _TargetPotision.x = _TargetPotision.x - AttackUnit.GetComponent<BoxCollider>().size.x / 2 - TargetUnit.GetComponent<BoxCollider>().size.x / 2;
                            break;
                        case 2:
                        case 4:
                            _TargetPotision = TargetUnit.transform.position;
                            _TargetPotision.x = _TargetPotision.x - AttackUnit.GetComponent<BoxCollider>().size.x / 2 - TargetUnit.GetComponent<BoxCollider>().size.x / 2;
                            _TargetPotision.z = _TargetPotision.z + 1;
                            break;
                    }
                    break;
                case 1:
                    switch (ReturnShooterUnitCount())
                    {
                        case 2:
                            _TargetPotision = TargetUnit.transform.position;
                            _TargetPotision.x = _TargetPotision.x - AttackUnit.GetComponent<BoxCollider>().size.x / 2 - TargetUnit.GetComponent<BoxCollider>().size.x / 2;
                            _TargetPotision.z = _TargetPotision.z - 1;
                            break;
                        case 3:
                            _TargetPotision = TargetUnit.transform.position;
                            _TargetPotision.x = _TargetPotision.x - TargetUnit.GetComponent<BoxCollider>().size.x / 2;
                            _TargetPotision.z = _TargetPotision.z + 2;
                            break;
                        case 4:
                            _TargetPotision = TargetUnit.transform.position;
                            _TargetPotision.x = _TargetPotision.x - AttackUnit.GetComponent<BoxCollider>().size.x / 2 - TargetUnit.GetComponent<BoxCollider>().size.x / 2;
                            _TargetPotision.z = _TargetPotision.z - 1;
                            break;
                    }
                    break;
                case 2:
                    switch (ReturnShooterUnitCount())
                    {
                        case 3:
                            _TargetPotision = TargetUnit.transform.position;
                            _TargetPotision.x = _TargetPotision.x - TargetUnit.GetComponent<BoxCollider>().size.x / 2;
                            _TargetPotision.z = _TargetPotision.z - 2;
                            break;
                        case 4:
                            _TargetPotision = TargetUnit.transform.position;
                            _TargetPotision.x = _TargetPotision.x - TargetUnit.GetComponent<BoxCollider>().size.x / 2;
                            _TargetPotision.z = _TargetPotision.z + 2;
                            break;
                    }
                    break;
                case 3:
                    _TargetPotision = TargetUnit.transform.position;
                    _TargetPotision.x = _TargetPotision.x - TargetUnit.GetComponent<BoxCollider>().size.x / 2;
                    _TargetPotision.z = _TargetPotision.z - 2;
                    break;
            }
            _TargetPotision.x = _TargetPotision.x - 2;
        }
        _CombineTarget.TargetUnit = AttackUnit.AttackTargetObj.GetComponent<Unit>();
        _CombineTarget.TargetPosition = _TargetPotision;
        return _CombineTarget;
    }

    int ReturnShooterUnitCount()
    {
        int Count = 0;
        foreach (KeyValuePair<Unit, CombineTargetClass> Attacker in CombineAttackPlayersUnits)
        {
            if (Attacker.Key.UnitType == Unit_Base.eUnitType.Shooter)
            {
                Count++;
            }
        }
        return Count;
    }
    int ReturnAttackerUnitCount()
    {
        int Count = 0;
        foreach (KeyValuePair<Unit, CombineTargetClass> Attacker in CombineAttackPlayersUnits)
        {
            if (Attacker.Key.UnitType == Unit_Base.eUnitType.Attacker)
            {
                Count++;
            }
        }
        return Count;
    }





    public void StartCombinFinishAnimation()
    {
        AuraEffects.Clear();

        //エフェクトを付ける処理
        int auraIndex = 0;

        for (int i = 0; i < PlayersList.Count; i++)
        {
            if (CombineAttackPlayersUnits.ContainsKey(PlayersList[i].GetComponent<Unit>()) == true)
            {
                AuraEffects.Add(Instantiate(CombineAuraEffects[i]));
                AuraEffects[auraIndex].transform.parent = PlayersList[i].transform;
                AuraEffects[auraIndex].transform.localPosition = new Vector3(0, 0, 0);
                auraIndex++;
            }
        }

        AuraEffectAll1 = Instantiate(ParticleController.LoadParticle(Define.BATTLE_PREFAB_UNIT_PATH + "CombineLastEffect"));
        AuraEffectAll1.transform.position = new Vector3(0, 3, 0);

        LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_bt_025_s, LanritecSndGroup.eSubGroup.Non);

        GameObject ActiveUnit;
        if (isMultiPlay == true)
        {
            ActiveUnit = CombineAttackMainUnit;
        }
        else
        {
            ActiveUnit = p_Con.GetActiveUnit();
        }



        //♪ヴォイス
        for (int i = 0; i < PlayersList.Count; i++)
        {
            if (CombineAttackPlayersUnits.ContainsKey(PlayersList[i].GetComponent<Unit>()) == false)
            {
                continue;
            }

            if (PlayersList[i] == p_Con.GetActiveUnit())
            {
                VoiceController.Instance.PlayVoice(
                    PlayersList[i].GetComponent<Unit>().Param.UnitMID,
                    VoiceController.eVoiceCategory.YuujyouGattaiFinish
                    );
            }
        }

        for (int i=0; i < EnemysList.Count; ++i)
        {
            // アウラの手前テクスチャに敵ユニットが覆われないようする
            EnemysList[i].GetComponent<Unit>()._spineManager.SetOrderInLayerUnit(2);
        }

        CBBackGround.transform.FindChild("CBBlackBG").gameObject.SetActive(true);
        CBBackGround.transform.FindChild("CBBlackBG").GetComponent<UICBScript>().StartBlackFadeOut();
        StartCoroutine (LanritecUtil.Instance.DelayAction (0.2f, 
            () =>
            {
                for (int i = 0; i < PlayersList.Count; i++)
                {
                    if (CombineAttackPlayersUnits.ContainsKey(PlayersList[i].GetComponent<Unit>()) == false)
                    {
                        continue;
                    }
                    PlayerUnitLayerChangeForCombine(PlayersList[i], false);
                }
                EnableEnemyAllUnit();
                EnablePlayerUnitCanvasUI(false);
            }
            ));

        StartCoroutine (LanritecUtil.Instance.DelayAction (0.3f, 
            () =>
            {
               
                _state = State.CombineAttackFinishPhase;

                Camera.main.GetComponent<CameraController>().CombineFinishAttackXPos = 3;
                Camera.main.GetComponent<CameraController>().CombineFinishAttacCameraSpeed = 5;
            }
            ));

        


        StartCoroutine (LanritecUtil.Instance.DelayAction (0.75f, 
            () =>
            {
                int count = 0;
                for (int i = 0; i < EnemysList.Count; i++)
                {
                    Camera.main.GetComponent<CameraController>().ShakeCamera(0.1f, 0.1f, 0.1f, 0.1f);
                    count = 0;
                    foreach (KeyValuePair<Unit, CombineTargetClass> TargetUnit in CombineAttackPlayersUnits)
                    {
                        count++;
                        if (count == 1)
                        {
                            TargetUnit.Key.AttackTargetObj = EnemysList[i];
                            TargetUnit.Key.Hit(SpineManager.TagName.cmhit);
                            break;
                        }
                    }
                }
                LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_spn_common_055_s, LanritecSndGroup.eSubGroup.Non);
            }
            ));

        StartCoroutine (LanritecUtil.Instance.DelayAction (0.9f, 
            () =>
            {
                int count2 = 0;
                for (int i = 0; i < EnemysList.Count; i++)
                {
                    Camera.main.GetComponent<CameraController>().ShakeCamera(0.1f, 0.1f, 0.1f, 0.1f);
                    count2 = 0;
                    foreach (KeyValuePair<Unit, CombineTargetClass> TargetUnit in CombineAttackPlayersUnits)
                    {
                        count2++;
                        if (count2 == 2)
                        {
                            TargetUnit.Key.AttackTargetObj = EnemysList[i];
                            TargetUnit.Key.Hit(SpineManager.TagName.cmhit);
                            break;
                        }
                    }
                }
            }
            ));

        StartCoroutine (LanritecUtil.Instance.DelayAction (1.05f, 
            () =>
            {
                int count3 = 0;
                for (int i = 0; i < EnemysList.Count; i++)
                {
                    Camera.main.GetComponent<CameraController>().ShakeCamera(0.1f, 0.1f, 0.1f, 0.1f);
                    count3 = 0;
                    foreach (KeyValuePair<Unit, CombineTargetClass> TargetUnit in CombineAttackPlayersUnits)
                    {
                        count3++;
                        if (count3 == 3)
                        {
                            TargetUnit.Key.AttackTargetObj = EnemysList[i];
                            TargetUnit.Key.Hit(SpineManager.TagName.cmhit);
                            break;
                        }
                    }
                }
            }
            ));

        StartCoroutine (LanritecUtil.Instance.DelayAction (1.20f, 
            () =>
            {
                int count4 = 0;
                for (int i = 0; i < EnemysList.Count; i++)
                {
                    Camera.main.GetComponent<CameraController>().ShakeCamera(0.1f, 0.1f, 0.1f, 0.1f);
                    count4 = 0;
                    foreach (KeyValuePair<Unit, CombineTargetClass> TargetUnit in CombineAttackPlayersUnits)
                    {
                        count4++;
                        if (count4 == 4)
                        {
                            TargetUnit.Key.AttackTargetObj = EnemysList[i];
                            TargetUnit.Key.Hit(SpineManager.TagName.cmhit);
                        }
                    }
                }

            }
            ));

        StartCoroutine (LanritecUtil.Instance.DelayAction (1.35f, 
            () =>
            {
                int count5 = 0;
                for (int i = 0; i < EnemysList.Count; i++)
                {
                    Camera.main.GetComponent<CameraController>().ShakeCamera(0.1f, 0.1f, 0.1f, 0.1f);
                    count5 = 0;
                    foreach (KeyValuePair<Unit, CombineTargetClass> TargetUnit in CombineAttackPlayersUnits)
                    {
                        count5++;
                        if (count5 == 1)
                        {
                            TargetUnit.Key.AttackTargetObj = EnemysList[i];
                            TargetUnit.Key.Hit(SpineManager.TagName.cmhit);
                            break;
                        }
                    }
                }

            }
            ));

        StartCoroutine (LanritecUtil.Instance.DelayAction (1.50f, 
            () =>
            {
                int count6 = 0;

                for (int i = 0; i < EnemysList.Count; i++)
                {
                    Camera.main.GetComponent<CameraController>().ShakeCamera(0.1f, 0.1f, 0.1f, 0.1f);
                    count6 = 0;
                    foreach (KeyValuePair<Unit, CombineTargetClass> TargetUnit in CombineAttackPlayersUnits)
                    {
                        count6++;
                        if (count6 == 2)
                        {
                            TargetUnit.Key.AttackTargetObj = EnemysList[i];
                            TargetUnit.Key.Hit(SpineManager.TagName.cmhit);
                            break;
                        }
                    }
                }
                LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_spn_common_055_s, LanritecSndGroup.eSubGroup.Non);
            }
            ));

        StartCoroutine (LanritecUtil.Instance.DelayAction (1.65f, 
            () =>
            {
                int count7 = 0;

                for (int i = 0; i < EnemysList.Count; i++)
                {
                    Camera.main.GetComponent<CameraController>().ShakeCamera(0.1f, 0.1f, 0.1f, 0.1f);
                    count7 = 0;
                    foreach (KeyValuePair<Unit, CombineTargetClass> TargetUnit in CombineAttackPlayersUnits)
                    {
                        count7++;
                        if (count7 == 3)
                        {
                            TargetUnit.Key.AttackTargetObj = EnemysList[i];
                            TargetUnit.Key.Hit(SpineManager.TagName.cmhit);
                            break;
                        }
                    }
                }
            }
            ));

        StartCoroutine (LanritecUtil.Instance.DelayAction (1.8f, 
            () =>
            {
                int count8 = 0;

                for (int i = 0; i < EnemysList.Count; i++)
                {
                    Camera.main.GetComponent<CameraController>().ShakeCamera(0.1f, 0.1f, 0.1f, 0.1f);
                    count8 = 0;
                    foreach (KeyValuePair<Unit, CombineTargetClass> TargetUnit in CombineAttackPlayersUnits)
                    {
                        count8++;
                        if (count8 == 4)
                        {
                            TargetUnit.Key.AttackTargetObj = EnemysList[i];
                            TargetUnit.Key.Hit(SpineManager.TagName.cmhit);
                        }
                    }
                }
            }
            ));

        StartCoroutine (LanritecUtil.Instance.DelayAction (1.95f, 
            () =>
            {
                int count9 = 0;

                for (int i = 0; i < EnemysList.Count; i++)
                {
                    Camera.main.GetComponent<CameraController>().ShakeCamera(0.1f, 0.1f, 0.1f, 0.1f);
                    count9 = 0;
                    foreach (KeyValuePair<Unit, CombineTargetClass> TargetUnit in CombineAttackPlayersUnits)
                    {
                        count9++;
                        if (count9 == 1)
                        {
                            TargetUnit.Key.AttackTargetObj = EnemysList[i];
                            TargetUnit.Key.Hit(SpineManager.TagName.cmhit);
                            break;
                        }
                    }
                }
            }
            ));

        StartCoroutine (LanritecUtil.Instance.DelayAction (2.1f, 
            () =>
            {
                int count10 = 0;

                for (int i = 0; i < EnemysList.Count; i++)
                {
                    Camera.main.GetComponent<CameraController>().ShakeCamera(0.1f, 0.1f, 0.1f, 0.1f);
                    count10 = 0;
                    foreach (KeyValuePair<Unit, CombineTargetClass> TargetUnit in CombineAttackPlayersUnits)
                    {
                        count10++;
                        if (count10 == 2)
                        {
                            TargetUnit.Key.AttackTargetObj = EnemysList[i];
                            TargetUnit.Key.Hit(SpineManager.TagName.cmhit);
                            break;
                        }
                    }
                }
            }
            ));

        StartCoroutine (LanritecUtil.Instance.DelayAction (2.25f, 
            () =>
            {
                int count11 = 0;

                for (int i = 0; i < EnemysList.Count; i++)
                {
                    Camera.main.GetComponent<CameraController>().ShakeCamera(0.1f, 0.1f, 0.1f, 0.1f);
                    count11 = 0;
                    foreach (KeyValuePair<Unit, CombineTargetClass> TargetUnit in CombineAttackPlayersUnits)
                    {
                        count11++;
                        if (count11 == 3)
                        {
                            TargetUnit.Key.AttackTargetObj = EnemysList[i];
                            TargetUnit.Key.Hit(SpineManager.TagName.cmhit);
                        }
                    }
                }
            }
            ));

        StartCoroutine (LanritecUtil.Instance.DelayAction (2.35f, 
            () =>
            {
                int count12 = 0;

                for (int i = 0; i < EnemysList.Count; i++)
                {
                    Camera.main.GetComponent<CameraController>().ShakeCamera(0.1f, 0.1f, 0.1f, 0.1f);
                    count12 = 0;
                    foreach (KeyValuePair<Unit, CombineTargetClass> TargetUnit in CombineAttackPlayersUnits)
                    {
                        count12++;
                        if (count12 == 4)
                        {
                            TargetUnit.Key.AttackTargetObj = EnemysList[i];
                            TargetUnit.Key.Hit(SpineManager.TagName.cmhit);
                        }
                    }
                }
            }
            ));

        StartCoroutine (LanritecUtil.Instance.DelayAction (2.8f, 
            () =>
            {
                Camera.main.GetComponent<CameraController>().CombineFinishAttackXPos = 8;
            }
            ));

        StartCoroutine (LanritecUtil.Instance.DelayAction (3,
            () =>
            {
                Camera.main.GetComponent<CameraController>().CombineFinishAttackXPos = 3;
                Camera.main.GetComponent<CameraController>().CombineFinishAttacCameraSpeed = 10;
                LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_spn_common_043_s, LanritecSndGroup.eSubGroup.Non);
            }
            ));

        GameObject CombineFEffect = null;


        StartCoroutine(LanritecUtil.Instance.DelayAction(3.2f,
            () =>
            {
                DamageEffects.Clear();
                CombineFEffect = Instantiate(CombineFontEffect);
                CombineFEffect.transform.position = new Vector3(4, 2, 0);
                for (int i = 0; i < EnemysList.Count; i++)
                {
                    DamageEffects.Add(Instantiate(CombineDamageEffect));
                    DamageEffects[i].transform.parent = EnemysList[i].transform;
                    DamageEffects[i].transform.localPosition = new Vector3(0, 0, 0);
                    Camera.main.GetComponent<CameraController>().ShakeCamera(0.75f, 0.75f, 0.75f, 0.75f);
                    foreach (KeyValuePair<Unit, CombineTargetClass> TargetUnit in CombineAttackPlayersUnits)
                    {
                        TargetUnit.Key.AttackTargetObj = EnemysList[i];
                        TargetUnit.Key.Hit(SpineManager.TagName.cmhit_last);
                        break;
                    }

                    AddAtkCountDownValue(EnemysList[i].GetComponent<Unit>(), 100);
                }
            }
            ));

        StartCoroutine (LanritecUtil.Instance.DelayAction (3.55f, 
            () =>
            {
                for (int i = 0; i < PlayersList.Count; i++)
                {
                    if (CombineAttackPlayersUnits.ContainsKey(PlayersList[i].GetComponent<Unit>()) == false)
                    {
                        continue;
                    }

                    PlayerUnitLayerChangeForCombine(PlayersList[i], true);
                }

                CBBackGround.transform.FindChild("Ryuhai_set_02").gameObject.SetActive(false);
                StageBG.SetActive(true);
                CBBackGround.transform.FindChild("CBBlackBG").GetComponent<UICBScript>().StartBlackFadeIn();
            }
            ));

        StartCoroutine (LanritecUtil.Instance.DelayAction (4, 
            () =>
            {
                _state = State.CombineFinishPhase;
                isNowCombineAttack = false;

                for (int i = 0; i < EnemysList.Count; i++)
                {
                    EnemysList[i].GetComponent<Unit>()._spineManager.SetOrderInLayerUnit(0);
                    if(EnemysList[i].GetComponent<Unit>().isDead == false && EnemysList[i].GetComponent<Unit>().isBoss == true)
                    {
                        VoiceController.Instance.PlayVoice(
                            EnemysList[i].GetComponent<Unit>().Param.UnitMID,
                            VoiceController.eVoiceCategory.YuujyouGattaiDamage
                            );
                    }
                }

            }

            ));

        StartCoroutine (LanritecUtil.Instance.DelayAction (4.5f, 
            () =>
            {
                CombineAttackJoinPlayers.Clear();

                if (isMultiPlay == true)
                {
                    ChangeStatePhase(BattleManager.State.CombineAttackEndPhase, false);
                }
                else
                {
                    ResetUnitAttackPhase(Unit_Base.eAttackMoveCategory.CombineAttackMove, true);
                }

                CBBackGround.SetActive(false);
                CBBackGround.transform.FindChild("CBBlackBG").gameObject.SetActive(false);

                for (int i = 0; i < AuraEffects.Count; i++)
                {
                    Destroy(AuraEffects[i]);
                }
                for (int i = 0; i < DamageEffects.Count; i++)
                {
                    Destroy(DamageEffects[i]);
                }
                Destroy(AuraEffectAll1);
                Destroy(CombineFEffect);

                EnableEnemyAllUnit();
                EnablePlayerUnitCanvasUI(false);
            }

            ));
    }

    public void StartProductionPhase(State NextState)
    {
        _state = State.ProductionWaitPhase;
        NextStateToProductionReserve = NextState;
    }
    // 生産完了コールバック.
    public void EndProductionPhase()
    {
        _state = NextStateToProductionReserve;
    }
}
