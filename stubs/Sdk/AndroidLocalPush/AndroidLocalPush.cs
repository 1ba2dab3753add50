// Stand-in for the Android local-push plug-in: keeps the scheduled notifications by id (nothing is shown).
using System;
using System.Collections.Generic;

public class AndroidLocalPush
{
	public struct Notification
	{
		public string message;
		public DateTime at;
	}

	public readonly Dictionary<int, Notification> scheduled = new Dictionary<int, Notification>();

	public void Send(int id, string message, DateTime at)
	{
		scheduled[id] = new Notification { message = message, at = at };
	}

	public void Cancel(int id)
	{
		scheduled.Remove(id);
	}
}
