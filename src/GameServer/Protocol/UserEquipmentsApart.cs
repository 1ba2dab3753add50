/*
 * Sends equipment ids as ulong; the reply lists a material_id and num for each material entry,
 * each tagged with a user_id.
 */
using UnityEngine;

namespace GameServer.Protocol
{
	public class UserEquipmentsApart
	{
		public class Request
		{
		    public ulong[]	user_equipment_ids;
		}

		public class Response
		{
		    public Materials[]	user_materials;
		}

		public class Materials
		{
		    public string	user_id;
		    public int	material_id;
		    public int	num;
		}

	}
}
