/*
 * Request has no fields; response is a RAID_BOSS_INFO through inheritance.
 */
namespace GameServer.Protocol {
	public class RaidsCreateBoss {
		public class Request {
			
		}
		
		public class Response : RAID_BOSS_INFO {
		}
	}
}
