/*
 * A click either starts the assigned effect or, once that effect has started, ends the result
 * directly.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// リザルトの終了ボタン。押すと終了演出を流し、演出中にもう一度押すと演出を待たずに終了する
/// </summary>
public class ResultEndButton_Controller : MonoBehaviour
{
	/// <summary>押した時に流す終了演出 (最後に終了処理を呼ぶ)</summary>
	public IEnumerator effectCoroutine;

	/// <summary>終了処理</summary>
	public Action endResult;

	/// <summary>流し始めた演出</summary>
	private IEnumerator startedCoroutine;

	void OnClick()
	{
		// The check compares instances: a started enumerator is never started again, so later
		// clicks go to endResult, and assigning a new one re-arms the button.
		if (effectCoroutine != null && effectCoroutine != startedCoroutine)
		{
			startedCoroutine = effectCoroutine;
			StartCoroutine(effectCoroutine);
		}
		else if (endResult != null)
		{
			endResult();
		}
	}
}
