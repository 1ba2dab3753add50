/*
 * Hands its own GameObject to the spin controller as its page container on wake.
 */
using UnityEngine;

/// <summary>
/// Spin_Container
/// </summary>
public class Spin_Container : PageContainerBehaviour
{
	private void Awake()
	{
		TALDAREN.SingletonMonoBehaviour<SpinController>.instance.pageContainer = gameObject;
	}
}
