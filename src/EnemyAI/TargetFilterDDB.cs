/*
 * Holds the enemy AI's target filters: each takes a parameter and a TargetCandidate delegate,
 * calls the delegate for candidate actors and returns a list of chosen targets. Get hands out
 * filters by id from a table built lazily on first use, with ids following the order in
 * CreateListFromExcel. Filters that measure distance or compare attributes read the static owner,
 * so SetDDBUserInfo must name the enemy before such a filter runs, and one owner is in effect for
 * every caller at a time. Every filter except Unconditional returns at most one target, picked at
 * random among ties or matches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EnemyAI
{
	public static class TargetFilterDDB
	{
		/// <summary>
		/// Filter table indexed by id; null until CreateList or the first Get runs.
		/// </summary>
		private static List<TargetFilterCD> list;
		/// <summary>
		/// Enemy whose position, nearDistance and status the distance and attribute filters read;
		/// set only through SetDDBUserInfo.
		/// </summary>
		private static EnemyCtrl owner;

		/// <summary>
		/// Position in this list is the id used by Get, so inserting or reordering entries shifts
		/// every later id: Unconditional is 0, Nearest is 1 and HadntAttackUp is 30.
		/// </summary>
		private static void CreateListFromExcel()
		{
			list.Add(new TargetFilterCD(Unconditional));
			list.Add(new TargetFilterCD(Nearest));
			list.Add(new TargetFilterCD(HighestHP));
			list.Add(new TargetFilterCD(LowestHP));
			list.Add(new TargetFilterCD(HighestMP));
			list.Add(new TargetFilterCD(LowestMP));
			list.Add(new TargetFilterCD(HighestDef));
			list.Add(new TargetFilterCD(LowestDef));
			list.Add(new TargetFilterCD(HighestAtk));
			list.Add(new TargetFilterCD(LowestAtk));
			list.Add(new TargetFilterCD(HighestDps));
			list.Add(new TargetFilterCD(LowestDps));
			list.Add(new TargetFilterCD(HighestHate));
			list.Add(new TargetFilterCD(EquipedAdvantageProtector));
			list.Add(new TargetFilterCD(EquipedAdvantageWeapon));
			list.Add(new TargetFilterCD(EquipedNearWeapon));
			list.Add(new TargetFilterCD(EquipedFarWeapon));
			list.Add(new TargetFilterCD(HadBadStatus));
			list.Add(new TargetFilterCD(HadntImmune));
			list.Add(new TargetFilterCD(HadntGoodStatus));
			list.Add(new TargetFilterCD(EquipedTwinBlade));
			list.Add(new TargetFilterCD(EquipedBow));
			list.Add(new TargetFilterCD(HadntKnockBackImmune));
			list.Add(new TargetFilterCD(HadntBadStatusImmune));
			list.Add(new TargetFilterCD(HadImmune));
			list.Add(new TargetFilterCD(HadGoodStatus));
			list.Add(new TargetFilterCD(HadntBadStatus));
			list.Add(new TargetFilterCD(Owner5meterInsideTarget));
			list.Add(new TargetFilterCD(AbsentAvoidanceArea));
			list.Add(new TargetFilterCD(HadntFullHP));
			list.Add(new TargetFilterCD(HadntAttackUp));
		}

		public static TargetFilterCD Get(int id)
		{
			// Builds the table on first call, so callers need not call CreateList beforehand.
			if (null == list)
			{
				CreateList();
			}
			// Ids outside 0..Count-1 give null rather than throwing, so callers must check the
			// result; with 31 filters, id 31 returns null.
			if (id < 0 || id >= list.Count)
			{
				return null;
			}
			return list[id];
		}

		/// <summary>
		/// Replaces any existing table with a freshly built one, so calling it again discards the
		/// old entries instead of appending duplicates.
		/// </summary>
		public static void CreateList()
		{
			list = new List<TargetFilterCD>();
			CreateListFromExcel();
		}

		/// <summary>
		/// Sets the shared owner for all later filter calls; it is not kept per caller, so each
		/// enemy must set itself before running its own filters.
		/// </summary>
		public static void SetDDBUserInfo(EnemyCtrl _owner)
		{
			owner = _owner;
		}

		/// <summary>
		/// Per-candidate test used by DoTargetFilter; returning true keeps the candidate.
		/// </summary>
		private delegate bool TargetFilterCondition(ActorCtrl target);

		/// <summary>
		/// Runs the test on every candidate, then returns a list holding one match chosen uniformly
		/// at random, or an empty list when nothing matches or there are no candidates. For
		/// example, three matches call Random.Range(0, 3), giving an index from 0 to 2 because the
		/// integer upper bound is exclusive.
		/// </summary>
		private static List<ActorCtrl> DoTargetFilter(System.Object param, TargetCandidate targetCandidate, TargetFilterCondition targetFilterCondition)
		{
			List<ActorCtrl> matches = new List<ActorCtrl>();
			List<ActorCtrl> candidateTargets = targetCandidate();
			foreach (var candidateTarget in candidateTargets)
			{
				if (targetFilterCondition(candidateTarget))
				{
					matches.Add(candidateTarget);
				}
			}
			List<ActorCtrl> result = new List<ActorCtrl>();
			if (0 < matches.Count)
			{
				result.Add(matches[UnityEngine.Random.Range(0, matches.Count)]);
			}
			return result;
		}


		/// <summary>
		/// Applies no filter and returns the candidate list exactly as the delegate produced it, so
		/// it may hold any number of targets.
		/// </summary>
		public static List<ActorCtrl> Unconditional(System.Object param, TargetCandidate targetCandidate)
		{
			return targetCandidate();
		}


		// 無条件（距離が最も近いもの）
		public static List<ActorCtrl> Nearest(System.Object param, TargetCandidate targetCandidate)
		{
			List<ActorCtrl> candidateTargets = targetCandidate();
			// 最優先ターゲットを探す
			float length = 1000000000.0f;
			ActorCtrl tmpTarget = null;
			foreach (var candidateTarget in candidateTargets)
			{
				float tmpLength = Vector3.Distance(candidateTarget.transform.position, owner.transform.position);
				// Strict less-than keeps the first of two equally near candidates.
				if (tmpLength < length)
				{
					length = tmpLength;
					tmpTarget = candidateTarget;
				}
			}
			// A nearest candidate farther than owner.nearDistance is discarded; with no candidates
			// tmpTarget is already null, so the result is empty either way.
			if (length > owner.nearDistance)
			{
				tmpTarget = null;
			}
			List<ActorCtrl> result = new List<ActorCtrl>();
			// ターゲットが見つからない場合はターゲットなし
			if (tmpTarget != null)
			{
				result.Add(tmpTarget);
			}
			return result;
		}


		/// <summary>
		/// Picks a candidate with the largest value of the stat chosen by mode (0 HP, 1 MP, 2
		/// defence, 3 power, 4 dps, 5 hate), breaking ties at random. The running maximum starts at
		/// 0, so candidates with negative values never match and, when every value is 0, all
		/// candidates tie; a mode outside 0..5 leaves every value at 0 with the same effect.
		/// </summary>
		private static List<ActorCtrl> HighestStatus(int mode, System.Object param, TargetCandidate targetCandidate)
		{
			List<ActorCtrl> candidateTargets = targetCandidate();
			int highestParam = 0;
			List<ActorCtrl> matches = new List<ActorCtrl>();
			foreach (var candidateTarget in candidateTargets)
			{
				int nowParam = 0;
				if (mode == 0)
				{
					nowParam = candidateTarget.status._HP;
				}
				else if (mode == 1)
				{
					nowParam = candidateTarget.status._mp;
				}
				else if (mode == 2)
				{
					nowParam = candidateTarget.status._defence;
				}
				else if (mode == 3)
				{
					nowParam = candidateTarget.status._Power;
				}
				else if (mode == 4)
				{
					nowParam = candidateTarget.status.dps;
				}
				else if (mode == 5)
				{
					nowParam = candidateTarget.status.hate;
				}

				// Example: HP values 30, 50, 50 start the list at 30, restart it at 50, then add
				// the second 50, so one of the two 50s is returned.
				if (highestParam < nowParam)
				{
					highestParam = nowParam;
					matches.Clear();
					matches.Add(candidateTarget);
				}
				else if (highestParam == nowParam)
				{
					matches.Add(candidateTarget);
				}
			}
			List<ActorCtrl> result = new List<ActorCtrl>();
			if (0 < matches.Count)
			{
				result.Add(matches[UnityEngine.Random.Range(0, matches.Count)]);
			}
			return result;
		}

		/// <summary>
		/// Mirrors HighestStatus with the running minimum starting at int.MaxValue, so any real
		/// value replaces it; a mode outside 0..5 leaves every value at int.MaxValue, making all
		/// candidates tie.
		/// </summary>
		private static List<ActorCtrl> LowestStatus(int mode, System.Object param, TargetCandidate targetCandidate)
		{
			List<ActorCtrl> candidateTargets = targetCandidate();
			int lowestParam = int.MaxValue;
			List<ActorCtrl> matches = new List<ActorCtrl>();
			foreach (var candidateTarget in candidateTargets)
			{
				int nowParam = int.MaxValue;
				if (mode == 0)
				{
					nowParam = candidateTarget.status._HP;
				}
				else if (mode == 1)
				{
					nowParam = candidateTarget.status._mp;
				}
				else if (mode == 2)
				{
					nowParam = candidateTarget.status._defence;
				}
				else if (mode == 3)
				{
					nowParam = candidateTarget.status._Power;
				}
				else if (mode == 4)
				{
					nowParam = candidateTarget.status.dps;
				}
				else if (mode == 5)
				{
					nowParam = candidateTarget.status.hate;
				}

				// Example: defence values 20, 10, 10 keep both 10s as matches, and one of them is
				// chosen at random.
				if (lowestParam > nowParam)
				{
					lowestParam = nowParam;
					matches.Clear();
					matches.Add(candidateTarget);
				}
				else if (lowestParam == nowParam)
				{
					matches.Add(candidateTarget);
				}
			}
			List<ActorCtrl> result = new List<ActorCtrl>();
			if (0 < matches.Count)
			{
				result.Add(matches[UnityEngine.Random.Range(0, matches.Count)]);
			}
			return result;
		}

		/// <summary>
		/// The mode numbers passed by these wrappers must match the branches in HighestStatus and
		/// LowestStatus; mode 5 (hate) has only a highest variant.
		/// </summary>
		public static List<ActorCtrl> HighestHP(System.Object param, TargetCandidate targetCandidate)
		{
			return HighestStatus(0, param, targetCandidate);
		}

		public static List<ActorCtrl> LowestHP(System.Object param, TargetCandidate targetCandidate)
		{
			return LowestStatus(0, param, targetCandidate);
		}

		public static List<ActorCtrl> HighestMP(System.Object param, TargetCandidate targetCandidate)
		{
			return HighestStatus(1, param, targetCandidate);
		}

		public static List<ActorCtrl> LowestMP(System.Object param, TargetCandidate targetCandidate)
		{
			return LowestStatus(1, param, targetCandidate);
		}

		public static List<ActorCtrl> HighestDef(System.Object param, TargetCandidate targetCandidate)
		{
			return HighestStatus(2, param, targetCandidate);
		}

		public static List<ActorCtrl> LowestDef(System.Object param, TargetCandidate targetCandidate)
		{
			return LowestStatus(2, param, targetCandidate);
		}

		public static List<ActorCtrl> HighestAtk(System.Object param, TargetCandidate targetCandidate)
		{
			return HighestStatus(3, param, targetCandidate);
		}

		public static List<ActorCtrl> LowestAtk(System.Object param, TargetCandidate targetCandidate)
		{
			return LowestStatus(3, param, targetCandidate);
		}

		public static List<ActorCtrl> HighestDps(System.Object param, TargetCandidate targetCandidate)
		{
			return HighestStatus(4, param, targetCandidate);
		}

		public static List<ActorCtrl> LowestDps(System.Object param, TargetCandidate targetCandidate)
		{
			return LowestStatus(4, param, targetCandidate);
		}

		public static List<ActorCtrl> HighestHate(System.Object param, TargetCandidate targetCandidate)
		{
			return HighestStatus(5, param, targetCandidate);
		}

		// うまく装備しているターゲット（防具）
		public static List<ActorCtrl> EquipedAdvantageProtector(System.Object param, TargetCandidate targetCandidate)
		{
			return DoTargetFilter(
				param,
				targetCandidate,
				delegate (ActorCtrl target)
				{
					// Needs owner set; keeps targets for which the owner's status reports a
					// weapon-attribute advantage over the target's status.
					return owner.status.AdvantageOfWeaponAttribute(target.status);
				}
			);
		}

		// うまく装備しているターゲット（武器）
		public static List<ActorCtrl> EquipedAdvantageWeapon(System.Object param, TargetCandidate targetCandidate)
		{
			return DoTargetFilter(
				param,
				targetCandidate,
				delegate (ActorCtrl target)
				{
					// Same shape as the filter above, but asks about the owner's body-attribute
					// advantage instead of the weapon attribute.
					return owner.status.AdvantageOfBodyAttribute(target.status);
				}
			);
		}

		// 近距離装備しているターゲット
		public static List<ActorCtrl> EquipedNearWeapon(System.Object param, TargetCandidate targetCandidate)
		{
			return DoTargetFilter(
				param,
				targetCandidate,
				delegate (ActorCtrl target)
				{
					// Twin blades and swords count as close-range; any other category fails.
					return target.status.weaponCategory == CommonDefine.WeaponCategory.TwinBlade || target.status.weaponCategory == CommonDefine.WeaponCategory.Sword;
				}
			);
		}

		// 遠距離装備しているターゲット
		public static List<ActorCtrl> EquipedFarWeapon(System.Object param, TargetCandidate targetCandidate)
		{
			return DoTargetFilter(
				param,
				targetCandidate,
				delegate (ActorCtrl target)
				{
					// Bows and staffs count as long-range; any other category fails.
					return target.status.weaponCategory == CommonDefine.WeaponCategory.Bow || target.status.weaponCategory == CommonDefine.WeaponCategory.Staff;
				}
			);
		}

		// バットステータスが付与されているターゲット
		public static List<ActorCtrl> HadBadStatus(System.Object param, TargetCandidate targetCandidate)
		{
			return DoTargetFilter(
				param,
				targetCandidate,
				delegate (ActorCtrl target)
				{
					CharacterStatus status = target.status;
					// Any one of these eight flags makes the target match; HadntBadStatus tests
					// the negation of the same set, so the two lists must be edited together.
					return status._confusion || status._paralyze || status._blind || status._poisoning || status._attackDown || status._defenceDown || status._speedDown || status._swoon;
				}
			);
		}

		// 無敵状態でないターゲット
		public static List<ActorCtrl> HadntImmune(System.Object param, TargetCandidate targetCandidate)
		{
			return DoTargetFilter(
				param,
				targetCandidate,
				delegate (ActorCtrl target)
				{
                    return !target.status._immune;
				}
			);
		}

		// グッドステータスが付与されていないターゲット
		public static List<ActorCtrl> HadntGoodStatus(System.Object param, TargetCandidate targetCandidate)
		{
			return DoTargetFilter(
				param,
				targetCandidate,
				delegate (ActorCtrl target)
				{
					CharacterStatus status = target.status;
					// Negation of the ten buff flags tested by HadGoodStatus; both lists must stay
					// identical for the pair to be exact opposites.
					return !(status._attackUp || status._bowRangeUp || status._comboUp || status._criticalUp || status._defenceUp || status._dodgeUp ||
							status._elementalUp || status._searchRangeUp || status._speedUp || status._twbRangeUp);
				}
			);
		}

		// ツインブレードを装備しているターゲット
		public static List<ActorCtrl> EquipedTwinBlade(System.Object param, TargetCandidate targetCandidate)
		{
			return DoTargetFilter(
				param,
				targetCandidate,
				delegate (ActorCtrl target)
				{
					return target.status.weaponCategory == CommonDefine.WeaponCategory.TwinBlade;
				}
			);
		}

		// 弓を装備しているターゲット
		public static List<ActorCtrl> EquipedBow(System.Object param, TargetCandidate targetCandidate)
		{
			return DoTargetFilter(
				param,
				targetCandidate,
				delegate (ActorCtrl target)
				{
					return target.status.weaponCategory == CommonDefine.WeaponCategory.Bow;
				}
			);
		}

		// 正面からノックバックを受ける状態のターゲット
		public static List<ActorCtrl> HadntKnockBackImmune(System.Object param, TargetCandidate targetCandidate)
		{
			return DoTargetFilter(
				param,
								targetCandidate,
				delegate (ActorCtrl target)
				{
					return !target.status._damageImmune;
				}
			);
		}

		// バットステータスを受ける状態のターゲット
		public static List<ActorCtrl> HadntBadStatusImmune(System.Object param, TargetCandidate targetCandidate)
		{
			return DoTargetFilter(
				param,
								targetCandidate,
				delegate (ActorCtrl target)
				{
					return !target.status._stateImmune;
				}
			);
		}

		// 無敵状態のターゲット
		public static List<ActorCtrl> HadImmune(System.Object param, TargetCandidate targetCandidate)
		{
			return DoTargetFilter(
				param,
				targetCandidate,
				delegate (ActorCtrl target)
				{
                    return target.status._immune;
				}
			);
		}

		// グッドステータスが付与されているターゲット
		public static List<ActorCtrl> HadGoodStatus(System.Object param, TargetCandidate targetCandidate)
		{
			return DoTargetFilter(
				param,
				targetCandidate,
				delegate (ActorCtrl target)
				{
					CharacterStatus status = target.status;
					return status._attackUp || status._bowRangeUp || status._comboUp || status._criticalUp || status._defenceUp || status._dodgeUp ||
							status._elementalUp || status._searchRangeUp || status._speedUp || status._twbRangeUp;
				}
			);
		}

		// バットステータスが付与されていないターゲット
		public static List<ActorCtrl> HadntBadStatus(System.Object param, TargetCandidate targetCandidate)
		{
			return DoTargetFilter(
				param,
				targetCandidate,
				delegate (ActorCtrl target)
				{
					CharacterStatus status = target.status;
					return !(status._confusion || status._paralyze || status._blind || status._poisoning || status._attackDown || status._defenceDown || status._speedDown || status._swoon);
				}
			);
		}

		// 自分から5m以内にいるターゲット
		public static List<ActorCtrl> Owner5meterInsideTarget(System.Object param, TargetCandidate targetCandidate)
		{
			// param must be a boxed int giving the minimum number of candidates inside the limit;
			// a null or non-int param makes this unboxing cast throw.
			int number = (int)param;
			// DoTargetFilter returns at most one target, so the count check below uses the number
			// of candidates found inside the limit.
			int insideCount = 0;
			List<ActorCtrl> result = DoTargetFilter(
				param,
				targetCandidate,
				delegate (ActorCtrl target)
				{
					float length = Vector3.Distance(target.transform.position, owner.transform.position);
					// Distance is measured in world units from the owner's position, and a target
					// at exactly 5.0 still counts as inside.
					bool inside = length <= 5.0f;
					if (inside)
					{
						insideCount++;
					}
					return inside;
				}
			);
			// Example: with number 2 and only one candidate inside 5 units, insideCount is 1, so
			// the single picked target is removed and the result is empty; with two inside, one of
			// them is returned.
			if (insideCount < number)
			{
				result.Clear();
			}
			return result;
		}

		// 回避の危険エリアから外れているターゲット
		public static List<ActorCtrl> AbsentAvoidanceArea(System.Object param, TargetCandidate targetCandidate)
		{
			return DoTargetFilter(
				param,
				targetCandidate,
				delegate (ActorCtrl target)
				{
					// Rejects every candidate, so this filter always returns an empty list.
					return false;
				}
			);
		}

		// HPの満タンでないターゲット
		public static List<ActorCtrl> HadntFullHP(System.Object param, TargetCandidate targetCandidate)
		{
			return DoTargetFilter(
				param,
				targetCandidate,
				delegate (ActorCtrl target)
				{
					// Strict comparison means a target at exactly max HP is skipped, while any
					// target below it qualifies.
					return target.status._HP < target.status._MaxHP;
				}
			);
		}

		// 攻撃力が上昇してないターゲット
		public static List<ActorCtrl> HadntAttackUp(System.Object param, TargetCandidate targetCandidate)
		{
			return DoTargetFilter(
				param,
				targetCandidate,
				delegate (ActorCtrl target)
				{
					// Only the attack-up buff is checked; other buffs do not exclude the target.
					return !target.status._attackUp;
				}
			);
		}
	}
}
