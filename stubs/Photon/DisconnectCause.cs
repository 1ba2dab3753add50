// Stands in for Photon PUN's DisconnectCause; the offline client never loses a connection, so no cause is ever given.
public enum DisconnectCause
{
}
