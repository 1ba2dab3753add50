// Stands in for Photon PUN's PhotonLogLevel, the setting for how much the client logs.
public enum PhotonLogLevel
{
	ErrorsOnly
}
