using System;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Ties a debug page button to a value: a click passes the value to every callback.
/// </summary>
public class DebugButtomEventListener<T> : IDisposable
{
	private Button m_Button;
	private T m_Value;

	public List<Action<T>> callbacks = new List<Action<T>>();

	public DebugButtomEventListener(Button button, T value)
	{
		m_Button = button;
		m_Value = value;
		if (null != m_Button)
		{
			m_Button.onClick.AddListener(OnClick);
		}
	}

	private void OnClick()
	{
		// 列挙中に追加・削除されても良いように複製して呼ぶ.
		foreach (var callback in callbacks.ToArray())
		{
			callback(m_Value);
		}
	}

	public void Dispose()
	{
		if (null != m_Button)
		{
			m_Button.onClick.RemoveListener(OnClick);
			m_Button = null;
		}
		callbacks.Clear();
	}
}
