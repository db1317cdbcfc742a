using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Battle: a BattleManager runs two sides of Units through the engine stand-in. The battle is entered the game's own way:
// a returning player with an open battle accepts to resume it, BattlePrePost asks the server stand-in for battle/start
// (DataBattle.SetValue_BattleStart), and the Battle scene's BattleManager builds the sides (Init, InitPlayerData, InitEnemyData).
public class BattleTests
{
	static BattleManager ResumeBattle(GameRun g, int helper = 0)
	{
		g.Server.State.FindByTid("seed-player").battle = new GameServerStandIn.BattleState { quest_id = 1001, deck_no = 1, help_user_id = helper };
		Assert.True(g.Reach(GameManager.eGameState.Title));
		g.Do("press Title.OnStart");
		Assert.True(g.Until(() => Program.FindObject("Btn_Cancel") != null));
		g.Do("wait 60", "tap Btn_Ok");
		Assert.True(g.Until(() => UnityEngine.Object.FindObjectOfType<BattleManager>() != null));
		BattleManager bm = UnityEngine.Object.FindObjectOfType<BattleManager>();
		Assert.True(g.Until(() => bm.EnemysList.Count > 0 || bm.state == BattleManager.State.Error));
		return bm;
	}

	static Unit U(GameObject go) { return go.GetComponent<Unit>(); }

	[Fact]
	public void ResumedBattleBuildsTheDeckAgainstTheFirstWave()
	{
		using var g = new GameRun();
		g.Server.State.Seed["master"]["mChar"][0]["scale"] = 2.0;	// character 1 drawn twice its size
		BattleManager bm = ResumeBattle(g);
		Assert.Equal(new[] { 1, 2, 3 }, bm.PlayersList.Select(p => U(p).Param.UnitMID));
		Assert.True(g.Until(() => bm.state == BattleManager.State.BattlePhase, 600));
		Assert.Equal(2.0f, bm.PlayersList[0].GetComponent<SpineManager>().UnitSkeletonObj.transform.lossyScale.x);	// once, not twice
		Assert.Equal(new[] { 901, 902 }, bm.EnemysList.Select(e => U(e).Param.UnitMID).OrderBy(id => id));
		Assert.All(bm.EnemysList, e => Assert.True(U(e).isEnemy));
	}

	[Fact]
	public void AnAttackTakesTheDamageRulesHPFromItsTarget()
	{
		using var g = new GameRun();
		BattleManager bm = ResumeBattle(g);
		List<Unit> units = bm.PlayersList.Concat(bm.EnemysList).Select(U).ToList();
		Assert.True(g.Until(() => bm.state == BattleManager.State.BattlePhase, 600));

		// frame by frame until the first hit lands (the enemies' special attack, sphit, on its target and one beside it):
		// the HP before it, the damage seed it uses, and the attacker (ReduceHP adds the damage to its SpAbility's TotalDamage)
		Dictionary<Unit, int> hp = null, dealt = null;
		int seed = 0;
		Unit attacker = null;
		for (int i = 0; i < 2700 && attacker == null; i++)
		{
			hp = units.ToDictionary(u => u, u => u.Param.HP);
			dealt = units.ToDictionary(u => u, u => u.SpAbility.TotalDamage);
			seed = bm.RundumDamageSeed;
			Engine.Step();
			attacker = units.FirstOrDefault(u => u.SpAbility.TotalDamage > dealt[u]);
		}
		Assert.NotNull(attacker);
		List<Unit> targets = units.Where(u => u.Param.HP < hp[u]).ToList();
		Assert.All(targets, t => Assert.NotEqual(attacker.isEnemy, t.isEnemy));
		Assert.All(targets.Append(attacker), u => Assert.Empty(u.GetComponent<UnitCondition>().UnitConditionParams));

		// each target in turn takes Unit.ReduceHP's damage and draws two damage seeds
		Func<List<Unit>, bool> takes = order => order.Select((t, k) => hp[t] - Damage(bm, attacker, t, seed + 2 * k) == t.Param.HP).All(ok => ok);
		Assert.True(takes(targets) || takes(Enumerable.Reverse(targets).ToList()));
		Assert.Equal(dealt[attacker] + targets.Sum(t => hp[t] - t.Param.HP), attacker.SpAbility.TotalDamage);
	}

