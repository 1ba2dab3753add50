// Stands in for NGUI's UILabel: a widget that keeps the text it is given.
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Overflow
	{
		ShrinkContent,
		ClampContent,
		ResizeFreely,
		ResizeHeight,
	}

	[SerializeField] string mText = "";

	public Overflow overflowMethod = Overflow.ShrinkContent;

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}
}
