/*
 * Holds one battle material as an id, an is_get flag and a drop_type.
 */
using UnityEngine;

namespace GameServer.Protocol
{
[System.Serializable]
public class BattleMaterial
{
	public uint	id;
	public bool	is_get;
	public uint drop_type;

	/// <summary>
	/// Declaring this constructor removes the implicit parameterless one, so any code that creates
	/// a BattleMaterial must pass all three values.
	/// </summary>
	public BattleMaterial(uint id, bool is_get, uint drop_type)
	{
		this.id = id;
		this.is_get = is_get;
		this.drop_type = drop_type;
	}
}
}
