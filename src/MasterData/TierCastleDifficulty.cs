/*
 * Maps one tier to six unsigned grade point values, with no behavior.
 */
using System;

/// <summary>装備の階層ごとのグレードポイント</summary>
[Serializable]
public class TierCastleDifficulty
{
	public int tier;
	public uint wpn_gp;
	public uint hlm_gp;
	public uint bda_gp;
	public uint glv_gp;
	public uint bts_gp;
	public uint acs_gp;
}
