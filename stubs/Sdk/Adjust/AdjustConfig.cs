// Stand-in for the Adjust SDK's AdjustConfig: the settings given to Adjust.start.
namespace com.adjust.sdk
{
	public class AdjustConfig
	{
		public string appToken { get; private set; }
		public AdjustEnvironment environment { get; private set; }
		public AdjustLogLevel logLevel { get; private set; }
		public bool eventBufferingEnabled { get; private set; }

		public AdjustConfig(string appToken, AdjustEnvironment environment)
		{
			this.appToken = appToken;
			this.environment = environment;
		}

		public void setLogLevel(AdjustLogLevel logLevel)
		{
			this.logLevel = logLevel;
		}

		public void setEventBufferingEnabled(bool eventBufferingEnabled)
		{
			this.eventBufferingEnabled = eventBufferingEnabled;
		}
	}
}
