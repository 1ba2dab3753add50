using System.Collections.Generic;

namespace EnemyAI
{
	/// <summary>
	/// Holds one enemy's ordered rule sets; the first rule set that yields an action wins.
	/// </summary>
	public class EnemyAIMain
	{
		private List<Logic> logicPack = new List<Logic>();

		private bool testData;

		public bool isTestData
		{
			get
			{
				return testData;
			}
		}

		public EnemyAIMain(List<Logic> logicPack)
		{
			this.logicPack = logicPack;
		}

		/// <summary>
		/// A non-empty debug override name takes priority whenever its rule set exists; if neither
		/// name resolves, the default behaviour is used.
		/// </summary>
		public static EnemyAIMain GrabJsonData(string enemyAIJsonName)
		{
			List<Logic> list = null;
			string getTestAIName = EnemyAIDebugForceNameChange.getTestAIName;
			List<Logic> list2 = null;
			if (string.IsNullOrEmpty(getTestAIName) == false)
			{
				list2 = EnemyAIJson.getLogicPack(getTestAIName);
			}
			if (list2 != null)
			{
				list = list2;
			}
			else
			{
				list = EnemyAIJson.getLogicPack(enemyAIJsonName);
			}
			if (list == null)
			{
				return CreateTestData();
			}
			EnemyAIMain result = new EnemyAIMain(list);
			result.testData = false;
			return result;
		}

		/// <summary>
		/// Default behaviour: the condition covers HP 0 to 100 percent, there is one basic attack
		/// on players per debug filter, and waiting on the owner comes last as the fallback.
		/// </summary>
		public static EnemyAIMain CreateTestData()
		{
			ITargetCondate tc = TargetSelector.instance;
			List<Logic> list = new List<Logic>();
			List<Pattern> list2 = new List<Pattern>();
			LogicCondition logicCondition = new LogicCondition(new LogicCD(LogicConditionDDB.OnwerNowHP_Percent), 0, 100);
			List<CommandCondition> list3 = new List<CommandCondition>();
			TargetFilterCD[] array = EnemyAIDebug.testdata_targetFilterConditions;
			for (int i = 0; i < array.Length; i++)
			{
				List<Command> list4 = new List<Command>();
				list4.Add(new Command(ActionDDB.BasicAttack, 100));
				CommandProbability item = new CommandProbability(list4, 100);
				List<TargetFilter> list5 = new List<TargetFilter>();
				list5.Add(new TargetFilter(array[i], null, new TargetCandidate(tc.GetPlayerList)));
				list2.Add(new Pattern(0, item, list5, list3));
			}
			List<Command> list6 = new List<Command>();
			list6.Add(new Command(ActionDDB.Wait, 100));
			CommandProbability item2 = new CommandProbability(list6, 100);
			List<TargetFilter> list7 = new List<TargetFilter>();
			list7.Add(new TargetFilter(new TargetFilterCD(TargetFilterDDB.Unconditional), null, new TargetCandidate(tc.GetOwnerList)));
			list2.Add(new Pattern(0, item2, list7, list3));
			Logic item3 = new Logic(logicCondition, list2);
			list.Add(item3);
			EnemyAIMain enemyAIMain = new EnemyAIMain(list);
			enemyAIMain.testData = true;
			return enemyAIMain;
		}

		/// <summary>
		/// Returns false with both outputs null when no rule set produces an action.
		/// </summary>
		public bool getActionAndTarget(out Action action, out ActorCtrl target)
		{
			action = null;
			target = null;
			using (List<Logic>.Enumerator enumerator = logicPack.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Logic current = enumerator.Current;
					if (current.getActionAndTarget(out action, out target))
					{
						return true;
					}
				}
			}
			return false;
		}

		public void Debug_SetProbability(int logicId, int commandIndex, int probability)
		{
			logicPack[logicId].Debug_SetProbability(commandIndex, probability);
		}
	}
}
