/*
 * Static checks and lookups about one enemy, all reading the owner set by SetUserInfo, so that
 * call must come before the others. They cover skill ownership, cool time, skill binding, MP and
 * change conditions of monster skills, and whether the owner has an attack target.
 */
using TALDAREN.Network;
using UnityEngine;

namespace EnemyAI
{
	public class ImplicitCondition
	{
		private static EnemyCtrl owner;

		public static void SetUserInfo(EnemyCtrl enemyCtrl)
		{
			owner = enemyCtrl;
		}

		public static bool CheckSetSkill(int skillId, int skillLv)
		{
			// Ids at or above 900000 pass without looking at the owner's skills.
			if (skillId >= 900000)
			{
				return true;
			}
			TALDAREN.Network.CommonResponse.SubDescription.Skills[] activeSkills = owner.status.activeSkills;
			foreach (TALDAREN.Network.CommonResponse.SubDescription.Skills skills in activeSkills)
			{
				if (skills.id == skillId && skills.lv == skillLv)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True when the owner's status does not report the skill as cooling down.
		/// </summary>
		public static bool CheckNotCoolTime(int skillId)
		{
			return !owner.status.CheckCoolTime(skillId);
		}

		public static bool CheckMPEnough(int need)
		{
			return true;
		}

		public static bool CheckNotAbnormalState_UnavailableSkill()
		{
			return !owner.status._skillBind;
		}

		/// <summary>
		/// Only numbers 1 and 2 map to the owner's monster skill slots; any other number gives id 0
		/// and level 0.
		/// </summary>
		public static void GetMonsterSkillIdLv(int number, out int id, out int lv)
		{
			id = 0;
			lv = 0;
			if (number == 1)
			{
				id = owner.monsterSkill1Id;
				lv = owner.monsterSkill1Lv;
			}
			else if (number == 2)
			{
				id = owner.monsterSkill2Id;
				lv = owner.monsterSkill2Lv;
			}
		}

		/// <summary>
		/// lv is 1-based, so level 2 reads index 1. An id that is not found gives 0.
		/// </summary>
		public static int GetMonsterSkillNeedMp(int id, int lv)
		{
			SkillBase.SkillKind[] skills = owner.arm.skill.skills;
			foreach (SkillBase.SkillKind skillKind in skills)
			{
				if (skillKind.id == id)
				{
					return skillKind.level[lv - 1].mp;
				}
			}
			return 0;
		}

		public static int GetMonsterSkillChangeCondition(int id, int lv)
		{
			SkillBase.SkillKind[] skills = owner.arm.skill.skills;
			foreach (SkillBase.SkillKind skillKind in skills)
			{
				if (skillKind.id == id)
				{
					return skillKind.level[lv - 1].conditionsBit;
				}
			}
			return 0;
		}

		public static bool OwnerHaveAttackTarget()
		{
			return owner.attackTarget != null;
		}
	}
}
