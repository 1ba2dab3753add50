/*
 * Sends computed stats for one or more deck slots, each Information naming its deck_slot_id; dps,
 * crt and eva are floats and the rest are ints.
 */
using UnityEngine;

namespace GameServer.Protocol
{
	public class UserDecksSetInformations
	{
		public class Request
		{
		    public Information[]	informations;
		}

		public class Response
		{
		}

		public class Information
		{
		    public int	deck_slot_id;
		    public float	dps;
		    public int	atk;
		    public int	def;
		    public int	atk_attr;
		    public int	def_attr;
		    public int	hp;
		    public int	mp;
		    public int	atk_attr_value;
		    public int	def_attr_value;
		    public float	crt;
		    public float	eva;
		}

	}
}
