/*
 * Empty manager type; all its members come from SingletonGameObject.
 */
using UnityEngine;

namespace TALDAREN
{
	public class GameSystemManagers : SingletonGameObject<GameSystemManagers>
	{
	}
}
