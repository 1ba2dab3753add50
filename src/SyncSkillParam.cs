/// <summary>
/// Bundles a skill id, level, HP gain and any number of view ids. Because of params, the ids can be
/// passed as separate arguments, and the resulting array is stored by reference.
/// </summary>
public class SyncSkillParam {
  public SyncSkillParam (int skillId, int skillLv, float gainHp, params int[] viewIds) {
    this.skillId = skillId;
    this.skillLv = skillLv;
    this.gainHp = gainHp;
    this.viewIds = viewIds;
  }

  public int skillId;
  public int skillLv;
  public int[] viewIds;
  public float gainHp;
}
