// Stands in for Photon PUN's PhotonMessageInfo, what a receiver learns about a message.
public struct PhotonMessageInfo
{
	private readonly int serverTimestamp;

	/// <summary>Server time of sending, in seconds.</summary>
	public double timestamp
	{
		get { return (uint)this.serverTimestamp / 1000.0; }
	}
}
