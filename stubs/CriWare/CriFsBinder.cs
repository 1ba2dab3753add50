// Stand-in for CRI File System's CriFsBinder: records bound CPK files by bind id (nothing is read).
using System;
using System.Collections.Generic;

public class CriFsBinder : IDisposable
{
	public enum Status
	{
		None,
		Analyze,
		Complete,
		Unbind,
		Removed,
		Invalid,
		Error,
	}

	private static readonly Dictionary<uint, string> bound = new Dictionary<uint, string>();
	private static uint nextBindId = 1;

	internal static uint Bind(string path)
	{
		uint id = nextBindId++;
		bound[id] = path;
		return id;
	}

	public static void Unbind(uint bindId)
	{
		bound.Remove(bindId);
	}

	public static Status GetStatus(uint bindId)
	{
		return bound.ContainsKey(bindId) ? Status.Complete : Status.Removed;
	}

	public void Dispose()
	{
	}
}
