/// <summary>
/// Holds an ability with its action type, camera type and effect time.
/// </summary>
public class UseActiveSkill
{
	public UnitAbility UseAbility;
	public Skill_Base.eSkillActionType ActionType;
	public Skill_Base.eSkillCameraType CameraType;
	public float SkillEffectTime;
}
