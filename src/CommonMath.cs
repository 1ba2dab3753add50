/*
 * Keeps one shared instance that turns each frame's time into smoothing ratios, and adds a
 * float-to-int truncation helper.
 */
using UnityEngine;

/// 便利メソッド（計算系）
public class CommonMath : MonoBehaviour {

	public static CommonMath instance = null;

	public float slowInterpolationRatio { get; private set; }
	public float fastInterpolationRatio { get; private set; }

	void Awake()
	{
		// オブジェクトが1個以上だったら排除
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			Destroy(this);
		}
	}

	void Update ()
	{
		// At 1/30 of a second per frame, slow gives 1 − 0.75 = 0.25 and fast gives 1 − 0.5625 =
		// 0.4375.
		slowInterpolationRatio = 1 - Mathf.Pow(0.75f, 30 * Time.deltaTime);
		fastInterpolationRatio = 1 - Mathf.Pow(0.75f, 60 * Time.deltaTime);
	}
}

public static class CommonMathExtendMethods
{
	public static int ToInt( this float value )
	{
		// The cast to decimal throws for NaN or infinity, and the cast to int truncates toward
		// zero.
		return (int)(decimal)value;
	}
}
