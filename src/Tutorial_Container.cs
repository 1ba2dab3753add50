/*
 * In Awake, registers this object as the tutorial controller's page container and sets its
 * isDynamicControl flag.
 */
using UnityEngine;


public class Tutorial_Container : MonoBehaviour
{
	void Awake()
	{
		TutorialController.instance.pageContainer = gameObject;
		
		// ページの一部分を動的に変更するため変更
		TutorialController.instance.isDynamicControl = true;
	}
}
