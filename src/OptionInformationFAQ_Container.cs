/*
 * Registers its own GameObject as the FAQ controller's page container on Awake.
 */
using UnityEngine;

public class OptionInformationFAQ_Container : PageContainerBehaviour
{
	void Awake ()
	{
		OptionInformationFAQController.instance.pageContainer = gameObject;
	}
}
