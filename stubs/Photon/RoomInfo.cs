// Stands in for Photon PUN's RoomInfo, what the lobby tells of a room.
public class RoomInfo
{
	public RoomInfo(string roomName)
	{
		this.name = roomName;
		this.open = true;
	}

	public string name { get; private set; }

	/// <summary>An open room can be joined.</summary>
	public bool open { get; set; }
}