	// Unit.ReduceHP for sphit: base = AtkPower x the ability's w %; timing rate; buffs; critical; attribute rate; minus defence;
	// then ±1..9 % from the damage seed (InitState(seed), Range(0,2) picks the sign, then InitState(seed + 1) the amount)
	static int Damage(BattleManager bm, Unit attacker, Unit target, int seed)
	{
		int baseDamage = (int)(attacker.Param.AtkPower * (attacker.SpAbility.UnitAbilityParams.Single().w / 100.0f));
		float rate = AttributeRate(attacker.Param.UnitAttribute, target.Param.UnitAttribute);
		float crit = attacker.isCritical ? Define.CRITICAL_DAMAGE_RATE : 1f;
		int damage = Mathf.CeilToInt(baseDamage * bm.GetTimingDamageRate(attacker.lastTiming) * attacker.GetAttackBuff() * crit * rate
			- target.Param.Defense * target.GetDefenseBuff());
		UnityEngine.Random.InitState(seed);
		bool up = UnityEngine.Random.Range(0, 2) == 0;
		UnityEngine.Random.InitState(seed + 1);
		int spread = UnityEngine.Random.Range(Mathf.CeilToInt(damage * 0.01f), Mathf.CeilToInt(damage * 0.09f));
		return Mathf.Clamp(up ? damage + spread : damage - spread, 1, 9999999);
	}

	// Unit_Base.ReturnAttributeRate with no attribute buffs: fire > wood > water > fire; light and darkness beat each other
	static float AttributeRate(Unit_Base.eAttribute atk, Unit_Base.eAttribute def)
	{
		var beats = new Dictionary<Unit_Base.eAttribute, Unit_Base.eAttribute> {
			{ Unit_Base.eAttribute.Fire, Unit_Base.eAttribute.Wood }, { Unit_Base.eAttribute.Wood, Unit_Base.eAttribute.Water },
			{ Unit_Base.eAttribute.Water, Unit_Base.eAttribute.Fire }, { Unit_Base.eAttribute.Light, Unit_Base.eAttribute.Darkness } };
		if ((beats.TryGetValue(atk, out var weak) && weak == def) || (atk == Unit_Base.eAttribute.Darkness && def == Unit_Base.eAttribute.Light)) return Define.ATTRIBUTE_UP_RATE;
		if (def != Unit_Base.eAttribute.Darkness && beats.TryGetValue(def, out var weak2) && weak2 == atk) return Define.ATTRIBUTE_DOWN_RATE;
		return Define.ATTRIBUTE_DEFAULT_RATE;
	}

	[Fact]
	public void AWonBattleShowsTheExpAndRewardsTheServerAnsweredThenHomeShowsTheNewCoins()
	{
		using var g = new GameRun();
		BattleManager bm = ResumeBattle(g);
		// the attack button on each of the party's turns, through both waves to the result
		Assert.True(g.Until(() => { if (bm.state == BattleManager.State.PlayerAttackSelectPhase) g.Do("press PlayerController.PushAttack"); return bm.state == BattleManager.State.GameEnd; }, 6000));
		g.Do("wait 150");
		string exp = g.Look();
		Assert.Contains("_expLabel: EXP+150", exp);							// battle/end's user_levelup.add_user_exp
		Assert.Contains("_UnitIconPrefab(Clone): EXP+100", exp);			// add_char_exp, on each unit
		g.Do("press UIResultManager.NextSceneSlide", "wait 60", "press UIResultManager.NextSceneSlide", "wait 60", "tap _resultTresure", "wait 60");
		string rewards = g.Look();
		Assert.Contains("_coinLabel: ×200", rewards);						// add_coin
		Assert.Contains("Item: ×1", rewards);								// the clear reward's box, opened by the touch
		g.Do("press UIResultManager.NextSceneSlide");
		Assert.True(g.Reach(GameManager.eGameState.Home));
		Assert.Contains("_coinLbl: 5,200", g.Look());
		Assert.Null(g.Server.State.FindByTid("seed-player").battle);
		// the villain dictionary (Menu, the hero dictionary's switch) holds the enemies beaten: 901 shown first, 13 still locked
		g.Do("wait 90").CloseLoginNotices().Open("press UIHomeManager.OnReleaseMenu", GameManager.eGameState.Menu, 15).Do("press UIMenuContent_Menu.OnPushHeloDex", "wait 60", "press CharaSelectWindow.OnCPushChange", "wait 60");
		Assert.Equal("chara_card_00901", Program.FindObject("_card/_image").GetComponent<UITexture>().mainTexture.name);
		Assert.Equal(0, Program.FindObject("_charaIconGrid/13").GetComponent<UIChara_Icon>().MCharaID);
	}

	[Fact]
	public void AfterAWinTheResultSendsAFriendRequestToAHelperWhoIsNoFriend()
	{
		using var g = new GameRun();
		BattleManager bm = ResumeBattle(g, 4);												// Cela helps: no friend of the seed's player
		Assert.True(g.Until(() => { if (bm.state == BattleManager.State.PlayerAttackSelectPhase) g.Do("press PlayerController.PushAttack"); return bm.state == BattleManager.State.GameEnd; }, 6000));
		g.Do("wait 150", "press UIResultManager.NextSceneSlide", "wait 60", "press UIResultManager.NextSceneSlide", "wait 60", "press UIResultManager.NextSceneSlide", "wait 60");
		Assert.Contains("_friendParts(Clone): Cela", g.Look());								// ResultFriend, after the treasures
		g.Do("tap FriendButton", "wait 60", "tap ButtonOK", "wait 120");					// friend/request, then its confirmation
		Assert.Equal(new[] { 4 }, g.Server.State.FindByTid("seed-player").my_requests);
		Assert.Contains(1, g.Server.State.FindById(4).others_requests);
		g.Do("tap ButtonOK", "wait 60", "press UIResultManager.NextSceneSlide");
		Assert.True(g.Reach(GameManager.eGameState.Home));
	}

