// Stands in for Photon's SupportLogging: the PUN log helper that SupportLogger attaches; there is no traffic to log here.
using UnityEngine;

public class SupportLogging : MonoBehaviour
{
	public bool LogTrafficStats;
}
