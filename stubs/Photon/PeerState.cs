// Stands in for Photon PUN's PeerState, the detailed connection state (the states the offline client passes through).
public enum PeerState
{
	Disconnected,
	ConnectedToMaster,
	JoinedLobby,
	Joined
}
