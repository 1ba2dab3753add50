/*
 * A full-screen button that makes itself NGUI's UICamera.fallThrough while enabled and restores
 * the previous receiver when disabled. All its state colours equal the default colour, so it shows
 * no press feedback. RegisterBaseButton adds a callback to its onClick and remembers a base
 * button. On each touch-up, Update also fires the callback when GUI input is enabled, no dialog is
 * active, and the selected object is either nothing or an object other than the base button that
 * lacks a working UIButton or an enabled collider. A working UIButton is enabled and has onClick
 * handlers.
 */
using UnityEngine;

public class TaldarenNguiSubFullsreenButton : UIButton {

	GameObject fallThrough;
	EventDelegate.Callback callback;
	GameObject baseBtnGo;

	protected virtual bool isGUIInputEnabled { get { return true; } }

	protected override void OnEnable()
	{
		hover = pressed = disabledColor = defaultColor;

		base.OnEnable();
		// The previous receiver is kept so that OnDisable can restore it; only one level is
		// remembered.
		fallThrough = UICamera.fallThrough;
		UICamera.fallThrough = gameObject;
	}

	protected override void OnDisable()
	{
		UICamera.fallThrough = fallThrough;
	}

	protected override void OnPress(bool isPressed)
	{
		base.OnPress(isPressed);
	}

	public void RegisterBaseButton(UIButton baseBtn, EventDelegate.Callback callback)
	{
		EventDelegate.Add(onClick, callback);
		this.callback = callback;
		baseBtnGo = baseBtn.gameObject;
	}

	protected virtual void Update()
	{
		if(null != baseBtnGo 
			&& null != callback
			&& TALDAREN.InputManager.isInstanciated
			&& TALDAREN.InputManager.instance.nativeInput.touchUp
			)
		{
			bool isUpdate = false;
			if (isGUIInputEnabled
				&& !(TALDAREN.DialogManager.isInstanciated && TALDAREN.DialogManager.instance.isActive))
			{
				if(null == UICamera.selectedObject)
				{
					isUpdate = true;
				}
				else if (UICamera.selectedObject != baseBtnGo)
				{
					UIButton selectedButton = UICamera.selectedObject.GetComponent<UIButton>();
					if (null == selectedButton)
					{
						isUpdate = true;
					}
					else if (false == selectedButton.enabled)
					{
						isUpdate = true;
					}
					else if (0 >= selectedButton.onClick.Count)
					{
						isUpdate = true;
					}
					else if (null == selectedButton.GetComponent<Collider>())
					{
						isUpdate = true;
					}
					else if (false == selectedButton.GetComponent<Collider>().enabled)
					{
						isUpdate = true;
					}
				}
			}
			if (isUpdate)
				callback();
		}
	}
}
