/*
 * Turns a script TextAsset into a flat list of StoryCommand objects in two passes over the same
 * text. The first pass collects group definitions into a dictionary keyed by group name; each is a
 * named block of lines with placeholder parameter names. The second pass skips those blocks and
 * parses every other line. A line naming a group is expanded into the group's commands, with the
 * caller's arguments put in place of the placeholders, and those commands may themselves be
 * groups. Any error stops loading and is returned as a ResultDetail, naming the offending line
 * where there is one.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;

public class StoryCommandGroupMeta
{
	public string cmdName;
	public string[] paramNames;
	public StoryCommand[] cmds;
}

public static class StoryCommandAnalysis
{
	#region define
	public enum Result
	{
		/// <summary>
		/// 성공
		/// </summary>
		SUCCESS							= 0,

		/// <summary>
		/// 시나리오 데이터 파싱 중 에러. 필요한 파라미터 개수가 모자람
		/// </summary>
		ERROR_COMMA_IS_NOT_ENOUGH		= 1,

		/// <summary>
		/// 시나리오 데이터 파싱 중 에러. null 참조됨.
		/// </summary>
		ERROR_NULL_REF					= 2,

		/// <summary>
		/// 시나리오 데이터 파싱 중 에러. 미정의된 cmd임.
		/// </summary>
		ERROR_NOT_FOUND_CMD				= 3,

		/// <summary>
		/// 시나리오 데이터 파싱 중 에러. 파라미터를 파싱하는 과정에서 데이터 타입 다름.
		/// </summary>
		ERROR_PARSE_ERROR_PARAM			= 4,

		/// <summary>
		/// 시나리오 데이터 파싱 중 에러. 하나의 템플릿 파일내에 겹치는 이름으로 시스템 명령어를 정의함.
		/// </summary>
		ERROR_GROUP_NAME_OVERLOAD		= 5,
	}

	public struct ResultDetail
	{
		public Result	result;
		public string	log;
	}
	#endregion

	#region public method
	/// <summary>
	/// 논리적으로 StoryCommand 를 만들어 보며 로드합니다. 이 작업에서 만들어지는 모든 오브젝트는 GC 대상이 됩니다.
	/// </summary>
	public static ResultDetail Load(TextAsset asset, out List<StoryCommand> cmds)
	{
		cmds = null;

		if(null == asset)
		{
			return new ResultDetail()
			{
				result = Result.ERROR_NULL_REF,
				log = "invalid asset",
			};
		}

		cmds = new List<StoryCommand>();
		Dictionary<string, StoryCommandGroupMeta> groupMeta = new Dictionary<string, StoryCommandGroupMeta>();
		
		using(StringReader reader = new StringReader(asset.text))
		{
			// All group definitions are collected before any line is parsed, so a group can be
			// used on a line that comes before its definition.
			Result result = CreateStoryCommandGroupMeta(reader, out groupMeta);
			switch(result)
			{
			case StoryCommandAnalysis.Result.ERROR_NOT_FOUND_CMD:
				return new ResultDetail()
				{
					result = StoryCommandAnalysis.Result.ERROR_NOT_FOUND_CMD,
					log = "invalid group command : not found command included in group command.",
				};
			case StoryCommandAnalysis.Result.ERROR_GROUP_NAME_OVERLOAD:
				return new ResultDetail()
				{
					result = StoryCommandAnalysis.Result.ERROR_GROUP_NAME_OVERLOAD,
					log = "invalid group command : same group name. dont overload name.",
				};
			}
		}

		using(StringReader reader = new StringReader(asset.text))
		{
			// Counts open group blocks so that body lines already captured by the first pass are
			// not parsed again as top-level commands.
			int groupLevel = 0;

			while(0 <= reader.Peek())
			{
				string line = reader.ReadLine();

				if(line.StartsWith(StoryCommandDefines.CMD_GROUP_END))
				{
					groupLevel--;
					continue;
				}
				else if(line.StartsWith(StoryCommandDefines.CMD_GROUP))
				{
					groupLevel++;
					continue;
				}
				else if(0 < groupLevel)
				{
					continue; //하위 명령어는 안 읽는걸로
				}


				StoryCommand[] storyCmd = null;
				Result result = CreateStoryCommand(line, groupMeta, out storyCmd);

				// Returned for lines whose first field is empty, such as a blank line ("".Split
				// gives one empty field), so those lines are skipped instead of failing the load.
				if(Result.ERROR_COMMA_IS_NOT_ENOUGH == result)
				{
					continue;
				}
				else
				{
					switch(result)
					{
					case StoryCommandAnalysis.Result.ERROR_NOT_FOUND_CMD:
						return new ResultDetail()
						{
							result = StoryCommandAnalysis.Result.ERROR_NOT_FOUND_CMD,
							log = "invalid command (not found cmd) : " + line,
						};
					case StoryCommandAnalysis.Result.ERROR_PARSE_ERROR_PARAM:
						return new ResultDetail()
						{
							result = StoryCommandAnalysis.Result.ERROR_PARSE_ERROR_PARAM,
							log = "invalid param (parse params) : " + line,
						};
					case StoryCommandAnalysis.Result.ERROR_NULL_REF:
						return new ResultDetail()
						{
							result = StoryCommandAnalysis.Result.ERROR_NULL_REF,
							log = "invalid asset : " + line
						};
					}
				}

				if(null == storyCmd || storyCmd.Length < 0)
				{
					continue;
				}

				foreach (StoryCommand cmd in storyCmd)
				{
					cmds.Add(cmd);
				}
			}
		}

		return new ResultDetail()
		{
			result = Result.SUCCESS,
			log = string.Empty,
		};
	}
	#endregion

	#region private method
	/// <summary>
	/// A group starts on a line whose first field is exactly the group marker. Field 1 gives the
	/// group name and fields 2 onward give the placeholder names. The body is read from the same
	/// reader, so this loop resumes after the block's end line.
	/// </summary>
	private static Result CreateStoryCommandGroupMeta(StringReader reader, out Dictionary<string, StoryCommandGroupMeta> group)
	{
		group = new Dictionary<string, StoryCommandGroupMeta>();

		while(0 <= reader.Peek())
		{
			var line = reader.ReadLine();
			var info = line.Split(',');					// 0 ~ 1 + ??? = cmd, groupName, paramNames

			if(info.Length < 2 ||
				string.IsNullOrEmpty(info[0]) ||
				string.IsNullOrEmpty(info[1]))
			{
				continue;
			}

			var cmd = info[0];

			if(StoryCommandDefines.CMD_GROUP != cmd)
			{
				continue;
			}

			var groupName = info[1];

			// A repeated group name fails the whole load rather than replacing the earlier
			// definition.
			if(group.ContainsKey(groupName))
			{
				return Result.ERROR_GROUP_NAME_OVERLOAD;
			}

			string[] paramNames = new string[info.Length - 2];

			for (int i = 2; i < info.Length; i++)
			{
				paramNames[i-2] = info[i];
			}

			List<StoryCommand> cmds = null;

			var result = CreateStoryCommandGroupCommandMeta(reader, out cmds);

			if(Result.SUCCESS != result)
			{
				return result;
			}

			StoryCommandGroupMeta gInfo = new StoryCommandGroupMeta();
			gInfo.cmdName = groupName;
			gInfo.paramNames = paramNames;
			gInfo.cmds = cmds.ToArray();

			group.Add(groupName, gInfo);
		}

		return Result.SUCCESS;
	}
	/// <summary>
	/// Body lines are stored unresolved with the SYSTEM_GROUP id, and their real ids are looked up
	/// only when the group is expanded in the second pass. Reaching the end of the text without an
	/// end marker still returns success.
	/// </summary>
	private static Result CreateStoryCommandGroupCommandMeta(StringReader reader, out List<StoryCommand> cmds)
	{
		cmds = new List<StoryCommand>();

		while(0 <= reader.Peek())
		{
			var line = reader.ReadLine();
			var info = line.Split(',');					// 0 ~ ??? = cmd, paramNames

			if(info.Length < 1 ||
				string.IsNullOrEmpty(info[0]))
			{
				continue;
			}

			var cmd = info[0];

			if(StoryCommandDefines.CMD_GROUP_END == cmd)
			{
				return Result.SUCCESS;
			}

			string[] param = new string[info.Length - 1];

			for (int i = 1; i < info.Length; i++)
			{
				param[i-1] = info[i];
			}

			StoryCommand newCmd = new StoryCommand();
			newCmd.id = StoryCommandDefines.Cmd.SYSTEM_GROUP;
			newCmd.cmdName = cmd;
			newCmd.param = param;

			cmds.Add(newCmd);
		}

		return Result.SUCCESS;
	}
	/// <summary>
	/// private : 최상위 인터페이스. 파일 하나의 라인 단위를 파싱
	/// </summary>
	private static Result CreateStoryCommand(string line, Dictionary<string, StoryCommandGroupMeta> group, out StoryCommand[] cmds)
	{
		cmds = null;

		var info = line.Split(',');					// 0 ~ 1 = cmd , param[0] ~ param[???]

		if(info.Length < 1 ||
			string.IsNullOrEmpty(info[0]))
		{
			return Result.ERROR_COMMA_IS_NOT_ENOUGH;
		}

		string cmd = info[0];
		string[] param = new string[info.Length - 1];

		for (int i = 1; i < info.Length; i++)
		{
			param[i-1] = info[i];
		}

		return CreateStoryCommand(cmd, param, group, out cmds);
	}
	/// <summary>
	/// private
	/// </summary>
	private static Result CreateStoryCommand(string cmdName, string[] cmdParam, Dictionary<string, StoryCommandGroupMeta> group, out StoryCommand[] cmds)
	{
		cmds = null;

		StoryCommandGroupMeta groupMeta = null;

		// Group names are checked first, so a group with the same name as a defined command takes
		// its place.
		if(null != group && group.TryGetValue(cmdName, out groupMeta) && null != groupMeta)
		{
			return CreateStoryCommandGroup(groupMeta, cmdParam, group, out cmds);
		}
		else
		{
			StoryCommand cmd = null;
			
			// False here means the name is not in CMD_LIST or the parameters were null; both cases
			// are reported as an unknown command.
			if(StoryCommandParser.CreateStoryCommand(cmdName, cmdParam, out cmd))
			{
				if(null != cmd)
				{
					cmds = new StoryCommand[]{ cmd };
				}
				else
				{
					return Result.ERROR_NOT_FOUND_CMD;
				}
			}
			else
			{
				return Result.ERROR_NOT_FOUND_CMD;
			}
		}

		return Result.SUCCESS;
	}
	/// <summary>
	/// Expands one use of a group. Each body command's parameters are copied and their placeholders
	/// replaced by the caller's arguments by position. The result is then resolved recursively, so
	/// a body line may itself call another group.
	/// </summary>
	private static Result CreateStoryCommandGroup(StoryCommandGroupMeta groupMeta, string[] cmdParams, Dictionary<string, StoryCommandGroupMeta> group, out StoryCommand[] cmds)
	{
		cmds = null;

		if(null == cmdParams)						// 파라미터가 없는건 정상 체크. 근데 groupMeta가 있다는건 그룹 시나리오이므로 파라미터가 넘어와야 함.
		{
			return Result.ERROR_NULL_REF;
		}

		if(null == groupMeta ||
			null == groupMeta.paramNames ||
			null == groupMeta.cmds)
		{
			return Result.ERROR_NULL_REF;
		}

		// Extra arguments beyond the placeholder count are accepted and ignored; too few fail.
		if(cmdParams.Length < groupMeta.paramNames.Length)
		{
			return Result.ERROR_PARSE_ERROR_PARAM;
		}

		List<StoryCommand> groupCmds = new List<StoryCommand>();

		foreach(var cmd in groupMeta.cmds)
		{
			// Cloned so that substitution does not change the stored group body, which is reused
			// for every expansion.
			var param = cmd.param.Clone() as string[];

			if(null == param)
			{
				return Result.ERROR_NULL_REF;
			}

			// parameter 치환
			for(int iParam = 0; iParam < param.Length; iParam++)
			{
				if(null == param[iParam])
				{
					continue;
				}

				for(int iGroupParam = 0; iGroupParam < groupMeta.paramNames.Length; iGroupParam++)
				{
					if(null == groupMeta.paramNames[iGroupParam])
					{
						continue;
					}

					if(param[iParam].Length != groupMeta.paramNames[iGroupParam].Length)
					{
						continue;
					}

					if(param[iParam] != groupMeta.paramNames[iGroupParam])
					{
						continue;
					}

					// Example: placeholders ["a","b"], call arguments ["10","20"] and body params
					// ["a","5"]. "a" matches index 0 and becomes "10", giving ["10","5"]. Only
					// whole-field matches are replaced.
					param[iParam] = cmdParams[iGroupParam];
				}
			}

			StoryCommand[] targetCmd = null;
			var result = CreateStoryCommand(cmd.cmdName, param, group, out targetCmd);

			// Result.SUCCESS is 0, so any other value stops the whole expansion and is passed up
			// unchanged.
			if(0 != result)		// 에러났넹?
			{
				return result;
			}

			foreach(var c in targetCmd)
			{
				groupCmds.Add(c);
			}
		}

		cmds = groupCmds.ToArray();

		return Result.SUCCESS;
	}
	#endregion
}
