/*
 * A SkillBase whose Start sets skillKind to -1 and whose Use only records the id and level through
 * SetSkillKind.
 */
using UnityEngine;

public class SkillProjectile : SkillBase {
  void Start() {
    skillKind = -1;
  }

  public override void Use(int id, int lv) {
    SetSkillKind(id, lv);
  }

}
