// Stands in for Photon PUN's PhotonView, the network identity of an object (view id, owner) and its RPCs.
using System.Collections.Generic;
using UnityEngine;

public class PhotonView : UnityEngine.MonoBehaviour
{
	/// <summary>View ids per owner: a view id is owner actor number * MaxViewIds + a number below MaxViewIds.</summary>
	internal const int MaxViewIds = 1000;

	private static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();

	private int viewIdField;

	public Component observed;

	public object[] instantiationData { get; set; }

	public int prefix;

	public int viewID
	{
		get { return this.viewIdField; }
		set
		{
			PhotonView registered;
			if (views.TryGetValue(this.viewIdField, out registered) && object.ReferenceEquals(registered, this))
			{
				views.Remove(this.viewIdField);
			}
			this.viewIdField = value;
			if (value != 0)
			{
				views[value] = this;
			}
		}
	}

	/// <summary>The player whose actor number the view id holds; null for a scene view or a player not in the room.</summary>
	public PhotonPlayer owner
	{
		get
		{
			int ownerId = this.viewIdField / MaxViewIds;
			foreach (PhotonPlayer player in PhotonNetwork.playerList)
			{
				if (player.ID == ownerId)
				{
					return player;
				}
			}
			return null;
		}
	}

	/// <summary>This client controls the view: it owns it, or it is the master client and no player in the room does.</summary>
	public bool isMine
	{
		get { return this.viewIdField / MaxViewIds == PhotonNetwork.player.ID || (this.owner == null && PhotonNetwork.isMasterClient); }
	}

	/// <summary>The view of that id; one not registered (the list was reset) is looked for among the active objects.</summary>
	public static PhotonView Find(int viewID)
	{
		PhotonView view;
		if (views.TryGetValue(viewID, out view) && view != null)
		{
			return view;
		}
		foreach (PhotonView found in UnityEngine.Object.FindObjectsOfType<PhotonView>())
		{
			if (found.viewIdField == viewID && viewID != 0)
			{
				views[viewID] = found;
				return found;
			}
		}
		return null;
	}

	internal static void ClearViews()
	{
		views.Clear();
	}

	/// <summary>Calls the [PunRPC] method on this view's object if the target player is this client; no other player is reached.</summary>
	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		if (targetPlayer == PhotonNetwork.player)
		{
			PhotonNetwork.ExecuteRpc(this, methodName, parameters);
		}
	}

	private void Awake()
	{
		if (this.viewIdField != 0)
		{
			views[this.viewIdField] = this;
		}
	}

	private void OnDestroy()
	{
		PhotonView registered;
		if (views.TryGetValue(this.viewIdField, out registered) && object.ReferenceEquals(registered, this))
		{
			views.Remove(this.viewIdField);
		}
	}
}
