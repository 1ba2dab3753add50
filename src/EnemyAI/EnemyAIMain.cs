/*
 * Wraps an ordered list of Logic objects as one enemy's AI. GrabJsonData picks the list by name
 * from EnemyAIJson, preferring a debug override name, and falls back to generated test logic when
 * nothing is found. getActionAndTarget then asks each Logic in turn for an action and a target.
 */
using System.Collections.Generic;

namespace EnemyAI
{
	public class EnemyAIMain
	{
		private List<Logic> logicPack = new List<Logic>();

		/// <summary>
		/// True only for objects built by CreateTestData.
		/// </summary>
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
		/// A debug name wins only if it resolves to a pack; otherwise the given name is used. If
		/// that also fails, including before EnemyAIJson has finished loading, test logic is
		/// returned instead of null.
		/// </summary>
		public static EnemyAIMain GrabJsonData(string enemyAIJsonName)
		{
			List<Logic> logics = null;
			string getTestAIName = EnemyAIDebugForceNameChange.getTestAIName;
			List<Logic> testLogics = null;
			if (string.IsNullOrEmpty(getTestAIName) == false)
			{
				testLogics = EnemyAIJson.getLogicPack(getTestAIName);
			}
			if (testLogics != null)
			{
				logics = testLogics;
			}
			else
			{
				logics = EnemyAIJson.getLogicPack(enemyAIJsonName);
			}
			if (logics == null)
			{
				return CreateTestData();
			}
			EnemyAIMain result = new EnemyAIMain(logics);
			result.testData = false;
			return result;
		}

		/// <summary>
		/// Builds a single Logic whose condition is OnwerNowHP_Percent with 0 and 100. It holds one
		/// basic-attack pattern on players per filter in
		/// EnemyAIDebug.testdata_targetFilterConditions, then a wait pattern on the owner with an
		/// unconditional filter. All patterns share one empty command condition list.
		/// </summary>
		public static EnemyAIMain CreateTestData()
		{
			ITargetCondate tc = TargetSelector.instance;
			List<Logic> logics = new List<Logic>();
			List<Pattern> patterns = new List<Pattern>();
			LogicCondition logicCondition = new LogicCondition(new LogicCD(LogicConditionDDB.OnwerNowHP_Percent), 0, 100);
			List<CommandCondition> commandConditions = new List<CommandCondition>();
			TargetFilterCD[] filterConditions = EnemyAIDebug.testdata_targetFilterConditions;
			for (int i = 0; i < filterConditions.Length; i++)
			{
				List<Command> attackCommands = new List<Command>();
				attackCommands.Add(new Command(ActionDDB.BasicAttack, 100));
				CommandProbability attackProbability = new CommandProbability(attackCommands, 100);
				List<TargetFilter> playerFilters = new List<TargetFilter>();
				playerFilters.Add(new TargetFilter(filterConditions[i], null, new TargetCandidate(tc.GetPlayerList)));
				patterns.Add(new Pattern(0, attackProbability, playerFilters, commandConditions));
			}
			List<Command> waitCommands = new List<Command>();
			waitCommands.Add(new Command(ActionDDB.Wait, 100));
			CommandProbability waitProbability = new CommandProbability(waitCommands, 100);
			List<TargetFilter> ownerFilters = new List<TargetFilter>();
			ownerFilters.Add(new TargetFilter(new TargetFilterCD(TargetFilterDDB.Unconditional), null, new TargetCandidate(tc.GetOwnerList)));
			patterns.Add(new Pattern(0, waitProbability, ownerFilters, commandConditions));
			logics.Add(new Logic(logicCondition, patterns));
			EnemyAIMain enemyAIMain = new EnemyAIMain(logics);
			enemyAIMain.testData = true;
			return enemyAIMain;
		}

		/// <summary>
		/// List order is priority: the first Logic that returns true supplies the result.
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

		/// <summary>
		/// logicId is a position in the list, not an id from the JSON data.
		/// </summary>
		public void Debug_SetProbability(int logicId, int commandIndex, int probability)
		{
			logicPack[logicId].Debug_SetProbability(commandIndex, probability);
		}
	}
}
