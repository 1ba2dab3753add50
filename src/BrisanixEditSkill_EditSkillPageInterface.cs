/// <summary>
/// スキル変更ページの親 (BrisanixEditSkill_EditSkillPageManager.baseInstance)
/// </summary>
public interface BrisanixEditSkill_EditSkillPageInterface
{
}
