using System;
using System.Collections.Generic;
using UnityEngine;
using TALDAREN;
using TALDAREN.Logic;

/// <summary>
/// Fills the upgrade dialog container: title and stat rows (base), upgrade time, start button
/// with cost and stock, the condition line, and the row of icons for what the next level unlocks.
/// </summary>
public class DefenceUpgradeDialogContainerHelper : DefenceDialogContainerHelperBase
{
	public class ItemIconDesc
	{
		public UIAtlas atlas;
		public string spriteName;
		public string text;
		public ItemIconDesc(UIAtlas atlas, string spriteName, string text)
		{
			this.atlas = atlas;
			this.spriteName = spriteName;
			this.text = text;
		}
	}
	private const string CONDITION_KEY = "Defenses_UpGrade_{0:000}_{1:000}";
	private UILabel compUpgradeTimeTextLabel;
	private UILabel compUpgradeTimeLabel;
	private UILabel compCostLabel;
	private UISprite compCostSprite;
	private UILabel compConditionLabel;
	private Transform compItemIconRoot;
	private GameObject itemIconPrefab;
	private List<GameObject> itemIcons = new List<GameObject>();

	public DefenceUpgradeDialogContainerHelper(GameObject go, string headerText) : base(go, headerText)
	{
		this.compUpgradeTimeTextLabel = Utility.GetComponentDeep<UILabel>(go, "UpgradeTimeTextLabel");
		this.compUpgradeTimeLabel = Utility.GetComponentDeep<UILabel>(go, "UpgradeTimeLabel");
		this.compCostLabel = Utility.GetComponentDeep<UILabel>(go, "CostLabel");
		this.compCostSprite = Utility.GetComponentDeep<UISprite>(go, "CostSprite");
		this.compConditionLabel = Utility.GetComponentDeep<UILabel>(go, "ConditionLabel");
		GameObject root = Utility.FindChild(go, "ItemIconRoot");
		this.compItemIconRoot = (null == root) ? go.transform : root.transform;
		this.itemIconPrefab = (Resources.Load("Prefabs/Dialog/DefenceInfoIcon") as GameObject);
	}

	public new void SetParameters(params DefenceDialogContainerHelperBase.ParameterDesc[] descs)
	{
		base.SetParameters(descs);
	}

	public void SetUpgradeTime(string title, string time)
	{
		if (null != this.compUpgradeTimeTextLabel)
		{
			this.compUpgradeTimeTextLabel.text = title;
		}
		if (null != this.compUpgradeTimeLabel)
		{
			this.compUpgradeTimeLabel.text = time;
		}
	}

	/// <summary>
	/// Shows the cost on the start button with the icon of its resource; the cost turns red when the
	/// stock does not cover it. The button itself reports "StartButton" through the dialog.
	/// </summary>
	public void SetStartButton(ResourceType type, int cost, long stock, LogicUnit unit)
	{
		if (null != this.compCostLabel)
		{
			this.compCostLabel.text = cost.ToString();
			this.compCostLabel.color = (stock < cost) ? Color.red : Color.white;
		}
		if (null != this.compCostSprite)
		{
			this.compCostSprite.spriteName = Singleton<LogicResource>.instance.GetResourceSpriteName((int)type);
		}
	}

	/// <summary>
	/// Shows the row's condition text only while the unit waits for a higher base level.
	/// </summary>
	public void SetConditionText(LogicUnit unit, int layoutType, int row)
	{
		if (null == this.compConditionLabel)
		{
			return;
		}
		if (unit == null || unit.CanUpgradeUnit() != CostActionCheckResult.NotEnoughTownhallLv)
		{
			this.compConditionLabel.gameObject.SetActive(false);
			return;
		}
		this.compConditionLabel.gameObject.SetActive(true);
		this.compConditionLabel.text = LocalizeManager.Get(string.Format(CONDITION_KEY, layoutType, row), BrisanixHelper.GetUnitTypeLocalize(100001), unit.upgradeTriggerLv);
	}

	/// <summary>
	/// The icon row is centred on the root; the step between icons is one icon width plus a gap.
	/// </summary>
	public void GetItemIconCoordinate(out Vector3 center, out Vector3 interval)
	{
		center = Vector3.zero;
		float width = 100f;
		if (null != this.itemIconPrefab)
		{
			UIWidget widget = this.itemIconPrefab.GetComponent<UIWidget>();
			if (null != widget)
			{
				width = widget.width;
			}
		}
		interval = new Vector3(width + 10f, 0f, 0f);
	}

	/// <summary>
	/// Replaces the icon row: one icon per desc, placed symmetrically around center.
	/// </summary>
	public void SetItemIcon(Vector3 center, Vector3 interval, ItemIconDesc[] descs)
	{
		foreach (GameObject icon in this.itemIcons)
		{
			UnityEngine.Object.Destroy(icon);
		}
		this.itemIcons.Clear();
		if (descs == null || null == this.itemIconPrefab)
		{
			return;
		}
		float offset = (descs.Length - 1) * 0.5f;
		for (int i = 0; i < descs.Length; i++)
		{
			GameObject icon = UnityEngine.Object.Instantiate<GameObject>(this.itemIconPrefab);
			NGUIBridge.ChangeParent(this.compItemIconRoot.gameObject, icon);
			icon.transform.localPosition = center + interval * (i - offset);
			UISprite sprite = Utility.GetComponentDeep<UISprite>(icon, "IconSprite");
			if (null != sprite)
			{
				if (null != descs[i].atlas)
				{
					sprite.atlas = descs[i].atlas;
				}
				sprite.spriteName = descs[i].spriteName;
			}
			UILabel label = Utility.GetComponentDeep<UILabel>(icon, "IconLabel");
			if (null != label)
			{
				label.text = descs[i].text;
			}
			this.itemIcons.Add(icon);
		}
	}
}
