/*
 * Enables the button only while GameController's inventoryItemNum is zero, checked each frame; a
 * click applies object edit mode.
 */
using UnityEngine;
using TALDAREN;

[RequireComponent(typeof(UIButton))]
public class ObjectEditMode_ApplyButton : MonoBehaviour
{
	private UIButton	uiButton;

	void Start ()
	{
		uiButton = GetComponent<UIButton>();
	}

	void Update ()
	{
		uiButton.isEnabled = SingletonMonoBehaviour<GameController>.instance.inventoryItemNum == 0;
	}

	void OnClick ()
	{
		SingletonMonoBehaviour<GameController>.instance.ApplyObjectEditMode();
	}
}
