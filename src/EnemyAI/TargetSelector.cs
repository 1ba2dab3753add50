/*
 * Lazily created singleton that forwards each candidate list request to the current targetCondate
 * and returns null while none is set. Delegates built from it read the source at call time.
 */
using System.Collections.Generic;

namespace EnemyAI
{
	public class TargetSelector : ITargetCondate
	{
		private static TargetSelector self;

		/// <summary>
		/// Can be swapped at any time, and each call uses the current value.
		/// </summary>
		public ITargetCondate targetCondate
		{
			get;
			set;
		}

		public static TargetSelector instance
		{
			get
			{
				if (self == null)
				{
					self = new TargetSelector();
				}
				return self;
			}
		}

		public List<ActorCtrl> GetPlayerList()
		{
			if (targetCondate != null)
			{
				return targetCondate.GetPlayerList();
			}
			return null;
		}

		public List<ActorCtrl> GetEnemyList()
		{
			if (targetCondate != null)
			{
				return targetCondate.GetEnemyList();
			}
			return null;
		}

		public List<ActorCtrl> GetOwnerList()
		{
			if (targetCondate != null)
			{
				return targetCondate.GetOwnerList();
			}
			return null;
		}

		public List<ActorCtrl> GetFellowWithoutOwnerList()
		{
			if (targetCondate != null)
			{
				return targetCondate.GetFellowWithoutOwnerList();
			}
			return null;
		}
	}
}
