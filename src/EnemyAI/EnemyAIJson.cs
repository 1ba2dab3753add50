/*
 * Turns the monster AI master data into runtime objects. Load builds the command packs. The
 * CreateLogicPackFromJSONData coroutine builds named logic packs whose patterns can refer to those
 * packs by index, so Load has to run first. Both read Worker.WorkerMasterData.instance and share
 * static state, including a lazily built table of boss-usable skills per skill group. A skill
 * action resolves to an id_lv string, and level 0 expands into one entry for each existing level
 * from 1 to 5. getLogicPack serves results by name only after the coroutine has finished every
 * package.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EnemyAI
{
	public class EnemyAIJson
	{
		/// <summary>
		/// Logic packs keyed by package name, filled by the coroutine and read by getLogicPack. A
		/// name already present is skipped, so a repeated run only adds new packages.
		/// </summary>
		private static Dictionary<string, List<Logic>> logicPacks = new Dictionary<string, List<Logic>>();

		/// <summary>
		/// Command packs in master-data order; a type 2 pattern command uses its action value as an
		/// index into this array.
		/// </summary>
		private static List<Command>[] commandPackList;

		/// <summary>
		/// Backing store for actionInfoList, built on its first read.
		/// </summary>
		private static List<ActionInfo>[] _actionInfoList;

		/// <summary>
		/// Builds one command list per command pack package in package order, so indexes match
		/// commandpack_package_list. Each entry's type picks how its action is read: 0 is a basic
		/// attack, 1 a player skill or monster skill, 3 a skill group from actionInfoList. The
		/// entry's probability is stored on each Command.
		/// </summary>
		public static void Load()
		{
			List<List<Command>> commandPacks = new List<List<Command>>();
			Worker.WorkerMasterData instance = Worker.WorkerMasterData.instance;
			JSON_AIMasterData monsterAiMaster = instance.monsterAiMaster;
			JSON_CommandPackPackage[] commandpack_package_list = monsterAiMaster.commandpack_package_list;
			foreach (JSON_CommandPackPackage jSON_CommandPackPackage in commandpack_package_list)
			{
				List<Command> pack = new List<Command>();
				JSON_CommandPack[] commandpack = jSON_CommandPackPackage.commandpack;
				foreach (JSON_CommandPack jSON_CommandPack in commandpack)
				{
					Command command = null;
					List<Command> levelCommands = null;
					switch (jSON_CommandPack.type)
					{
					case 0:
						command = new Command(ActionDDB.BasicAttack, jSON_CommandPack.probability);
						break;
					case 1:
					{
						if (!(instance != null))
						{
							break;
						}
						// A non-empty result has the form id_lv; an empty one sends the action
						// down the monster-skill branch below.
						string skillId_Lv = ActionDDB.GetSkillId_Lv(jSON_CommandPack.action);
						if (skillId_Lv != string.Empty)
						{
							string[] array = skillId_Lv.Split('_');
							int skillId = int.Parse(array[0]);
							int skillLv = int.Parse(array[1]);
							// Level 0 means every level. For id 1203 with levels 1 to 3 in master
							// data, three commands are made, each with this entry's probability,
							// and missing levels are skipped.
							if (skillLv == 0)
							{
								levelCommands = new List<Command>();
								for (int j = 0; j < 5; j++)
								{
									ActiveSkillMaster activeSkill2 = instance.GetActiveSkill(skillId, j + 1);
									if (activeSkill2 != null)
									{
										levelCommands.Add(new Command(activeSkill2.skill_id, activeSkill2.skill_lv, activeSkill2.consum_mp, activeSkill2.change_status, jSON_CommandPack.probability));
									}
								}
							}
							else
							{
								ActiveSkillMaster activeSkill = instance.GetActiveSkill(skillId, skillLv);
								if (activeSkill != null)
								{
									command = new Command(activeSkill.skill_id, activeSkill.skill_lv, activeSkill.consum_mp, activeSkill.change_status, jSON_CommandPack.probability);
								}
							}
						}
						else
						{
							command = new Command(ActionDDB.Get(jSON_CommandPack.action), jSON_CommandPack.probability);
							command.useMonsterSkillNumber = jSON_CommandPack.action;
						}
						break;
					}
					case 3:
						// The action value indexes a skill group, and the command carries every
						// boss-usable skill of that group.
						command = new Command(actionInfoList[jSON_CommandPack.action], jSON_CommandPack.probability);
						break;
					}
					// An expanded level list replaces the single command, so one JSON entry can
					// add several commands to the pack.
					if (levelCommands != null)
					{
						foreach (Command item in levelCommands)
						{
							pack.Add(item);
						}
					}
					else
					{
						pack.Add(command);
					}
				}
				commandPacks.Add(pack);
			}
			// Assigned only after every package has been built.
			commandPackList = commandPacks.ToArray();
		}

		/// <summary>
		/// Set to true by the coroutine once all packages are processed; until then getLogicPack
		/// returns null for every name.
		/// </summary>
		public static bool logicPackCreateCompleted
		{
			get;
			set;
		}

		/// <summary>
		/// Returns null before loading finishes or for an unknown name. EnemyAIMain.GrabJsonData
		/// treats both cases as a reason to use its built-in test logic.
		/// </summary>
		public static List<Logic> getLogicPack(string enemyAIJSONName)
		{
			if (logicPackCreateCompleted == false)
			{
				return null;
			}
			if (logicPacks.ContainsKey(enemyAIJSONName))
			{
				return logicPacks[enemyAIJSONName];
			}
			return null;
		}

		/// <summary>
		/// Coroutine that builds one logic pack per package and yields after each one, spreading
		/// the work over frames. It reads commandPackList, so Load must have run before it.
		/// </summary>
		public static IEnumerator CreateLogicPackFromJSONData()
		{
			ITargetCondate tc = TargetSelector.instance;
			// Indexed by a filter's target value: 0 owner, 1 players, 2 fellows except the owner,
			// 3 enemies. The delegates go through TargetSelector, which forwards to whatever
			// source is set when they are called, so they can be built before battle.
			TargetCandidate[] targetCandites = new TargetCandidate[4] {
				new TargetCandidate(tc.GetOwnerList),
				new TargetCandidate(tc.GetPlayerList),
				new TargetCandidate(tc.GetFellowWithoutOwnerList),
				new TargetCandidate(tc.GetEnemyList)
			};

			foreach (JSON_LogicPackPackage item in Worker.WorkerMasterData.instance.monsterAiMaster.logicpack_package_list)
			{
				if (logicPacks.ContainsKey(item.name))
				{
					continue;
				}
				List<Logic> logicPack = new List<Logic>();
				JSON_LogicPack[] logicpack = item.logicpack;
				foreach (JSON_LogicPack jSON_LogicPack in logicpack)
				{
					JSON_LogicCondition logicCondition = jSON_LogicPack.logicCondition;
					LogicCondition logiccondition = new LogicCondition(LogicConditionDDB.Get(logicCondition.condition), logicCondition.param1, logicCondition.param2);
					// An entry without patterns is dropped along with its condition, so the pack
					// gets no Logic for it.
					if (jSON_LogicPack.pattern_list == null)
					{
						continue;
					}
					List<Pattern> patterns = new List<Pattern>();
					JSON_Pattern[] pattern_list = jSON_LogicPack.pattern_list;
					foreach (JSON_Pattern jSON_Pattern in pattern_list)
					{
						JSON_Command command = jSON_Pattern.command;
						CommandProbability commandProbability = null;
						List<CommandProbability> levelProbabilities = null;
						switch (command.type)
						{
						// Inside a pattern the command itself has probability 100, and the
						// pattern's chance comes from command.probability. The monster-skill
						// branch of type 1 and type 3 use the same layout.
						case 0:
						{
							List<Command> attackCommands = new List<Command>();
							attackCommands.Add(new Command(ActionDDB.BasicAttack, 100));
							commandProbability = new CommandProbability(attackCommands, command.probability);
							break;
						}
						case 1:
						{
							Worker.WorkerMasterData data = Worker.WorkerMasterData.instance;
							if (!(data != null))
							{
								break;
							}
							string skillId_Lv = ActionDDB.GetSkillId_Lv(command.action);
							if (skillId_Lv != string.Empty)
							{
								string[] array = skillId_Lv.Split('_');
								int id = int.Parse(array[0]);
								int skillLv = int.Parse(array[1]);
								// As in Load, level 0 yields one pattern for each existing level
								// from 1 to 5, each with the same probability, filters and
								// conditions.
								if (skillLv == 0)
								{
									levelProbabilities = new List<CommandProbability>();
									for (int j = 0; j < 5; j++)
									{
										ActiveSkillMaster activeSkill2 = data.GetActiveSkill(id, j + 1);
										if (activeSkill2 != null)
										{
											levelProbabilities.Add(new CommandProbability(activeSkill2.skill_id, activeSkill2.skill_lv, activeSkill2.consum_mp, activeSkill2.change_status, command.probability));
										}
									}
								}
								else
								{
									ActiveSkillMaster activeSkill = data.GetActiveSkill(id, skillLv);
									if (activeSkill != null)
									{
										commandProbability = new CommandProbability(activeSkill.skill_id, activeSkill.skill_lv, activeSkill.consum_mp, activeSkill.change_status, command.probability);
									}
								}
							}
							else
							{
								List<Command> monsterSkillCommands = new List<Command>();
								Command monsterSkillCommand = new Command(ActionDDB.Get(command.action), 100);
								monsterSkillCommand.useMonsterSkillNumber = command.action;
								monsterSkillCommands.Add(monsterSkillCommand);
								commandProbability = new CommandProbability(monsterSkillCommands, command.probability);
							}
							break;
						}
						case 2:
							// Reuses the command list that Load built at this index.
							commandProbability = new CommandProbability(commandPackList[command.action], command.probability);
							break;
						case 3:
						{
							List<Command> groupCommands = new List<Command>();
							groupCommands.Add(new Command(actionInfoList[command.action], 100));
							commandProbability = new CommandProbability(groupCommands, command.probability);
							break;
						}
						}
						JSON_TargetFilter targetFilter = jSON_Pattern.targetFilter;
						// Each pattern gets one target filter and exactly two command conditions.
						// All of them take their candidate list from targetCandites by target
						// index.
						TargetFilter filter = new TargetFilter(TargetFilterDDB.Get(targetFilter.condition), targetFilter.param, targetCandites[targetFilter.target]);
						List<TargetFilter> targetFilters = new List<TargetFilter>();
						targetFilters.Add(filter);
						targetFilter = jSON_Pattern.commandCondition1;
						CommandCondition commandCondition = new CommandCondition(CommandConditionDDB.Get(targetFilter.condition), targetFilter.param, targetCandites[targetFilter.target]);
						targetFilter = jSON_Pattern.commandCondition2;
						CommandCondition commandCondition2 = new CommandCondition(CommandConditionDDB.Get(targetFilter.condition), targetFilter.param, targetCandites[targetFilter.target]);
						List<CommandCondition> commandConditions = new List<CommandCondition>();
						commandConditions.Add(commandCondition);
						commandConditions.Add(commandCondition2);
						// Expanded levels share the same filter and condition lists.
						if (levelProbabilities != null)
						{
							foreach (CommandProbability levelProbability in levelProbabilities)
							{
								patterns.Add(new Pattern(jSON_Pattern.flag1, levelProbability, targetFilters, commandConditions));
							}
						}
						else
						{
							patterns.Add(new Pattern(jSON_Pattern.flag1, commandProbability, targetFilters, commandConditions));
						}
					}
					logicPack.Add(new Logic(logiccondition, patterns));
				}
				// Stored once the package is fully built; the yield then leaves the next package
				// to the next frame.
				logicPacks.Add(item.name, logicPack);
				yield return null;
			}
			// Reached only after every package, so all packs become readable through getLogicPack
			// at the same moment.
			logicPackCreateCompleted = true;
		}

		/// <summary>
		/// One list per skill group in activeSkillGroupDevide, keeping only skills flagged
		/// skill_boss_use. It is built on the first read; if master data is not loaded yet it stays
		/// null, and the build is tried again on the next read.
		/// </summary>
		private static List<ActionInfo>[] actionInfoList
		{
			get
			{
				if (_actionInfoList == null)
				{
					Worker.WorkerMasterData instance = Worker.WorkerMasterData.instance;
					if (instance != null)
					{
						ActiveSkillMaster[][] activeSkillGroupDevide = instance.activeSkillGroupDevide;
						_actionInfoList = new List<ActionInfo>[activeSkillGroupDevide.Length];
						for (int i = 0; i < activeSkillGroupDevide.Length; i++)
						{
							ActiveSkillMaster[] group = activeSkillGroupDevide[i];
							List<ActionInfo> actionInfos = new List<ActionInfo>();
							foreach (ActiveSkillMaster activeSkillMaster in group)
							{
								if (activeSkillMaster.skill_boss_use)
								{
									actionInfos.Add(new ActionInfo(activeSkillMaster.skill_id, activeSkillMaster.skill_lv, activeSkillMaster.consum_mp, activeSkillMaster.change_status));
								}
							}
							_actionInfoList[i] = actionInfos;
						}
					}
				}
				return _actionInfoList;
			}
			set
			{
				_actionInfoList = value;
			}
		}
		/// <summary>
		/// type selects how action is read, as in the switch in CreateLogicPackFromJSONData, and
		/// probability is the pattern's chance.
		/// </summary>
		public class JSON_Command{
			public int type;
			public int action;
			public int probability;
		}
		/// <summary>
		/// Used for both target filters and command conditions: condition picks the delegate, param
		/// is passed to it, and target indexes the candidate array.
		/// </summary>
		public class JSON_TargetFilter{
			public int condition;
			public int param;
			public int target;
		}
		public class JSON_Pattern{
			public int flag1;
			public JSON_Command command;
			public JSON_TargetFilter targetFilter;
			public JSON_TargetFilter commandCondition1;
			public JSON_TargetFilter commandCondition2;
		}
		public class JSON_LogicCondition{
			public int id;
			public int condition;
			public int param1;
			public int param2;
		}
		public class JSON_LogicPack{
			public JSON_LogicCondition logicCondition;
			public JSON_Pattern[] pattern_list;
		}
		public class JSON_LogicPackPackage{
			public string name;
			public JSON_LogicPack[] logicpack;
		}
		public class JSON_CommandPack{
			public int type;
			public int action;
			public int probability;
		}
		public class JSON_CommandPackPackage{
			public string name;
			public JSON_CommandPack[] commandpack;
		}
		/// <summary>
		/// Root of the AI master data, read from Worker.WorkerMasterData.instance.monsterAiMaster.
		/// </summary>
		public class JSON_AIMasterData{
			public JSON_LogicPackPackage[] logicpack_package_list;
			public JSON_CommandPackPackage[] commandpack_package_list;
		}
	}
}
