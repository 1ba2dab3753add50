// Stands in for Photon PUN's PhotonPlayer, a player of the room (offline: only this client's player).
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class PhotonPlayer
{
	private readonly Hashtable properties = new Hashtable();

	public PhotonPlayer(int actorID, string name)
	{
		this.ID = actorID;
		this.name = name;
	}

	/// <summary>Actor number in the room; -1 while outside a room.</summary>
	public int ID { get; internal set; }

	public string name { get; set; }

	public Hashtable customProperties
	{
		get { return this.properties; }
	}

	public bool isMasterClient
	{
		get { return this == PhotonNetwork.player && PhotonNetwork.isMasterClient; }
	}

	/// <summary>Sets the given properties; a null value removes its key.</summary>
	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		MergeProperties(this.properties, propertiesToSet);
	}

	internal static void MergeProperties(Hashtable target, Hashtable propertiesToSet)
	{
		if (propertiesToSet == null)
		{
			return;
		}
		foreach (object key in new List<object>(propertiesToSet.Keys))
		{
			object value = propertiesToSet[key];
			if (value == null)
			{
				target.Remove(key);
			}
			else
			{
				target[key] = value;
			}
		}
	}
}
