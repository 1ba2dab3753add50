// Stand-in for the Adjust SDK's AdjustAttribution: the attribution fields the game logs.
namespace com.adjust.sdk
{
	public class AdjustAttribution
	{
		public string trackerName;
		public string trackerToken;
		public string network;
		public string campaign;
		public string adgroup;
		public string creative;
	}
}
