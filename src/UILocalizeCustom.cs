/*
 * Localizes a UILabel. Start keeps the label's first text as the key. LateUpdate translates that
 * key again when the language changes, and translates new text whenever the label no longer holds
 * the last value written.
 */
using System;
using UnityEngine;
using TALDAREN;

[ExecuteInEditMode]
[RequireComponent (typeof(UILabel))]
[AddComponentMenu("TALDAREN/UI/Localize")]
public class UILocalizeCustom : MonoBehaviour {

	private UILabel label;
	private string currentLanguage;
	private string currentText;
	private string defaultLabel;
	
	private void Awake()
	{
		label = GetComponent<UILabel>();
	}

	private void Start () {
		defaultLabel = label.text;
		currentLanguage = LocalizeManager.language;
		ChangeText();
	}
	
	private void LateUpdate () {
		
		if (currentLanguage != LocalizeManager.language)
		{
			ChangeLanguage();
		}
		
		if (currentText != label.text)
		{
			ChangeText();
		}
	}
	
	private void ChangeLanguage()
	{
		var target = LocalizeManager.Get(defaultLabel);
		label.text = target;
		currentText = target;
		currentLanguage = LocalizeManager.language;
	}
	
	private void ChangeText()
	{
		var text = label.text;
		if (!string.IsNullOrEmpty(text))
		{
			var target = LocalizeManager.Get(text);
			label.text = target;
			currentText = target;
		}
		else
		{
			// Empty text is not looked up; recording it as empty stops LateUpdate from retrying
			// each frame.
			currentText = String.Empty;
		}
	}
}
