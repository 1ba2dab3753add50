/*
 * Spawns a dummy object over the network when the current skill is one fixed skill id. Start
 * caches the SkillBase and PlayerCtrl components. CreateDummy reads that skill's cached
 * parameters, passes the level, time, damage boost and attack interval as instantiation data, then
 * gives the new DummyCtrl the executed skill and the owner's status.
 */
using UnityEngine;

public class SkillDummy : MonoBehaviour {
  public string dummyEffPrefabName;
  private GameObject dummyObject = null;
  private string dummyEffPrefabPath = "Effects";
  private static readonly int DummySkillId = 130408;//id指定による
  private SkillBase skillBase;
  private PlayerCtrl playerCtrl;
  void Start () {
    skillBase = GetComponent<SkillBase> ();
    playerCtrl = GetComponent<PlayerCtrl> ();
  }
  
  void Update () {
  }

  public void CreateDummy() {
    // Only the owning client spawns the dummy, so the networked object is created once.
    if (playerCtrl.photonView.isMine) {

      int skillId = skillBase.GetCurrentSkillID ();
      int lv = skillBase.GetCurrentLevel ();
      // Nothing is spawned unless the cache holds parameters for this skill.
      if (skillId == SkillDummy.DummySkillId && playerCtrl.skillParamCashe.ContainsKey(skillId)) {
        SkillBase.SkillParam param = playerCtrl.skillParamCashe [skillId];
        if (param != null) {
          // The resource path is built as the Effects folder plus the prefab name from the
          // inspector.
          GameObject dummy = RPCManager.Instantiate (this.dummyEffPrefabPath + "/" + this.dummyEffPrefabName, transform.position, Quaternion.identity, lv, param.time, param.damageBoost, param.dummyAttackInterval);
          DummyCtrl dummyctrl = dummy.GetComponent<DummyCtrl> ();
          if (dummyctrl != null) {
            dummyctrl.SetSkillInfo (playerCtrl.status.currentSkillExecuted);
            dummyctrl.SetRootStatus (playerCtrl.status);
          }
        }
      }
    }
  }
}
