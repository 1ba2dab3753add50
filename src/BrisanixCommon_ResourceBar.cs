/*
 * Drives a UIProgressBar from the stock and capacity of the inherited resource type, both read
 * from LogicResource. RefreshView, which the base calls on Start, passes the stock to CalcCount.
 * CalcCount either snaps the shown count to the new target and redraws, or stores the difference
 * so that Update steps the count toward the target on each frame. The bar's fill is the shown
 * count divided by the capacity read last.
 */
using UnityEngine;
using System;
using TALDAREN;
using TALDAREN.Logic;

[RequireComponent(typeof(UIProgressBar))]
public class BrisanixCommon_ResourceBar : BrisanixCommon_ResourceInfoBase
{
	private UIProgressBar compBar = null;
	private long targetCount = 0;
	private long deltaCount = 0;
	/// <summary>
	/// Starts at -1 so that the first CalcCount snaps to the stock instead of animating up from
	/// zero.
	/// </summary>
	private long currentCount = -1;
	private long currentMaxValue = -1;
	private float countSpeed = 1;
	private bool isActive = true;

	protected new void Awake()
	{
		base.Awake();
		compBar = GetComponent<UIProgressBar>();
	}




	public override void RefreshView()
	{
		this.CalcCount(LogicResource.instance.GetStock(type));
	}

	void CalcCount(long newCount)
	{
		this.targetCount = newCount;
		long capacity = LogicResource.instance.GetCapacity(type);
		if (this.currentCount == this.targetCount &&
		    currentMaxValue == capacity)
		{
			return;
		}
		if (this.currentCount < 0 ||
		    this.currentCount == this.targetCount ||
		    this.animationType == BrisanixResourceValueCounter.NoCounter)
		{
			this.currentCount = this.targetCount;
			this.currentMaxValue = capacity;
			this.UpdateBar();
		}
		else
		{
			this.deltaCount = this.targetCount - this.currentCount;
			currentMaxValue = capacity;
			this.isActive = true;
		}
	}

	void Update()
	{
		if (isActive == false) return;

		// The step is proportional to the whole delta, so with countSpeed 1 the gap closes in
		// about one second. For example, a delta of 300 at 60 fps gives 5 per frame. The clamps
		// below keep every frame moving by at least 1.
		float step = deltaCount * Time.deltaTime * countSpeed;
		if (deltaCount > 0)
		{
			if (step < 1) step = 1;
			currentCount += Convert.ToInt64(step);
			if (currentCount > targetCount)
			{
				currentCount = targetCount;
				isActive = false;
			}
		}
		else
		{
			if (step > -1) step = -1;
			currentCount += Convert.ToInt64(step);
			if (currentCount < targetCount)
			{
				currentCount = targetCount;
				isActive = false;
			}
		}

		this.UpdateBar();
	}

	void UpdateBar()
	{
		// Both values are cast to double before dividing so the ratio is not truncated. For
		// example, 250 / 1000 gives 0.25.
		compBar.value = Convert.ToSingle((double)currentCount / (double)currentMaxValue);
	}
}
