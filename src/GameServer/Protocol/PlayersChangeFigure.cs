/*
 * Sends new appearance values as five ints; the reply has no fields.
 */
using UnityEngine;

namespace GameServer.Protocol
{
	public class PlayersChangeFigure
	{
		public class Request
		{
		    public int	sex;
		    public int	skin_color;
		    public int	face_type;
		    public int	hair_color;
		    public int	hair_type;
		}

		public class Response
		{
		}

	}
}
