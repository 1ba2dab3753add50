// Stands in for Photon PUN's Room, the room this client is in, with its shared properties.
using ExitGames.Client.Photon;

public class Room : RoomInfo
{
	private readonly Hashtable properties = new Hashtable();

	public Room(string roomName) : base(roomName)
	{
	}

	public Hashtable customProperties
	{
		get { return this.properties; }
	}

	/// <summary>
	/// Sets the given properties (a null value removes its key), only if every expected value is the current one.
	/// </summary>
	public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues, bool webForward)
	{
		if (expectedValues != null)
		{
			foreach (object key in expectedValues.Keys)
			{
				if (!object.Equals(this.properties[key], expectedValues[key]))
				{
					return;
				}
			}
		}
		PhotonPlayer.MergeProperties(this.properties, propertiesToSet);
	}
}
