using System;
using System.Collections.Generic;

namespace TALDAREN
{
	/// <summary>
	/// Enum-labelled state machine: a state change asked through nextState is applied on the next
	/// Update, which then runs the new state's function with isStateChanged set for that frame.
	/// </summary>
	public class YmFsm<T>
	{
		public delegate void StateFunction();

		private Dictionary<T, StateFunction> aState = new Dictionary<T, StateFunction>();
		private T currentStateLabel;
		private T nextStateLabel;

		public bool isStateChange { get; set; }
		public bool isStateChanged { get; set; }

		// Makes the next Update enter the requested state again even when it is the current one.
		public bool forcedStateChange { get; set; }

		public T currentState
		{
			get { return currentStateLabel; }
		}

		public T nextState
		{
			get { return nextStateLabel; }
			set
			{
				nextStateLabel = value;
				if (!EqualityComparer<T>.Default.Equals(nextStateLabel, currentStateLabel))
				{
					isStateChange = true;
				}
			}
		}

		public void RegisterState(T label, StateFunction function)
		{
			aState[label] = function;
		}

		public void Update()
		{
			if (forcedStateChange || !EqualityComparer<T>.Default.Equals(nextStateLabel, currentStateLabel))
			{
				currentStateLabel = nextStateLabel;
				forcedStateChange = false;
				isStateChange = false;
				isStateChanged = true;
			}
			else
			{
				isStateChanged = false;
			}

			StateFunction function;
			if (aState.TryGetValue(currentStateLabel, out function) && function != null)
			{
				function();
			}
		}
	}
}
