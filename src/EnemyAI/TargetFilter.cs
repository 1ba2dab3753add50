/*
 * Pairs a filter delegate and its parameter with the candidate list the filter chooses from.
 */
using System.Collections.Generic;

namespace EnemyAI
{
	public class TargetFilter
	{
		private TargetFilterCD tfcd;

		private object param;

		private TargetCandidate defaultTargetCandidate;

		public TargetCandidate targetCandidate
		{
			get;
			set;
		}

		public TargetFilter(TargetFilterCD tfcd, object param, TargetCandidate targetCandidate)
		{
			this.tfcd = tfcd;
			this.param = param;
			this.targetCandidate = targetCandidate;
			defaultTargetCandidate = targetCandidate;
		}

		/// <summary>
		/// A candidate source set from outside applies to one call only, because it is reset to the
		/// constructor's value afterwards.
		/// </summary>
		public List<ActorCtrl> getTarget()
		{
			List<ActorCtrl> result = tfcd(param, targetCandidate);
			targetCandidate = defaultTargetCandidate;
			return result;
		}
	}
}
