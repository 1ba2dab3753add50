/*
 * Holds one script command (its resolved id, the name it was written with and its raw string
 * parameters) and the parsing around it. StoryCommandParser.CreateStoryCommand looks the name up
 * in StoryCommandDefines.CMD_LIST to build the object. CheckParamType validates the raw strings
 * against that entry's comma-separated type list. The GetParam accessors convert single parameters
 * on demand through a TryParse-style delegate.
 */
using UnityEngine;
using System;

public class StoryCommand 
{
	public StoryCommandDefines.Cmd	id;
	public string					cmdName;
	public string[]					param;		// 파라미터 개수는 템플릿이 아니라 여기서 보유. 템플릿의 타입으로 파라미터 개수 확인 및 파싱체크하려고.

	/// <summary>
	/// Never fails. A missing or empty parameter gives default(T), and an unparsable one gives
	/// whatever the parser left in its out value: "abc" read with int.TryParse yields 0.
	/// </summary>
	public T GetParam<T>(int i, StoryCommandParser.TryParser<T> tryParser) where T : struct
	{
		T? value = StoryCommandParser.TryParseParam<T>(this, i, tryParser);

		return value.HasValue ? (T)value : (T)default(T);
	}

	public string GetParam(int i)
	{
		if(null == param || param.Length <= i)
		{
			return string.Empty;
		}

		return param[i];
	}
}

public static class StoryCommandParser
{
    public delegate bool TryParser<T>(string from, out T to);

	#region public method
	public static bool CreateStoryCommand(string cmd, string[] param, out StoryCommand storyCmd)
	{
		storyCmd = null;

		StoryCommandDefines.CmdData cmdData = null;

		if(false == StoryCommandDefines.CMD_LIST.TryGetValue(cmd, out cmdData))
		{
			return false;
		}

		if(null == cmdData)
		{
			return false;
		}

		if(null == param)
		{
			return false;
		}

		storyCmd = new StoryCommand();

		storyCmd.id = cmdData.cmd;
		storyCmd.cmdName = cmd;
		storyCmd.param = param;

		return true;
	}

	public static bool CheckParamType(StoryCommand cmd)
	{
		if(null == cmd)
		{
			return false;
		}

		StoryCommandDefines.CmdData cmdData = null;

		if(false == StoryCommandDefines.CMD_LIST.TryGetValue(cmd.cmdName, out cmdData) || null == cmdData)
		{
			return false;
		}

		// Example: types "int,float" and params ["3","x"]. Index 0 parses, but index 1 fails
		// float.TryParse, so the result is false. Parameters past the listed types are not
		// examined, and "string" or unknown type names accept any value.
		string[] types = cmdData.types.Split(',');

		for(int i=0; i<types.Length; i++)
		{
			if(cmd.param.Length <= i)
			{
				return false;
			}

			#region switch
			switch(types[i])
			{
			case "string":
				break;
			case "int":
				int? pint = ParseParam<int>(cmd, i, int.TryParse);
				if(null == pint)
				{
					return false;
				} break;
			case "float":
				float? pfloat = ParseParam<float>(cmd, i, float.TryParse);
				if(null == pfloat)
				{
					return false;
				} break;
			case "bool":
				bool? pbool = ParseParam<bool>(cmd, i, bool.TryParse);
				if(null == pbool)
				{
					return false;
				} break;
			default:
				break;
			}
			#endregion
		}

		return true;
	}

	public static T? ParseParam<T>(StoryCommand cmd, int param_num, TryParser<T> tryParser) where T : struct
	{
		if(null == cmd)
		{
			return null;
		}

		if(null == cmd.param || cmd.param.Length <= param_num)
		{
			return null;
		}

		if(string.IsNullOrEmpty(cmd.param[param_num]))
		{
			return null;
		}

		T param;

		if(false == tryParser(cmd.param[param_num], out param))
		{
			return null;
		}

		return param;
	}

	/// <summary>
	/// 파라미터가 빠져도 기본값을 리턴
	/// </summary>
	public static T? TryParseParam<T>(StoryCommand cmd, int param_num, TryParser<T> tryParser) where T : struct
	{
		if(null == cmd)
		{
			return null;
		}

		if(null == cmd.param || cmd.param.Length <= param_num)
		{
			return null;
		}

		if(string.IsNullOrEmpty(cmd.param[param_num]))
		{
			return null;
		}

		T param;

		// The parser's return value is ignored, so a failed parse still returns a value: whatever
		// the parser wrote to its out argument.
		tryParser(cmd.param[param_num], out param);

		return param;
	}
	#endregion
}
