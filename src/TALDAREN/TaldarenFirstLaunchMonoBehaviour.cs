/*
 * Component whose Awake is empty, so it runs no code at launch.
 */
using UnityEngine;

namespace TALDAREN
{
public class TaldarenFirstLaunchMonoBehaviour : MonoBehaviour
{
	void Awake()
	{
	}
}
}