	[Fact]
	public void ALossOffersContinueWhichTooFewDiamondsCannotPay()
	{
		using var g = new GameRun();
		foreach (var m in g.Server.State.Master("mChar").Where(m => (int)m["id"] < 900)) { m["hp"] = 1; m["max_hp"] = 1; }	// the party falls to the enemies' first attacks
		var u = g.Server.State.FindByTid("seed-player");
		u.SetCur(2, 10);													// revival costs the seed's revival_dia_num (50)
		BattleManager bm = ResumeBattle(g);
		Assert.True(g.Until(() => UnityEngine.Object.FindObjectOfType<UIContinueWindow>() != null, 2000));
		g.Do("wait 60", "press UIContinueWindow.OnPushContinue", "wait 60");
		// the diamond shortage dialog; no battle/revival (its refusal, 9003001, would show the error and restart the app)
		Assert.Contains("_shortDialogPref(Clone)", g.Look());
		Assert.DoesNotContain("ErrorDialog", g.Look());
		Assert.Equal(BattleManager.State.ContinueMode, bm.state);
	}

	[Fact]
	public void AFallenMembersCountdownStopsAndRetireFromPauseEndsTheBattle()
	{
		using var g = new GameRun();
		var u = g.Server.State.FindByTid("seed-player");
		BattleManager bm = ResumeBattle(g);
		Assert.True(g.Until(() => bm.state == BattleManager.State.BattlePhase, 600));
		g.Do("wait 5");
		// a party member falls (Unit.DownStart, what the battle calls at HP 0): its turn countdown stops, the others' runs on
		BattleManager.UnitATKData fallen = bm.UnitAttackDatas.Single(d => d.UnitObj == bm.PlayersList[2]), other = bm.UnitAttackDatas.Single(d => d.UnitObj == bm.PlayersList[0]);
		fallen.Unit.DownStart();
		(float fallenCount, float otherCount) = (fallen.CountDownNum, other.CountDownNum);
		g.Do("wait 5");
		Assert.Equal(fallenCount, fallen.CountDownNum);
		Assert.True(other.CountDownNum < otherCount);
		g.Do("press BattleManager.PauseGame", "wait 60");
		Assert.Equal(BattleManager.State.Pause, bm.state);
		g.Do("press UIBattlePauseWindow.OnPushWithdraw");
		// the battle's end goes back once: it leaves ToResult at once, not a delayed return started each frame
		Assert.True(g.Until(() => bm.state == BattleManager.State.ToResult, 300));
		Assert.True(g.Until(() => bm.state != BattleManager.State.ToResult, 2));
		Assert.True(g.Reach(GameManager.eGameState.Home));
		Assert.Null(u.battle);												// battle/end closed it, with no stars
		Assert.False(u.stars.ContainsKey(1001));
	}

	[Fact]
	public void AnActiveSkillWhoseAbilityIsMissingIsLeftOutAndTheBattleGoesOn()
	{
		using var g = new GameRun();
		foreach (var m in g.Server.State.Master("mSkillActive")) m["method_param_2"] = 99;	// no ability 99 in the master
		BattleManager bm = ResumeBattle(g);
		Assert.True(g.Until(() => bm.state == BattleManager.State.BattlePhase || bm.state == BattleManager.State.Error, 600));
		Assert.Equal(BattleManager.State.BattlePhase, bm.state);
		Assert.All(bm.PlayersList, p => Assert.NotEmpty(U(p).activeSkillAbility[0].UnitAbilityParams));
	}

	[Fact]
	public void AGroupDamageBuffCountsOnceForEachMemberWhoHoldsIt()
	{
		using var g = new GameRun();
		BattleManager bm = ResumeBattle(g);
		Assert.True(g.Until(() => bm.state == BattleManager.State.BattlePhase, 600));
		// the first member's passive skill raises the whole party's fire damage by 10%
		U(bm.PlayersList[0]).BaseSkill.PassiveSkillList.Add(new UnitSkill.PassiveSkillParam { SkillCategory = Skill_Base.eSkillCategory.DMG_UP_ATTR_FIRE, TargetType = Skill_Base.eTargetType.Fr_Group, SkillPow = 10, SkillParamsNum = new List<int>() });
		Assert.All(bm.PlayersList, p => Assert.Equal(0.1f, U(p).GetDmgUpAttrBuff(Unit_Base.eAttribute.Fire), 3));
	}
}
