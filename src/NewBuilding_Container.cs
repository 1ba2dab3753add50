/*
 * Hands this object to NewBuildingController as its page container during Awake.
 */
using UnityEngine;

using TALDAREN;

public class NewBuilding_Container : PageContainerBehaviour
{
	#region events
	void Awake()
	{
		NewBuildingController.instance.pageContainer = gameObject;
	}
	#endregion	
}
