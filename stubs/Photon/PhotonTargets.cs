// Stands in for Photon PUN's PhotonTargets, the receiver groups of an RPC.
public enum PhotonTargets
{
	All,
	Others,
	MasterClient,
	AllBuffered,
	OthersBuffered
}
