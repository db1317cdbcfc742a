/// <summary>
/// バトルのアクティブスキルUIから送られるメッセージイベント名
/// </summary>
public static class BattleActiveSkillUIEvent
{
	/// <summary>
	/// アクティブスキルで攻撃する（引数：スキル番号）
	/// </summary>
	public const string ACTIVESKILL_ATTACK = "ActiveSkillAttack";
}
