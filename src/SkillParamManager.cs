/*
 * Specialises DataCacher for arrays of SkillBase.SkillKind and adds no members.
 */
using UnityEngine;


public class SkillParamManager : DataCacher<SkillBase.SkillKind[]>{
}
