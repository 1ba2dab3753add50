/*
 * Holds a percentage chance that subclasses test with hitProbability.
 */
using UnityEngine;

namespace EnemyAI
{
	public class Probability
	{
		private int probability;

		public Probability(int probability)
		{
			this.probability = probability;
		}

		/// <summary>
		/// Random.Range with ints returns 0 to 99, so 30 hits on rolls 0 to 29, 100 always hits and
		/// 0 never does.
		/// </summary>
		protected bool hitProbability()
		{
			return probability > Random.Range(0, 100);
		}

		public void Debug_SetProbability(int probability)
		{
			this.probability = probability;
		}
	}
}
