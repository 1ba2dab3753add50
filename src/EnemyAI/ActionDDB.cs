/*
 * Maps integer action indices to parameterless methods that prepare an enemy's next AI move, and
 * maps the same indices to "skillId_level" strings. Both tables are static lists that CreateList
 * builds together on first use. Entry i of one is paired with entry i of the other, so an index
 * returned by GetActionIdOfSkillId_Lv can be passed straight to Get. Every behaviour method writes
 * to whichever EnemyCtrl was last given to SetDDBUserInfo, so that call must come before a
 * delegate from Get is invoked. The skill methods route the same way: IsSyncSkill leads to
 * SyncSkillPrepare, IsNeedChasing leads to Chasing then SkillUsing, anything else goes straight to
 * SkillUsing, and a skill id of zero falls back to BasicAttack.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace EnemyAI
{
	/// <summary>
	/// All state is static, so the whole program shares one pair of tables and one current owner.
	/// Each enemy that runs an action must re-point the owner with SetDDBUserInfo before invoking
	/// it, or the action writes into the previous enemy.
	/// </summary>
	public static class ActionDDB {

		/// <summary>
		/// Action delegates indexed by action id. After CreateList it holds 401 entries: five
		/// general actions at 0 to 4, then ACActiveSkill1 to ACActiveSkill396 at 5 to 400.
		/// </summary>
		private static List<Action> list;
		/// <summary>
		/// Parallel to list: entry i is the "skillId_level" key of action i, or an empty string for
		/// the five general actions. Its length and order must stay equal to list's, because
		/// lookups on one table return indices that are used on the other.
		/// </summary>
		private static List<string> skillId_lvs;

        /// <summary>
        /// Held as a WeakReference, so this static field does not keep an enemy alive after
        /// everything else has released it.
        /// </summary>
        private static WeakReference _owner;

		//Get
		public static Action Get(int id){
			// Only list is tested here, but CreateList assigns both lists, so skillId_lvs is also
			// ready afterwards.
			if (list == null) {
				CreateList ();
			}
			if (id < 0 || id >= list.Count) {
				return null;
			} else {
				return list [id];
			}
		}

		/// <summary>
		/// Returns the skill key paired with an action id. Ids 0 to 4 give an empty string rather
		/// than null, and null is returned only for ids outside the table.
		/// </summary>
		public static string GetSkillId_Lv(int actionId)
		{
			// Lazy build, as in Get. CreateList rebuilds both lists, so whichever accessor runs
			// first initialises the shared tables.
			if (skillId_lvs == null)
			{
				CreateList();
			}
			if (actionId < 0 || actionId >= skillId_lvs.Count)
			{
				return null;
			}
			else
			{
				return skillId_lvs[actionId];
			}
		}

		/// <summary>
		/// Reverse lookup: a linear scan that returns the first index whose key equals the composed
		/// "skillId_lv" string. For example, (120205, 3) gives 146: 120205 is the 24th boss id
		/// (offset 23), so its block starts at 5 + 23*6 = 143, and level 3 adds 3. Get(146) is
		/// ACActiveSkill142, which calls BossSkill(120205, 3).
		/// </summary>
		public static int GetActionIdOfSkillId_Lv(int skillId, int skillLv)
		{
			if (skillId_lvs == null)
			{
				CreateList();
			}
			// The scan starts at 0, but the five empty keys never match, because every composed
			// key contains an underscore.
			for (int r = 0; r < skillId_lvs.Count; r++)
			{
				// C# string == compares contents, so a freshly built string matches the stored
				// one. The key is rebuilt on every pass of the loop.
				if (skillId_lvs[r] == skillId.ToString() + "_" + skillLv.ToString())
				{
					return r;
				}
			}
			// Unlike Get and GetSkillId_Lv, which return null, a failed reverse lookup throws.
			// This includes a listed skill id with a level outside 0 to 5, such as "110101_6".
			throw new KeyNotFoundException("The skill that matched ID and a level was not found.");
		}

		/// <summary>
		/// Public, so it can also be called directly to rebuild both tables from scratch.
		/// </summary>
		public static void CreateList(){
			list = new List<Action> (); 
			skillId_lvs = new List<string>();
			// CreateListFromExcel only appends. The fresh lists above are what prevent a second
			// call from doubling the entries and breaking the id-to-index alignment.
			CreateListFromExcel ();
		}

        /// <summary>
        /// Resolves the weak reference on each access. If SetDDBUserInfo was never called, _owner
        /// is null and reading Target throws NullReferenceException. If the enemy has been
        /// collected, Target is null and the first member access in an action throws.
        /// </summary>
        private static EnemyCtrl owner { get { return (EnemyCtrl)_owner.Target; } }

        /// <summary>
        /// Chooses which enemy the following action calls modify. A new WeakReference replaces the
        /// old one on each call, so only the latest enemy is addressed.
        /// </summary>
        public static void SetDDBUserInfo(EnemyCtrl owner)
        {
            _owner = new WeakReference(owner);
        }

		/// <summary>
		/// Action index 3: after acting the enemy goes to the Waiting state with a wait time of 3.
		/// The follow-up state is cleared, because no chase comes before waiting.
		/// </summary>
		public static void Wait(){
            owner.aiDirectionState_afterActing = "Waiting";
            owner.aiDirectionState_afterChasing = string.Empty;
            owner.waitingStateWaitTime = 3f;
		}

		/// <summary>
		/// Action index 0, and also the fallback of every skill method when its skill id is 0. It
		/// sets a chase followed by an attack and rolls how many chained attacks follow. It does
		/// not touch currentSkillId, currentSkillLv or currentSkillIsNotAttackSkill, so those keep
		/// their last written values.
		/// </summary>
		public static void BasicAttack(){
            owner.aiDirectionState_afterActing = "Chasing";
            owner.aiDirectionState_afterChasing = "Attacking";

			// Unity's integer Random.Range excludes its upper bound, so the roll is 0 to 100
			// inclusive, which is 101 possible values.
			int chainNum = UnityEngine.Random.Range(0, 101);

            // Uses >=, so a roll equal to the rate still counts. Example with chain1Rate 30 and
            // chain2Rate 50: rolls 0 to 30 (31 values) give chain 0, rolls 31 to 80 give chain 1,
            // and rolls 81 to 100 (20 values) give chain 2. Even with chain1Rate 0, a roll of 0
            // yields chain 0.
            if (owner.chain1Rate >= chainNum)
			{
                owner.chainAttackNum = 0;
			}
			else
			{
                // Shifts the roll so the second threshold is measured from where the first ended.
                // A roll of 45 with chain1Rate 30 becomes 15, which is then compared against
                // chain2Rate.
                chainNum -= owner.chain1Rate;

                // If chain1Rate + chain2Rate reaches 100 or more, the else branch cannot be
                // reached, so chain 2 is never picked.
                if (owner.chain2Rate >= chainNum)
				{
                    owner.chainAttackNum = 1;
				}
				else
				{
                    owner.chainAttackNum = 2;
				}
			}
		}

		/// <summary>
		/// Action index 1: routes the enemy's first configured skill and records it as the current
		/// skill.
		/// </summary>
		public static void MonsterSkill1(){
            // Skill id 0 means no skill is configured in this slot, so the enemy does a basic
            // attack instead, with its chain roll.
            if (owner.monsterSkill1Id == 0) {
				BasicAttack ();
			} else {
                // The sync test is done first, so a skill that is both sync and needs chasing goes
                // to SyncSkillPrepare, not Chasing.
                var isSyncSkill = owner.IsSyncSkill(owner.monsterSkill1Id, owner.monsterSkill1Lv);
                if (isSyncSkill)
				{
                    owner.aiDirectionState_afterActing = "SyncSkillPrepare";
                    owner.aiDirectionState_afterChasing = string.Empty;
				}
                else if (owner.IsNeedChasing(owner.monsterSkill1Id, owner.monsterSkill1Lv))
				{
                    // The enemy closes distance first, and once the chase ends the follow-up state
                    // is SkillUsing.
                    owner.aiDirectionState_afterActing = "Chasing";
                    owner.aiDirectionState_afterChasing = "SkillUsing";
				}
				else
				{
                    owner.aiDirectionState_afterActing = "SkillUsing"; ;
                    owner.aiDirectionState_afterChasing = string.Empty;
				}

                // These three fields are written only on the skill path, after the state strings.
                // The id 0 fallback leaves them unchanged.
                owner.currentSkillId = owner.monsterSkill1Id;
                owner.currentSkillLv = owner.monsterSkill1Lv;
                owner.currentSkillIsNotAttackSkill = owner.IsNotAttackSkill(owner.monsterSkill1Id, owner.monsterSkill1Lv);

			}
		}

		/// <summary>
		/// Action index 2: the same routing as MonsterSkill1, but it reads the second slot's id and
		/// level.
		/// </summary>
		public static void MonsterSkill2(){
            // Id 0 is again the empty-slot marker that falls back to BasicAttack.
            if (owner.monsterSkill2Id == 0) {
				BasicAttack ();
			} else {
                // Sync is checked before chasing, with the same priority as MonsterSkill1.
                var isSyncSkill = owner.IsSyncSkill(owner.monsterSkill2Id, owner.monsterSkill2Lv);
                if (isSyncSkill)
				{
                    owner.aiDirectionState_afterActing = "SyncSkillPrepare";
                    owner.aiDirectionState_afterChasing =string.Empty;
				}
                else if (owner.IsNeedChasing(owner.monsterSkill2Id, owner.monsterSkill2Lv))
				{
                    // Chase first, then use the skill when the chase ends.
                    owner.aiDirectionState_afterActing = "Chasing";
                    owner.aiDirectionState_afterChasing = "SkillUsing";
				}
				else
				{
                    owner.aiDirectionState_afterActing = "SkillUsing"; ;
                    owner.aiDirectionState_afterChasing = string.Empty;
				}

                // Records slot 2's skill and level as the current skill, together with the
                // non-attack flag computed for that pair.
                owner.currentSkillId = owner.monsterSkill2Id;
                owner.currentSkillLv = owner.monsterSkill2Lv;
                owner.currentSkillIsNotAttackSkill = owner.IsNotAttackSkill(owner.monsterSkill2Id, owner.monsterSkill2Lv);

			}
		}

		/// <summary>
		/// Shared body of every ACActiveSkill method. It applies the monster-skill routing to an
		/// explicit id and level instead of the enemy's configured slots. The 396 wrappers always
		/// pass non-zero ids and levels 0 to 5, so the id 0 branch is reached only by direct calls
		/// with 0.
		/// </summary>
		private static void BossSkill(int id, int lv)
		{
			// Id 0 falls back to BasicAttack, which leaves the current skill fields unchanged.
			if (id == 0)
			{
				BasicAttack();
			}
			else
			{
                // Sync is tested first, so it wins over chasing when both hold.
                var isSyncSkill = owner.IsSyncSkill(id, lv);
                if (isSyncSkill)
				{
                    owner.aiDirectionState_afterActing = "SyncSkillPrepare";
                    owner.aiDirectionState_afterChasing = string.Empty;
				}
                else if (owner.IsNeedChasing(id, lv))
				{
                    // Chase first, with SkillUsing queued as the state after the chase.
                    owner.aiDirectionState_afterActing = "Chasing";
                    owner.aiDirectionState_afterChasing = "SkillUsing";
				}
				else
				{
                    owner.aiDirectionState_afterActing = "SkillUsing"; ;
                    owner.aiDirectionState_afterChasing =string.Empty;
				}

                // Stores the id and level actually passed in, so a later stage reads the boss
                // skill and not a slot skill.
                owner.currentSkillId = id;
                owner.currentSkillLv = lv;
                owner.currentSkillIsNotAttackSkill = owner.IsNotAttackSkill(id, lv);
			}
		}

		public static void MoveAvoidanceArea(){
		}

		/// <summary>
		/// Fills both tables from literal data in this class. The order of Add calls decides every
		/// action id. Inserting or reordering an entry shifts all later ids, and the matching skill
		/// keys must move with them to keep the two lists parallel.
		/// </summary>
		private static void CreateListFromExcel()
		{
			// Indices 0 to 4 in order: BasicAttack 0, MonsterSkill1 1, MonsterSkill2 2, Wait 3,
			// MoveAvoidanceArea 4. The five empty keys below cover exactly these.
			list.Add(BasicAttack);
			list.Add(MonsterSkill1);
			list.Add(MonsterSkill2);
			list.Add(Wait);
			list.Add(MoveAvoidanceArea);
			// Appends ACActiveSkill1 to ACActiveSkill396, so ACActiveSkill n sits at index n + 4.
			// For example, ACActiveSkill1 is at 5 and ACActiveSkill396 is at 400.
			list.AddRange(new Action[] {
				ACActiveSkill1, ACActiveSkill2, ACActiveSkill3, ACActiveSkill4, ACActiveSkill5, ACActiveSkill6,
				ACActiveSkill7, ACActiveSkill8, ACActiveSkill9, ACActiveSkill10, ACActiveSkill11, ACActiveSkill12,
				ACActiveSkill13, ACActiveSkill14, ACActiveSkill15, ACActiveSkill16, ACActiveSkill17, ACActiveSkill18,
				ACActiveSkill19, ACActiveSkill20, ACActiveSkill21, ACActiveSkill22, ACActiveSkill23, ACActiveSkill24,
				ACActiveSkill25, ACActiveSkill26, ACActiveSkill27, ACActiveSkill28, ACActiveSkill29, ACActiveSkill30,
				ACActiveSkill31, ACActiveSkill32, ACActiveSkill33, ACActiveSkill34, ACActiveSkill35, ACActiveSkill36,
				ACActiveSkill37, ACActiveSkill38, ACActiveSkill39, ACActiveSkill40, ACActiveSkill41, ACActiveSkill42,
				ACActiveSkill43, ACActiveSkill44, ACActiveSkill45, ACActiveSkill46, ACActiveSkill47, ACActiveSkill48,
				ACActiveSkill49, ACActiveSkill50, ACActiveSkill51, ACActiveSkill52, ACActiveSkill53, ACActiveSkill54,
				ACActiveSkill55, ACActiveSkill56, ACActiveSkill57, ACActiveSkill58, ACActiveSkill59, ACActiveSkill60,
				ACActiveSkill61, ACActiveSkill62, ACActiveSkill63, ACActiveSkill64, ACActiveSkill65, ACActiveSkill66,
				ACActiveSkill67, ACActiveSkill68, ACActiveSkill69, ACActiveSkill70, ACActiveSkill71, ACActiveSkill72,
				ACActiveSkill73, ACActiveSkill74, ACActiveSkill75, ACActiveSkill76, ACActiveSkill77, ACActiveSkill78,
				ACActiveSkill79, ACActiveSkill80, ACActiveSkill81, ACActiveSkill82, ACActiveSkill83, ACActiveSkill84,
				ACActiveSkill85, ACActiveSkill86, ACActiveSkill87, ACActiveSkill88, ACActiveSkill89, ACActiveSkill90,
				ACActiveSkill91, ACActiveSkill92, ACActiveSkill93, ACActiveSkill94, ACActiveSkill95, ACActiveSkill96,
				ACActiveSkill97, ACActiveSkill98, ACActiveSkill99, ACActiveSkill100, ACActiveSkill101, ACActiveSkill102,
				ACActiveSkill103, ACActiveSkill104, ACActiveSkill105, ACActiveSkill106, ACActiveSkill107, ACActiveSkill108,
				ACActiveSkill109, ACActiveSkill110, ACActiveSkill111, ACActiveSkill112, ACActiveSkill113, ACActiveSkill114,
				ACActiveSkill115, ACActiveSkill116, ACActiveSkill117, ACActiveSkill118, ACActiveSkill119, ACActiveSkill120,
				ACActiveSkill121, ACActiveSkill122, ACActiveSkill123, ACActiveSkill124, ACActiveSkill125, ACActiveSkill126,
				ACActiveSkill127, ACActiveSkill128, ACActiveSkill129, ACActiveSkill130, ACActiveSkill131, ACActiveSkill132,
				ACActiveSkill133, ACActiveSkill134, ACActiveSkill135, ACActiveSkill136, ACActiveSkill137, ACActiveSkill138,
				ACActiveSkill139, ACActiveSkill140, ACActiveSkill141, ACActiveSkill142, ACActiveSkill143, ACActiveSkill144,
				ACActiveSkill145, ACActiveSkill146, ACActiveSkill147, ACActiveSkill148, ACActiveSkill149, ACActiveSkill150,
				ACActiveSkill151, ACActiveSkill152, ACActiveSkill153, ACActiveSkill154, ACActiveSkill155, ACActiveSkill156,
				ACActiveSkill157, ACActiveSkill158, ACActiveSkill159, ACActiveSkill160, ACActiveSkill161, ACActiveSkill162,
				ACActiveSkill163, ACActiveSkill164, ACActiveSkill165, ACActiveSkill166, ACActiveSkill167, ACActiveSkill168,
				ACActiveSkill169, ACActiveSkill170, ACActiveSkill171, ACActiveSkill172, ACActiveSkill173, ACActiveSkill174,
				ACActiveSkill175, ACActiveSkill176, ACActiveSkill177, ACActiveSkill178, ACActiveSkill179, ACActiveSkill180,
				ACActiveSkill181, ACActiveSkill182, ACActiveSkill183, ACActiveSkill184, ACActiveSkill185, ACActiveSkill186,
				ACActiveSkill187, ACActiveSkill188, ACActiveSkill189, ACActiveSkill190, ACActiveSkill191, ACActiveSkill192,
				ACActiveSkill193, ACActiveSkill194, ACActiveSkill195, ACActiveSkill196, ACActiveSkill197, ACActiveSkill198,
				ACActiveSkill199, ACActiveSkill200, ACActiveSkill201, ACActiveSkill202, ACActiveSkill203, ACActiveSkill204,
				ACActiveSkill205, ACActiveSkill206, ACActiveSkill207, ACActiveSkill208, ACActiveSkill209, ACActiveSkill210,
				ACActiveSkill211, ACActiveSkill212, ACActiveSkill213, ACActiveSkill214, ACActiveSkill215, ACActiveSkill216,
				ACActiveSkill217, ACActiveSkill218, ACActiveSkill219, ACActiveSkill220, ACActiveSkill221, ACActiveSkill222,
				ACActiveSkill223, ACActiveSkill224, ACActiveSkill225, ACActiveSkill226, ACActiveSkill227, ACActiveSkill228,
				ACActiveSkill229, ACActiveSkill230, ACActiveSkill231, ACActiveSkill232, ACActiveSkill233, ACActiveSkill234,
				ACActiveSkill235, ACActiveSkill236, ACActiveSkill237, ACActiveSkill238, ACActiveSkill239, ACActiveSkill240,
				ACActiveSkill241, ACActiveSkill242, ACActiveSkill243, ACActiveSkill244, ACActiveSkill245, ACActiveSkill246,
				ACActiveSkill247, ACActiveSkill248, ACActiveSkill249, ACActiveSkill250, ACActiveSkill251, ACActiveSkill252,
				ACActiveSkill253, ACActiveSkill254, ACActiveSkill255, ACActiveSkill256, ACActiveSkill257, ACActiveSkill258,
				ACActiveSkill259, ACActiveSkill260, ACActiveSkill261, ACActiveSkill262, ACActiveSkill263, ACActiveSkill264,
				ACActiveSkill265, ACActiveSkill266, ACActiveSkill267, ACActiveSkill268, ACActiveSkill269, ACActiveSkill270,
				ACActiveSkill271, ACActiveSkill272, ACActiveSkill273, ACActiveSkill274, ACActiveSkill275, ACActiveSkill276,
				ACActiveSkill277, ACActiveSkill278, ACActiveSkill279, ACActiveSkill280, ACActiveSkill281, ACActiveSkill282,
				ACActiveSkill283, ACActiveSkill284, ACActiveSkill285, ACActiveSkill286, ACActiveSkill287, ACActiveSkill288,
				ACActiveSkill289, ACActiveSkill290, ACActiveSkill291, ACActiveSkill292, ACActiveSkill293, ACActiveSkill294,
				ACActiveSkill295, ACActiveSkill296, ACActiveSkill297, ACActiveSkill298, ACActiveSkill299, ACActiveSkill300,
				ACActiveSkill301, ACActiveSkill302, ACActiveSkill303, ACActiveSkill304, ACActiveSkill305, ACActiveSkill306,
				ACActiveSkill307, ACActiveSkill308, ACActiveSkill309, ACActiveSkill310, ACActiveSkill311, ACActiveSkill312,
				ACActiveSkill313, ACActiveSkill314, ACActiveSkill315, ACActiveSkill316, ACActiveSkill317, ACActiveSkill318,
				ACActiveSkill319, ACActiveSkill320, ACActiveSkill321, ACActiveSkill322, ACActiveSkill323, ACActiveSkill324,
				ACActiveSkill325, ACActiveSkill326, ACActiveSkill327, ACActiveSkill328, ACActiveSkill329, ACActiveSkill330,
				ACActiveSkill331, ACActiveSkill332, ACActiveSkill333, ACActiveSkill334, ACActiveSkill335, ACActiveSkill336,
				ACActiveSkill337, ACActiveSkill338, ACActiveSkill339, ACActiveSkill340, ACActiveSkill341, ACActiveSkill342,
				ACActiveSkill343, ACActiveSkill344, ACActiveSkill345, ACActiveSkill346, ACActiveSkill347, ACActiveSkill348,
				ACActiveSkill349, ACActiveSkill350, ACActiveSkill351, ACActiveSkill352, ACActiveSkill353, ACActiveSkill354,
				ACActiveSkill355, ACActiveSkill356, ACActiveSkill357, ACActiveSkill358, ACActiveSkill359, ACActiveSkill360,
				ACActiveSkill361, ACActiveSkill362, ACActiveSkill363, ACActiveSkill364, ACActiveSkill365, ACActiveSkill366,
				ACActiveSkill367, ACActiveSkill368, ACActiveSkill369, ACActiveSkill370, ACActiveSkill371, ACActiveSkill372,
				ACActiveSkill373, ACActiveSkill374, ACActiveSkill375, ACActiveSkill376, ACActiveSkill377, ACActiveSkill378,
				ACActiveSkill379, ACActiveSkill380, ACActiveSkill381, ACActiveSkill382, ACActiveSkill383, ACActiveSkill384,
				ACActiveSkill385, ACActiveSkill386, ACActiveSkill387, ACActiveSkill388, ACActiveSkill389, ACActiveSkill390,
				ACActiveSkill391, ACActiveSkill392, ACActiveSkill393, ACActiveSkill394, ACActiveSkill395, ACActiveSkill396
			});

			// the first five actions are not bound to a skill
			for (int i = 0; i < 5; i++)
			{
				// An empty string, not null, keeps both lists the same length, and it can never
				// equal a composed "id_lv" key.
				skillId_lvs.Add(string.Empty);
			}

			// 66 ids, 6 + 6 + 6 in the first three rows and 8 in each of the other six. They are
			// in the same order as the ACActiveSkill wrappers, and with six levels each they give
			// 396 keys, matching the 396 appended delegates.
			int[] bossSkillIds = {
				110101, 110102, 110103, 110201, 110202, 110203,
				110301, 110302, 110303, 110401, 110402, 110403,
				110501, 110502, 110503, 110601, 110602, 110603,
				120104, 120105, 120106, 120107, 120204, 120205, 120206, 120207,
				120304, 120305, 120306, 120307, 120404, 120405, 120406, 120407,
				120504, 120505, 120506, 120507, 120604, 120605, 120606, 120607,
				130108, 130109, 130110, 130111, 130208, 130209, 130210, 130211,
				130308, 130309, 130310, 130311, 130408, 130409, 130410, 130411,
				130508, 130509, 130510, 130511, 130608, 130609, 130610, 130611
			};
			// Each id takes a block of six consecutive indices. The block for the k-th id
			// (counting from 0) starts at 5 + 6k.
			foreach (int skillId in bossSkillIds)
			{
				// Levels 0 to 5 inclusive give six keys per id, matching the six wrappers written
				// per id below.
				for (int lv = 0; lv <= 5; lv++)
				{
					// Builds keys such as "110101_0" at index 5 and "130611_5" at index 400, the
					// final entry. This is the same format GetActionIdOfSkillId_Lv composes when
					// it searches.
					skillId_lvs.Add(skillId.ToString() + "_" + lv.ToString());
				}
			}
		}

		/// <summary>
		/// Index 5, paired with key "110101_0". Each wrapper's position in the list must match its
		/// id and level in bossSkillIds.
		/// </summary>
		public static void ACActiveSkill1() { BossSkill(110101, 0); }
		public static void ACActiveSkill2() { BossSkill(110101, 1); }
		public static void ACActiveSkill3() { BossSkill(110101, 2); }
		public static void ACActiveSkill4() { BossSkill(110101, 3); }
		public static void ACActiveSkill5() { BossSkill(110101, 4); }
		public static void ACActiveSkill6() { BossSkill(110101, 5); }
		/// <summary>
		/// Start of the second id's block: index 11 = 5 + 6*1, key "110102_0".
		/// </summary>
		public static void ACActiveSkill7() { BossSkill(110102, 0); }
		public static void ACActiveSkill8() { BossSkill(110102, 1); }
		public static void ACActiveSkill9() { BossSkill(110102, 2); }
		public static void ACActiveSkill10() { BossSkill(110102, 3); }
		public static void ACActiveSkill11() { BossSkill(110102, 4); }
		public static void ACActiveSkill12() { BossSkill(110102, 5); }
		public static void ACActiveSkill13() { BossSkill(110103, 0); }
		public static void ACActiveSkill14() { BossSkill(110103, 1); }
		public static void ACActiveSkill15() { BossSkill(110103, 2); }
		public static void ACActiveSkill16() { BossSkill(110103, 3); }
		public static void ACActiveSkill17() { BossSkill(110103, 4); }
		public static void ACActiveSkill18() { BossSkill(110103, 5); }
		/// <summary>
		/// First wrapper of the fourth id, at index 23 = 5 + 6*3, key "110201_0".
		/// </summary>
		public static void ACActiveSkill19() { BossSkill(110201, 0); }
		public static void ACActiveSkill20() { BossSkill(110201, 1); }
		public static void ACActiveSkill21() { BossSkill(110201, 2); }
		public static void ACActiveSkill22() { BossSkill(110201, 3); }
		public static void ACActiveSkill23() { BossSkill(110201, 4); }
		public static void ACActiveSkill24() { BossSkill(110201, 5); }
		public static void ACActiveSkill25() { BossSkill(110202, 0); }
		public static void ACActiveSkill26() { BossSkill(110202, 1); }
		public static void ACActiveSkill27() { BossSkill(110202, 2); }
		public static void ACActiveSkill28() { BossSkill(110202, 3); }
		public static void ACActiveSkill29() { BossSkill(110202, 4); }
		public static void ACActiveSkill30() { BossSkill(110202, 5); }
		public static void ACActiveSkill31() { BossSkill(110203, 0); }
		public static void ACActiveSkill32() { BossSkill(110203, 1); }
		public static void ACActiveSkill33() { BossSkill(110203, 2); }
		public static void ACActiveSkill34() { BossSkill(110203, 3); }
		public static void ACActiveSkill35() { BossSkill(110203, 4); }
		public static void ACActiveSkill36() { BossSkill(110203, 5); }
		public static void ACActiveSkill37() { BossSkill(110301, 0); }
		public static void ACActiveSkill38() { BossSkill(110301, 1); }
		public static void ACActiveSkill39() { BossSkill(110301, 2); }
		public static void ACActiveSkill40() { BossSkill(110301, 3); }
		public static void ACActiveSkill41() { BossSkill(110301, 4); }
		public static void ACActiveSkill42() { BossSkill(110301, 5); }
		public static void ACActiveSkill43() { BossSkill(110302, 0); }
		public static void ACActiveSkill44() { BossSkill(110302, 1); }
		public static void ACActiveSkill45() { BossSkill(110302, 2); }
		public static void ACActiveSkill46() { BossSkill(110302, 3); }
		public static void ACActiveSkill47() { BossSkill(110302, 4); }
		public static void ACActiveSkill48() { BossSkill(110302, 5); }
		public static void ACActiveSkill49() { BossSkill(110303, 0); }
		public static void ACActiveSkill50() { BossSkill(110303, 1); }
		public static void ACActiveSkill51() { BossSkill(110303, 2); }
		public static void ACActiveSkill52() { BossSkill(110303, 3); }
		public static void ACActiveSkill53() { BossSkill(110303, 4); }
		public static void ACActiveSkill54() { BossSkill(110303, 5); }
		/// <summary>
		/// Tenth id (offset 9): index 5 + 54 = 59, key "110401_0".
		/// </summary>
		public static void ACActiveSkill55() { BossSkill(110401, 0); }
		public static void ACActiveSkill56() { BossSkill(110401, 1); }
		public static void ACActiveSkill57() { BossSkill(110401, 2); }
		public static void ACActiveSkill58() { BossSkill(110401, 3); }
		public static void ACActiveSkill59() { BossSkill(110401, 4); }
		public static void ACActiveSkill60() { BossSkill(110401, 5); }
		public static void ACActiveSkill61() { BossSkill(110402, 0); }
		public static void ACActiveSkill62() { BossSkill(110402, 1); }
		public static void ACActiveSkill63() { BossSkill(110402, 2); }
		public static void ACActiveSkill64() { BossSkill(110402, 3); }
		public static void ACActiveSkill65() { BossSkill(110402, 4); }
		public static void ACActiveSkill66() { BossSkill(110402, 5); }
		public static void ACActiveSkill67() { BossSkill(110403, 0); }
		public static void ACActiveSkill68() { BossSkill(110403, 1); }
		public static void ACActiveSkill69() { BossSkill(110403, 2); }
		public static void ACActiveSkill70() { BossSkill(110403, 3); }
		public static void ACActiveSkill71() { BossSkill(110403, 4); }
		public static void ACActiveSkill72() { BossSkill(110403, 5); }
		public static void ACActiveSkill73() { BossSkill(110501, 0); }
		public static void ACActiveSkill74() { BossSkill(110501, 1); }
		public static void ACActiveSkill75() { BossSkill(110501, 2); }
		public static void ACActiveSkill76() { BossSkill(110501, 3); }
		public static void ACActiveSkill77() { BossSkill(110501, 4); }
		public static void ACActiveSkill78() { BossSkill(110501, 5); }
		public static void ACActiveSkill79() { BossSkill(110502, 0); }
		public static void ACActiveSkill80() { BossSkill(110502, 1); }
		public static void ACActiveSkill81() { BossSkill(110502, 2); }
		public static void ACActiveSkill82() { BossSkill(110502, 3); }
		public static void ACActiveSkill83() { BossSkill(110502, 4); }
		public static void ACActiveSkill84() { BossSkill(110502, 5); }
		public static void ACActiveSkill85() { BossSkill(110503, 0); }
		public static void ACActiveSkill86() { BossSkill(110503, 1); }
		public static void ACActiveSkill87() { BossSkill(110503, 2); }
		public static void ACActiveSkill88() { BossSkill(110503, 3); }
		public static void ACActiveSkill89() { BossSkill(110503, 4); }
		public static void ACActiveSkill90() { BossSkill(110503, 5); }
		/// <summary>
		/// Sixteenth id: index 5 + 6*15 = 95, key "110601_0".
		/// </summary>
		public static void ACActiveSkill91() { BossSkill(110601, 0); }
		public static void ACActiveSkill92() { BossSkill(110601, 1); }
		public static void ACActiveSkill93() { BossSkill(110601, 2); }
		public static void ACActiveSkill94() { BossSkill(110601, 3); }
		public static void ACActiveSkill95() { BossSkill(110601, 4); }
		public static void ACActiveSkill96() { BossSkill(110601, 5); }
		public static void ACActiveSkill97() { BossSkill(110602, 0); }
		public static void ACActiveSkill98() { BossSkill(110602, 1); }
		public static void ACActiveSkill99() { BossSkill(110602, 2); }
		public static void ACActiveSkill100() { BossSkill(110602, 3); }
		public static void ACActiveSkill101() { BossSkill(110602, 4); }
		public static void ACActiveSkill102() { BossSkill(110602, 5); }
		public static void ACActiveSkill103() { BossSkill(110603, 0); }
		public static void ACActiveSkill104() { BossSkill(110603, 1); }
		public static void ACActiveSkill105() { BossSkill(110603, 2); }
		public static void ACActiveSkill106() { BossSkill(110603, 3); }
		public static void ACActiveSkill107() { BossSkill(110603, 4); }
		public static void ACActiveSkill108() { BossSkill(110603, 5); }
		/// <summary>
		/// First id of the second group of 24: offset 18, so index 5 + 108 = 113 = 109 + 4, key
		/// "120104_0".
		/// </summary>
		public static void ACActiveSkill109() { BossSkill(120104, 0); }
		public static void ACActiveSkill110() { BossSkill(120104, 1); }
		public static void ACActiveSkill111() { BossSkill(120104, 2); }
		public static void ACActiveSkill112() { BossSkill(120104, 3); }
		public static void ACActiveSkill113() { BossSkill(120104, 4); }
		public static void ACActiveSkill114() { BossSkill(120104, 5); }
		public static void ACActiveSkill115() { BossSkill(120105, 0); }
		public static void ACActiveSkill116() { BossSkill(120105, 1); }
		public static void ACActiveSkill117() { BossSkill(120105, 2); }
		public static void ACActiveSkill118() { BossSkill(120105, 3); }
		public static void ACActiveSkill119() { BossSkill(120105, 4); }
		public static void ACActiveSkill120() { BossSkill(120105, 5); }
		public static void ACActiveSkill121() { BossSkill(120106, 0); }
		public static void ACActiveSkill122() { BossSkill(120106, 1); }
		public static void ACActiveSkill123() { BossSkill(120106, 2); }
		public static void ACActiveSkill124() { BossSkill(120106, 3); }
		public static void ACActiveSkill125() { BossSkill(120106, 4); }
		public static void ACActiveSkill126() { BossSkill(120106, 5); }
		public static void ACActiveSkill127() { BossSkill(120107, 0); }
		public static void ACActiveSkill128() { BossSkill(120107, 1); }
		public static void ACActiveSkill129() { BossSkill(120107, 2); }
		public static void ACActiveSkill130() { BossSkill(120107, 3); }
		public static void ACActiveSkill131() { BossSkill(120107, 4); }
		public static void ACActiveSkill132() { BossSkill(120107, 5); }
		public static void ACActiveSkill133() { BossSkill(120204, 0); }
		public static void ACActiveSkill134() { BossSkill(120204, 1); }
		public static void ACActiveSkill135() { BossSkill(120204, 2); }
		public static void ACActiveSkill136() { BossSkill(120204, 3); }
		public static void ACActiveSkill137() { BossSkill(120204, 4); }
		public static void ACActiveSkill138() { BossSkill(120204, 5); }
		public static void ACActiveSkill139() { BossSkill(120205, 0); }
		public static void ACActiveSkill140() { BossSkill(120205, 1); }
		public static void ACActiveSkill141() { BossSkill(120205, 2); }
		/// <summary>
		/// Index 146, the worked result of GetActionIdOfSkillId_Lv(120205, 3).
		/// </summary>
		public static void ACActiveSkill142() { BossSkill(120205, 3); }
		public static void ACActiveSkill143() { BossSkill(120205, 4); }
		public static void ACActiveSkill144() { BossSkill(120205, 5); }
		public static void ACActiveSkill145() { BossSkill(120206, 0); }
		public static void ACActiveSkill146() { BossSkill(120206, 1); }
		public static void ACActiveSkill147() { BossSkill(120206, 2); }
		public static void ACActiveSkill148() { BossSkill(120206, 3); }
		public static void ACActiveSkill149() { BossSkill(120206, 4); }
		public static void ACActiveSkill150() { BossSkill(120206, 5); }
		public static void ACActiveSkill151() { BossSkill(120207, 0); }
		public static void ACActiveSkill152() { BossSkill(120207, 1); }
		public static void ACActiveSkill153() { BossSkill(120207, 2); }
		public static void ACActiveSkill154() { BossSkill(120207, 3); }
		public static void ACActiveSkill155() { BossSkill(120207, 4); }
		public static void ACActiveSkill156() { BossSkill(120207, 5); }
		public static void ACActiveSkill157() { BossSkill(120304, 0); }
		public static void ACActiveSkill158() { BossSkill(120304, 1); }
		public static void ACActiveSkill159() { BossSkill(120304, 2); }
		public static void ACActiveSkill160() { BossSkill(120304, 3); }
		public static void ACActiveSkill161() { BossSkill(120304, 4); }
		public static void ACActiveSkill162() { BossSkill(120304, 5); }
		public static void ACActiveSkill163() { BossSkill(120305, 0); }
		public static void ACActiveSkill164() { BossSkill(120305, 1); }
		public static void ACActiveSkill165() { BossSkill(120305, 2); }
		public static void ACActiveSkill166() { BossSkill(120305, 3); }
		public static void ACActiveSkill167() { BossSkill(120305, 4); }
		public static void ACActiveSkill168() { BossSkill(120305, 5); }
		public static void ACActiveSkill169() { BossSkill(120306, 0); }
		public static void ACActiveSkill170() { BossSkill(120306, 1); }
		public static void ACActiveSkill171() { BossSkill(120306, 2); }
		public static void ACActiveSkill172() { BossSkill(120306, 3); }
		public static void ACActiveSkill173() { BossSkill(120306, 4); }
		public static void ACActiveSkill174() { BossSkill(120306, 5); }
		public static void ACActiveSkill175() { BossSkill(120307, 0); }
		public static void ACActiveSkill176() { BossSkill(120307, 1); }
		public static void ACActiveSkill177() { BossSkill(120307, 2); }
		public static void ACActiveSkill178() { BossSkill(120307, 3); }
		public static void ACActiveSkill179() { BossSkill(120307, 4); }
		public static void ACActiveSkill180() { BossSkill(120307, 5); }
		/// <summary>
		/// Offset 30 gives index 5 + 180 = 185 = 181 + 4, key "120404_0".
		/// </summary>
		public static void ACActiveSkill181() { BossSkill(120404, 0); }
		public static void ACActiveSkill182() { BossSkill(120404, 1); }
		public static void ACActiveSkill183() { BossSkill(120404, 2); }
		public static void ACActiveSkill184() { BossSkill(120404, 3); }
		public static void ACActiveSkill185() { BossSkill(120404, 4); }
		public static void ACActiveSkill186() { BossSkill(120404, 5); }
		public static void ACActiveSkill187() { BossSkill(120405, 0); }
		public static void ACActiveSkill188() { BossSkill(120405, 1); }
		public static void ACActiveSkill189() { BossSkill(120405, 2); }
		public static void ACActiveSkill190() { BossSkill(120405, 3); }
		public static void ACActiveSkill191() { BossSkill(120405, 4); }
		public static void ACActiveSkill192() { BossSkill(120405, 5); }
		public static void ACActiveSkill193() { BossSkill(120406, 0); }
		public static void ACActiveSkill194() { BossSkill(120406, 1); }
		public static void ACActiveSkill195() { BossSkill(120406, 2); }
		public static void ACActiveSkill196() { BossSkill(120406, 3); }
		public static void ACActiveSkill197() { BossSkill(120406, 4); }
		public static void ACActiveSkill198() { BossSkill(120406, 5); }
		public static void ACActiveSkill199() { BossSkill(120407, 0); }
		public static void ACActiveSkill200() { BossSkill(120407, 1); }
		public static void ACActiveSkill201() { BossSkill(120407, 2); }
		public static void ACActiveSkill202() { BossSkill(120407, 3); }
		public static void ACActiveSkill203() { BossSkill(120407, 4); }
		public static void ACActiveSkill204() { BossSkill(120407, 5); }
		public static void ACActiveSkill205() { BossSkill(120504, 0); }
		public static void ACActiveSkill206() { BossSkill(120504, 1); }
		public static void ACActiveSkill207() { BossSkill(120504, 2); }
		public static void ACActiveSkill208() { BossSkill(120504, 3); }
		public static void ACActiveSkill209() { BossSkill(120504, 4); }
		public static void ACActiveSkill210() { BossSkill(120504, 5); }
		public static void ACActiveSkill211() { BossSkill(120505, 0); }
		public static void ACActiveSkill212() { BossSkill(120505, 1); }
		public static void ACActiveSkill213() { BossSkill(120505, 2); }
		public static void ACActiveSkill214() { BossSkill(120505, 3); }
		public static void ACActiveSkill215() { BossSkill(120505, 4); }
		public static void ACActiveSkill216() { BossSkill(120505, 5); }
		public static void ACActiveSkill217() { BossSkill(120506, 0); }
		public static void ACActiveSkill218() { BossSkill(120506, 1); }
		public static void ACActiveSkill219() { BossSkill(120506, 2); }
		public static void ACActiveSkill220() { BossSkill(120506, 3); }
		public static void ACActiveSkill221() { BossSkill(120506, 4); }
		public static void ACActiveSkill222() { BossSkill(120506, 5); }
		public static void ACActiveSkill223() { BossSkill(120507, 0); }
		public static void ACActiveSkill224() { BossSkill(120507, 1); }
		public static void ACActiveSkill225() { BossSkill(120507, 2); }
		public static void ACActiveSkill226() { BossSkill(120507, 3); }
		public static void ACActiveSkill227() { BossSkill(120507, 4); }
		public static void ACActiveSkill228() { BossSkill(120507, 5); }
		/// <summary>
		/// Offset 38 gives index 5 + 228 = 233 = 229 + 4, key "120604_0".
		/// </summary>
		public static void ACActiveSkill229() { BossSkill(120604, 0); }
		public static void ACActiveSkill230() { BossSkill(120604, 1); }
		public static void ACActiveSkill231() { BossSkill(120604, 2); }
		public static void ACActiveSkill232() { BossSkill(120604, 3); }
		public static void ACActiveSkill233() { BossSkill(120604, 4); }
		public static void ACActiveSkill234() { BossSkill(120604, 5); }
		public static void ACActiveSkill235() { BossSkill(120605, 0); }
		public static void ACActiveSkill236() { BossSkill(120605, 1); }
		public static void ACActiveSkill237() { BossSkill(120605, 2); }
		public static void ACActiveSkill238() { BossSkill(120605, 3); }
		public static void ACActiveSkill239() { BossSkill(120605, 4); }
		public static void ACActiveSkill240() { BossSkill(120605, 5); }
		public static void ACActiveSkill241() { BossSkill(120606, 0); }
		public static void ACActiveSkill242() { BossSkill(120606, 1); }
		public static void ACActiveSkill243() { BossSkill(120606, 2); }
		public static void ACActiveSkill244() { BossSkill(120606, 3); }
		public static void ACActiveSkill245() { BossSkill(120606, 4); }
		public static void ACActiveSkill246() { BossSkill(120606, 5); }
		public static void ACActiveSkill247() { BossSkill(120607, 0); }
		public static void ACActiveSkill248() { BossSkill(120607, 1); }
		public static void ACActiveSkill249() { BossSkill(120607, 2); }
		public static void ACActiveSkill250() { BossSkill(120607, 3); }
		public static void ACActiveSkill251() { BossSkill(120607, 4); }
		public static void ACActiveSkill252() { BossSkill(120607, 5); }
		/// <summary>
		/// First id of the last group of 24: offset 42, index 5 + 252 = 257 = 253 + 4, key
		/// "130108_0".
		/// </summary>
		public static void ACActiveSkill253() { BossSkill(130108, 0); }
		public static void ACActiveSkill254() { BossSkill(130108, 1); }
		public static void ACActiveSkill255() { BossSkill(130108, 2); }
		public static void ACActiveSkill256() { BossSkill(130108, 3); }
		public static void ACActiveSkill257() { BossSkill(130108, 4); }
		public static void ACActiveSkill258() { BossSkill(130108, 5); }
		public static void ACActiveSkill259() { BossSkill(130109, 0); }
		public static void ACActiveSkill260() { BossSkill(130109, 1); }
		public static void ACActiveSkill261() { BossSkill(130109, 2); }
		public static void ACActiveSkill262() { BossSkill(130109, 3); }
		public static void ACActiveSkill263() { BossSkill(130109, 4); }
		public static void ACActiveSkill264() { BossSkill(130109, 5); }
		public static void ACActiveSkill265() { BossSkill(130110, 0); }
		public static void ACActiveSkill266() { BossSkill(130110, 1); }
		public static void ACActiveSkill267() { BossSkill(130110, 2); }
		public static void ACActiveSkill268() { BossSkill(130110, 3); }
		public static void ACActiveSkill269() { BossSkill(130110, 4); }
		public static void ACActiveSkill270() { BossSkill(130110, 5); }
		public static void ACActiveSkill271() { BossSkill(130111, 0); }
		public static void ACActiveSkill272() { BossSkill(130111, 1); }
		public static void ACActiveSkill273() { BossSkill(130111, 2); }
		public static void ACActiveSkill274() { BossSkill(130111, 3); }
		public static void ACActiveSkill275() { BossSkill(130111, 4); }
		public static void ACActiveSkill276() { BossSkill(130111, 5); }
		public static void ACActiveSkill277() { BossSkill(130208, 0); }
		public static void ACActiveSkill278() { BossSkill(130208, 1); }
		public static void ACActiveSkill279() { BossSkill(130208, 2); }
		public static void ACActiveSkill280() { BossSkill(130208, 3); }
		public static void ACActiveSkill281() { BossSkill(130208, 4); }
		public static void ACActiveSkill282() { BossSkill(130208, 5); }
		public static void ACActiveSkill283() { BossSkill(130209, 0); }
		public static void ACActiveSkill284() { BossSkill(130209, 1); }
		public static void ACActiveSkill285() { BossSkill(130209, 2); }
		public static void ACActiveSkill286() { BossSkill(130209, 3); }
		public static void ACActiveSkill287() { BossSkill(130209, 4); }
		public static void ACActiveSkill288() { BossSkill(130209, 5); }
		public static void ACActiveSkill289() { BossSkill(130210, 0); }
		public static void ACActiveSkill290() { BossSkill(130210, 1); }
		public static void ACActiveSkill291() { BossSkill(130210, 2); }
		public static void ACActiveSkill292() { BossSkill(130210, 3); }
		public static void ACActiveSkill293() { BossSkill(130210, 4); }
		public static void ACActiveSkill294() { BossSkill(130210, 5); }
		public static void ACActiveSkill295() { BossSkill(130211, 0); }
		public static void ACActiveSkill296() { BossSkill(130211, 1); }
		public static void ACActiveSkill297() { BossSkill(130211, 2); }
		public static void ACActiveSkill298() { BossSkill(130211, 3); }
		public static void ACActiveSkill299() { BossSkill(130211, 4); }
		public static void ACActiveSkill300() { BossSkill(130211, 5); }
		/// <summary>
		/// Offset 50 gives index 5 + 300 = 305, key "130308_0".
		/// </summary>
		public static void ACActiveSkill301() { BossSkill(130308, 0); }
		public static void ACActiveSkill302() { BossSkill(130308, 1); }
		public static void ACActiveSkill303() { BossSkill(130308, 2); }
		public static void ACActiveSkill304() { BossSkill(130308, 3); }
		public static void ACActiveSkill305() { BossSkill(130308, 4); }
		public static void ACActiveSkill306() { BossSkill(130308, 5); }
		public static void ACActiveSkill307() { BossSkill(130309, 0); }
		public static void ACActiveSkill308() { BossSkill(130309, 1); }
		public static void ACActiveSkill309() { BossSkill(130309, 2); }
		public static void ACActiveSkill310() { BossSkill(130309, 3); }
		public static void ACActiveSkill311() { BossSkill(130309, 4); }
		public static void ACActiveSkill312() { BossSkill(130309, 5); }
		public static void ACActiveSkill313() { BossSkill(130310, 0); }
		public static void ACActiveSkill314() { BossSkill(130310, 1); }
		public static void ACActiveSkill315() { BossSkill(130310, 2); }
		public static void ACActiveSkill316() { BossSkill(130310, 3); }
		public static void ACActiveSkill317() { BossSkill(130310, 4); }
		public static void ACActiveSkill318() { BossSkill(130310, 5); }
		public static void ACActiveSkill319() { BossSkill(130311, 0); }
		public static void ACActiveSkill320() { BossSkill(130311, 1); }
		public static void ACActiveSkill321() { BossSkill(130311, 2); }
		public static void ACActiveSkill322() { BossSkill(130311, 3); }
		public static void ACActiveSkill323() { BossSkill(130311, 4); }
		public static void ACActiveSkill324() { BossSkill(130311, 5); }
		public static void ACActiveSkill325() { BossSkill(130408, 0); }
		public static void ACActiveSkill326() { BossSkill(130408, 1); }
		public static void ACActiveSkill327() { BossSkill(130408, 2); }
		public static void ACActiveSkill328() { BossSkill(130408, 3); }
		public static void ACActiveSkill329() { BossSkill(130408, 4); }
		public static void ACActiveSkill330() { BossSkill(130408, 5); }
		public static void ACActiveSkill331() { BossSkill(130409, 0); }
		public static void ACActiveSkill332() { BossSkill(130409, 1); }
		public static void ACActiveSkill333() { BossSkill(130409, 2); }
		public static void ACActiveSkill334() { BossSkill(130409, 3); }
		public static void ACActiveSkill335() { BossSkill(130409, 4); }
		public static void ACActiveSkill336() { BossSkill(130409, 5); }
		public static void ACActiveSkill337() { BossSkill(130410, 0); }
		public static void ACActiveSkill338() { BossSkill(130410, 1); }
		public static void ACActiveSkill339() { BossSkill(130410, 2); }
		public static void ACActiveSkill340() { BossSkill(130410, 3); }
		public static void ACActiveSkill341() { BossSkill(130410, 4); }
		public static void ACActiveSkill342() { BossSkill(130410, 5); }
		public static void ACActiveSkill343() { BossSkill(130411, 0); }
		public static void ACActiveSkill344() { BossSkill(130411, 1); }
		public static void ACActiveSkill345() { BossSkill(130411, 2); }
		public static void ACActiveSkill346() { BossSkill(130411, 3); }
		public static void ACActiveSkill347() { BossSkill(130411, 4); }
		public static void ACActiveSkill348() { BossSkill(130411, 5); }
		/// <summary>
		/// Offset 58 gives index 5 + 348 = 353 = 349 + 4, key "130508_0".
		/// </summary>
		public static void ACActiveSkill349() { BossSkill(130508, 0); }
		public static void ACActiveSkill350() { BossSkill(130508, 1); }
		public static void ACActiveSkill351() { BossSkill(130508, 2); }
		public static void ACActiveSkill352() { BossSkill(130508, 3); }
		public static void ACActiveSkill353() { BossSkill(130508, 4); }
		public static void ACActiveSkill354() { BossSkill(130508, 5); }
		public static void ACActiveSkill355() { BossSkill(130509, 0); }
		public static void ACActiveSkill356() { BossSkill(130509, 1); }
		public static void ACActiveSkill357() { BossSkill(130509, 2); }
		public static void ACActiveSkill358() { BossSkill(130509, 3); }
		public static void ACActiveSkill359() { BossSkill(130509, 4); }
		public static void ACActiveSkill360() { BossSkill(130509, 5); }
		public static void ACActiveSkill361() { BossSkill(130510, 0); }
		public static void ACActiveSkill362() { BossSkill(130510, 1); }
		public static void ACActiveSkill363() { BossSkill(130510, 2); }
		public static void ACActiveSkill364() { BossSkill(130510, 3); }
		public static void ACActiveSkill365() { BossSkill(130510, 4); }
		public static void ACActiveSkill366() { BossSkill(130510, 5); }
		public static void ACActiveSkill367() { BossSkill(130511, 0); }
		public static void ACActiveSkill368() { BossSkill(130511, 1); }
		public static void ACActiveSkill369() { BossSkill(130511, 2); }
		public static void ACActiveSkill370() { BossSkill(130511, 3); }
		public static void ACActiveSkill371() { BossSkill(130511, 4); }
		public static void ACActiveSkill372() { BossSkill(130511, 5); }
		/// <summary>
		/// Offset 64 gives index 5 + 384 = 389, key "130608_0".
		/// </summary>
		public static void ACActiveSkill373() { BossSkill(130608, 0); }
		public static void ACActiveSkill374() { BossSkill(130608, 1); }
		public static void ACActiveSkill375() { BossSkill(130608, 2); }
		public static void ACActiveSkill376() { BossSkill(130608, 3); }
		public static void ACActiveSkill377() { BossSkill(130608, 4); }
		public static void ACActiveSkill378() { BossSkill(130608, 5); }
		public static void ACActiveSkill379() { BossSkill(130609, 0); }
		public static void ACActiveSkill380() { BossSkill(130609, 1); }
		public static void ACActiveSkill381() { BossSkill(130609, 2); }
		public static void ACActiveSkill382() { BossSkill(130609, 3); }
		public static void ACActiveSkill383() { BossSkill(130609, 4); }
		public static void ACActiveSkill384() { BossSkill(130609, 5); }
		public static void ACActiveSkill385() { BossSkill(130610, 0); }
		public static void ACActiveSkill386() { BossSkill(130610, 1); }
		public static void ACActiveSkill387() { BossSkill(130610, 2); }
		public static void ACActiveSkill388() { BossSkill(130610, 3); }
		public static void ACActiveSkill389() { BossSkill(130610, 4); }
		public static void ACActiveSkill390() { BossSkill(130610, 5); }
		/// <summary>
		/// Start of the 66th and last id's block: index 5 + 6*65 = 395, key "130611_0".
		/// </summary>
		public static void ACActiveSkill391() { BossSkill(130611, 0); }
		public static void ACActiveSkill392() { BossSkill(130611, 1); }
		public static void ACActiveSkill393() { BossSkill(130611, 2); }
		public static void ACActiveSkill394() { BossSkill(130611, 3); }
		public static void ACActiveSkill395() { BossSkill(130611, 4); }
		/// <summary>
		/// Final entry at index 400, key "130611_5". Get(401) and beyond return null.
		/// </summary>
		public static void ACActiveSkill396() { BossSkill(130611, 5); }

    }
}
