// Stands in for the game's Android push registration plugin (GCM): there is no push service here, so a registration ends at once with an error.
namespace jp.elvimex.gcm
{
	public class GcmRegisterUtil
	{
		bool finished;

		public void Register(string senderID, bool unregister)
		{
			finished = true;
		}

		public bool IsFinished()
		{
			return finished;
		}

		public string GetError()
		{
			return "SERVICE_NOT_AVAILABLE";
		}

		public string GetRegisterID()
		{
			return string.Empty;
		}

		public void CancelNotification()
		{
		}
	}
}
