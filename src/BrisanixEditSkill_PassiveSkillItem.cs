using UnityEngine;
using TALDAREN;

/// <summary>
/// Has no code of its own; it only requires an BrisanixEditSkill_SkillInfo on the same object.
/// </summary>
[RequireComponent(typeof(BrisanixEditSkill_SkillInfo))]
public class BrisanixEditSkill_PassiveSkillItem : MonoBehaviour {
}
