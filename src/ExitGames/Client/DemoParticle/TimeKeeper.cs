using System;

namespace ExitGames.Client.DemoParticle
{
    /// <summary>Helper class which tracks if a certain amount of time passed since the last check.</summary>
    public class TimeKeeper
    {
        /// <summary>Keeps an override state till reset, so ShouldExecute remains true until Reset() is called.</summary>
        private bool shouldExecute;

        /// <summary>Used to track when the last check was done.</summary>
        private int lastExecutionTime = Environment.TickCount;

        /// <summary>Create a time keeper with defined interval.</summary>
        /// <param name="interval">Determines how much milliseconds between ShouldExecute returning true.</param>
        public TimeKeeper(int interval)
        {
            // Enabled from the start. Timing runs from construction through the field initializer.
            IsEnabled = true;
            Interval = interval;
        }

        /// <summary>The interval between true values of ShouldExecute, in milliseconds.</summary>
        /// <remarks>No internal update of values.</remarks>
        public int Interval { get; set; }

        /// <summary>Setting this to false can be used to deactivate all checks.</summary>
        /// <remarks>
        /// ShouldExecute will return false, no matter what interval time has been reached.
        /// Use this to store the TimeKeeper but prevent it doing checks while being in that mode.
        /// </remarks>
        public bool IsEnabled { get; set; }

        /// <summary>When true, the time interval is over.</summary>
        /// <remarks>
        /// ShouldExecute remains true from the moment the interval time has been reached.
        /// Call Reset() to let it return to false and restart time measurement.
        /// 
        /// One use case is to check ShouldExecute in an Update method and only perform
        /// an expensive operation when it's true. Don't forget to Reset() in this case.
        /// 
        /// Alternatively, this property can be set to true to create an "override".
        /// Call Reset() to clear this "override" manually.
        /// </remarks>
        public bool ShouldExecute
        {
            // The subtraction stays correct when TickCount wraps past int.MaxValue. With last=1000
            // and Interval=500, this is false at 1500 and true at 1501. An Interval of 0 or less
            // makes it true after any elapsed millisecond.
            get { return this.IsEnabled && (this.shouldExecute || Environment.TickCount - this.lastExecutionTime > this.Interval); }
            // Assigning false only clears the override, so elapsed time can still make the getter
            // return true.
            set { this.shouldExecute = value; }
        }

        /// <summary>Resets the state of ShouldExecute so that it becomes false the until next interval time was reached.</summary>
        /// <remarks>Also resets the overruling value which might be set by assignments to ShouldExecute.</remarks>
        public void Reset()
        {
            this.shouldExecute = false;
            // Timing restarts from the call, not from when the interval ended, so a late Reset
            // delays the next true.
            this.lastExecutionTime = Environment.TickCount;
        }
    }
}
