/*
 * Data asset holding a sound location, sound names and three numeric tables.
 */
using UnityEngine;

public class BrisanixSoundLoaderParam : ScriptableObject
{
	public string	soundLocation;
	public string[]	sounds;
	public uint[]	tonetable;
	public int[]	sfttable;
	public uint[]	initable;
}
