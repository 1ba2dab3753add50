/*
 * Animates the number in a UILabel toward a new value by adding a fixed step each frame. A click
 * sets the value to the test field. In Slot mode, SetValue parses the current label text, picks a
 * step from the digit count of the difference, and starts UpdateValue. Normal mode changes
 * nothing.
 */
using UnityEngine;
using System.Collections;
using System;

public class SlotLabel : MonoBehaviour
{
	private UILabel label;
	public Type type;
	public int nextValue;
	public int currentValue;
	public int changeValue;
	public Sign sign;
	public float startTime;
	public int test = 100;
	public float maxDuration = 1f;

	void Awake()
	{
		label = GetComponent<UILabel>();
		// Keeps the time cap at 0.1 s or more.
		if (maxDuration < 0.1f)
		{
			maxDuration = 0.1f;
		}
	}

	IEnumerator UpdateValue()
	{
		while (currentValue != nextValue)
		{
			currentValue += changeValue;
			// Snaps to the target once it is overshot in the chosen direction or maxDuration
			// seconds have passed since SetValue, so the loop always ends.
			if (Time.time > startTime + maxDuration || sign == Sign.Plus && currentValue > nextValue ||
				sign == Sign.Minus && currentValue < nextValue)
			{
				currentValue = nextValue;
			}
			label.text = currentValue.ToString();
			yield return null;
		}
	}

	void OnClick()
	{
		this.SetValue(test);
		StartCoroutine(t(p++));
	}
	int p = 0;
	IEnumerator t(int p)
	{
		while (true)
		{
			yield return null;
		}
	}
	private void SetValue(int value)
	{
		if (type == Type.Normal)
		{
		
		}
		else
		{
			try
			{
				currentValue = int.Parse(label.text);
			}
			catch
			{
				//數字化できなかった場合は処理しない
				return;
			}
			if (currentValue == value)
			{
				return;
			}
			nextValue = value;
			//ザックリ変化量を計算（桁数ベース）
			//サボったらすごい時間かかった(1xxxx <-> 1xxxxx
			int length = Math.Abs(nextValue - currentValue).ToString().Length;
			if (length <= 3)
			{
				changeValue = 1;
			}
			else
			{
				changeValue = (int)Math.Pow(10d, length - 3);
			}
			if (nextValue >= currentValue)
			{
				sign = Sign.Plus;
			}
			else
			{
				sign = Sign.Minus;
				changeValue = -changeValue;
			}
			startTime = Time.time;
			StartCoroutine(UpdateValue());
		}
	}


	public enum Sign
	{
		Plus,
		Minus
	}
	public enum Type
	{
		Normal,
		Slot
	}
}
