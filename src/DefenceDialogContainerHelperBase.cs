/*
 * Wraps the widgets of a defence dialog container. The constructor finds the header, icon, four
 * parameter rows and the message window by name under the given object, hides most of them, and
 * anchors the object to its parent. Callers then fill it through SetTargetIconSprite,
 * SetParameters or SetParameter, and SetWindowOneMessage or SetMessage, each showing only what it
 * sets. ParameterDesc carries one row, and SetSliderSprite turns its values and colours into fill
 * amounts and sprite names.
 */
using UnityEngine;
using TALDAREN;

public class DefenceDialogContainerHelperBase
{
	/// <summary>
	/// One parameter row: title and point text, a before and an after value measured against
	/// maxValue, and a slider colour for each value.
	/// </summary>
	public class ParameterDesc
	{
		public enum SliderColor
		{
			RED,
			GREEN,
			BLUE
		}
		public string titleLabel;
		public string pointLabel;
		public float beforeValue;
		public float afterValue;
		public float maxValue;
		public DefenceDialogContainerHelperBase.ParameterDesc.SliderColor beforeColor;
		public DefenceDialogContainerHelperBase.ParameterDesc.SliderColor afterColor;
		public ParameterDesc(string title, string point, float beforeValue, DefenceDialogContainerHelperBase.ParameterDesc.SliderColor beforeColor, float afterValue, DefenceDialogContainerHelperBase.ParameterDesc.SliderColor afterColor, float maxValue)
		{
			this.titleLabel = title;
			this.pointLabel = point;
			this.beforeValue = beforeValue;
			this.beforeColor = beforeColor;
			this.afterValue = afterValue;
			this.afterColor = afterColor;
			this.maxValue = maxValue;
		}
		/// <summary>
		/// The two-value form defaults the before colour to GREEN and the after colour to BLUE.
		/// </summary>
		public ParameterDesc(string title, string point, float beforeValue, float afterValue, float maxValue) : this(title, point, beforeValue, DefenceDialogContainerHelperBase.ParameterDesc.SliderColor.GREEN, afterValue, DefenceDialogContainerHelperBase.ParameterDesc.SliderColor.BLUE, maxValue)
		{
		}
		/// <summary>
		/// Single-value forms set afterValue to 0 and maxValue to value, so the before bar fills
		/// completely: value 40 gives 40/40 = 1.
		/// </summary>
		public ParameterDesc(string title, float value, string point, DefenceDialogContainerHelperBase.ParameterDesc.SliderColor color) : this(title, point, value, color, 0f, color, value)
		{
		}
		public ParameterDesc(string title, float value, string point) : this(title, point, value, 0f, value)
		{
		}
		/// <summary>
		/// Max given separately: value 30 with max 120 gives a quarter-filled before bar and an
		/// empty after bar.
		/// </summary>
		public ParameterDesc(string title, float value, float maxvalue, string point) : this(title, point, value, 0f, maxvalue)
		{
		}
		public ParameterDesc(string title, float value, float maxValue, string point, DefenceDialogContainerHelperBase.ParameterDesc.SliderColor color) : this(title, point, value, color, 0f, color, maxValue)
		{
		}
	}
	/// <summary>
	/// The arrays below are sized with the literal 4 and the loops also count to 4, so changing the
	/// row count means changing all of them together.
	/// </summary>
	public const int ParameterNum = 4;
	protected UILabel compHeaderLabel;
	protected UISprite compShopIconSprite;
	protected UISprite compShopIconViewportSprite;
	protected UILabel[] compParameterLabels = new UILabel[4];
	protected UIProgressBar[] compParameterBarSliders = new UIProgressBar[4];
	protected UISprite[] compParameterForegroundSprites = new UISprite[4];
	protected UISprite[] compParameterMiddlegroundSprite = new UISprite[4];
	protected UILabel[] compParameterPointLabels = new UILabel[4];
	protected UISprite compWindowSprite;
	protected UILabel compWindowOneParameter;
	/// <summary>
	/// The multi-line message labels; SetMessage fills them in the order Parameter5a, 5c, 6, 7.
	/// </summary>
	protected UILabel[] compWindowParameters = new UILabel[4];
	public DefenceDialogContainerHelperBase(GameObject go, string headerText)
	{
		this.compHeaderLabel = Utility.GetComponentDeep<UILabel>(go, "HeaderLabel");
		this.compHeaderLabel.text = headerText;
		this.compShopIconSprite = Utility.GetComponentDeep<UISprite>(go, "ShopIconSprite");
		this.compShopIconSprite.cachedGameObject.SetActive(false);
		this.compShopIconViewportSprite = Utility.GetComponentDeep<UISprite>(go, "ShopIconViewportSprite");
		this.compShopIconViewportSprite.cachedGameObject.SetActive(false);
		// Per row, only the label, bar and point label are hidden here; the foreground and
		// middleground sprites stay as the prefab has them until SetSliderSprite activates them.
		for (int i = 0; i < 4; i++)
		{
			this.compParameterLabels[i] = Utility.GetComponentDeep<UILabel>(go, "Parameter" + (i + 1) + "Label");
			this.compParameterLabels[i].gameObject.SetActive(false);
			this.compParameterForegroundSprites[i] = Utility.GetComponentDeep<UISprite>(go, "Parameter" + (i + 1) + "Foreground");
			this.compParameterMiddlegroundSprite[i] = Utility.GetComponentDeep<UISprite>(go, "Parameter" + (i + 1) + "Middleground");
			this.compParameterBarSliders[i] = Utility.GetComponentDeep<UIProgressBar>(go, "Parameter" + (i + 1) + "BarSprite");
			this.compParameterBarSliders[i].gameObject.SetActive(false);
			this.compParameterPointLabels[i] = Utility.GetComponentDeep<UILabel>(go, "Parameter" + (i + 1) + "PointLabel");
			this.compParameterPointLabels[i].gameObject.SetActive(false);
		}
		this.compWindowSprite = Utility.GetComponentDeep<UISprite>(go, "Window1Sprite");
		this.compWindowSprite.gameObject.SetActive(false);
		this.compWindowOneParameter = Utility.GetComponentDeep<UILabel>(go, "Parameter5Label");
		this.compWindowParameters[0] = Utility.GetComponentDeep<UILabel>(go, "Parameter5aLabel");
		this.compWindowParameters[1] = Utility.GetComponentDeep<UILabel>(go, "Parameter5cLabel");
		this.compWindowParameters[2] = Utility.GetComponentDeep<UILabel>(go, "Parameter6Label");
		this.compWindowParameters[3] = Utility.GetComponentDeep<UILabel>(go, "Parameter7Label");
		// Anchors all four sides to the parent transform and recomputes them, so the container's
		// edges follow the parent; go needs a parent and a UIWidget for these lines to run.
		UIWidget uiwidget = go.GetComponent<UIWidget>();
		Transform parent = go.transform.parent;
		uiwidget.topAnchor.target = parent.transform;
		uiwidget.bottomAnchor.target = parent.transform;
		uiwidget.rightAnchor.target = parent.transform;
		uiwidget.leftAnchor.target = parent.transform;
		uiwidget.ResetAnchors();
		uiwidget.UpdateAnchors();
	}
	public Rect GetViewport()
	{
		UISprite uisprite = this.compShopIconViewportSprite;
		if (null == uisprite)
		{
			return new Rect(0f, 0f, 0f, 0f);
		}
		Vector3 localPosition = uisprite.cachedTransform.localPosition;
		Vector2 vector = new Vector2(0f, 0f);
		// Moves from the pivot to the sprite's centre. With pivotOffset (0,0) and width 100 the
		// centre lies 50 right of localPosition, and subtracting half the size gives back the
		// bottom-left corner for the Rect.
		vector.x = localPosition.x + (0.5f - uisprite.pivotOffset.x) * uisprite.width;
		vector.y = localPosition.y + (0.5f - uisprite.pivotOffset.y) * uisprite.height;
		float x = vector.x - uisprite.width * 0.5f;
		float y = vector.y - uisprite.height * 0.5f;
		return new Rect(x, y, (float)uisprite.width, (float)uisprite.height);
	}
	public void SetTargetIconSprite(string spriteName)
	{
		this.compShopIconSprite.spriteName = spriteName;
		// A null or empty name disables the sprite, yet its object is still activated.
		this.compShopIconSprite.enabled = !string.IsNullOrEmpty(spriteName);
		this.compShopIconSprite.cachedGameObject.SetActive(true);
	}
	public void SetTargetIconSprite(UIAtlas atlas, string spriteName)
	{
		this.compShopIconSprite.atlas = atlas;
		this.compShopIconSprite.spriteName = spriteName;
		this.compShopIconSprite.enabled = !string.IsNullOrEmpty(spriteName);
		this.compShopIconSprite.cachedGameObject.SetActive(true);
	}
	public void SetParameters(DefenceDialogContainerHelperBase.ParameterDesc[] descs)
	{
		for (int i = 0; i < 4; i++)
		{
			// Rows past the end of descs, or all four when descs is null, are hidden.
			if (descs == null || i >= descs.Length)
			{
				this.compParameterLabels[i].gameObject.SetActive(false);
				this.compParameterBarSliders[i].gameObject.SetActive(false);
				this.compParameterPointLabels[i].gameObject.SetActive(false);
			}
			else
			{
				this.SetParameter(i, descs[i]);
			}
		}
	}
	public void SetParameter(int i, DefenceDialogContainerHelperBase.ParameterDesc desc)
	{
		// A null desc hides row i.
		if (desc == null || i >= this.compParameterLabels.Length)
		{
			this.compParameterLabels[i].gameObject.SetActive(false);
			this.compParameterBarSliders[i].gameObject.SetActive(false);
			this.compParameterPointLabels[i].gameObject.SetActive(false);
		}
		else
		{
			this.compParameterLabels[i].gameObject.SetActive(true);
			this.compParameterBarSliders[i].gameObject.SetActive(true);
			this.compParameterPointLabels[i].gameObject.SetActive(true);
			this.compParameterLabels[i].text = desc.titleLabel;
			this.compParameterPointLabels[i].text = desc.pointLabel;
			// The progress bar component is disabled; what the row shows comes from the two fill
			// sprites set next.
			this.compParameterBarSliders[i].enabled = false;
			// Foreground draws beforeValue and middleground afterValue, both against maxValue.
			this.SetSliderSprite(ref this.compParameterForegroundSprites[i], desc.maxValue, desc.beforeValue, desc.beforeColor);
			this.SetSliderSprite(ref this.compParameterMiddlegroundSprite[i], desc.maxValue, desc.afterValue, desc.afterColor);
		}
	}
	public void SetWindowOneMessage(string text)
	{
		this.compWindowSprite.gameObject.SetActive(true);
		// The single-text window hides the four multi-line labels; SetMessage does the reverse.
		if (null != this.compWindowOneParameter)
		{
			this.compWindowOneParameter.text = text;
			this.compWindowOneParameter.gameObject.SetActive(true);
		}
		for (int i = 0; i < this.compWindowParameters.Length; i++)
		{
			this.compWindowParameters[i].gameObject.SetActive(false);
		}
	}
	public void SetMessage(params string[] texts)
	{
		this.compWindowSprite.gameObject.SetActive(true);
		if (null != this.compWindowOneParameter)
		{
			this.compWindowOneParameter.gameObject.SetActive(false);
		}
		for (int i = 0; i < this.compWindowParameters.Length; i++)
		{
			// Texts beyond four are ignored and missing ones leave labels hidden: two texts fill
			// 5a and 5c and hide 6 and 7.
			if (i < texts.Length)
			{
				this.compWindowParameters[i].gameObject.SetActive(true);
				this.compWindowParameters[i].text = texts[i];
			}
			else
			{
				this.compWindowParameters[i].gameObject.SetActive(false);
			}
		}
	}
	public virtual void CenteringIconSprite()
	{
		if (null == this.compShopIconSprite)
		{
			return;
		}
		Vector3 localPosition = this.compShopIconSprite.cachedTransform.localPosition;
		// Only x is reset to 0, keeping y and z; the viewport sprite is centred the same way when
		// present.
		this.compShopIconSprite.cachedTransform.localPosition = new Vector3(0f, localPosition.y, localPosition.z);
		if (null == this.compShopIconViewportSprite)
		{
			return;
		}
		localPosition = this.compShopIconViewportSprite.cachedTransform.localPosition;
		this.compShopIconViewportSprite.cachedTransform.localPosition = new Vector3(0f, localPosition.y, localPosition.z);
	}
	private void SetSliderSprite(ref UISprite sprite, float max, float value, DefenceDialogContainerHelperBase.ParameterDesc.SliderColor color)
	{
		if (null == sprite)
		{
			return;
		}
		sprite.cachedGameObject.SetActive(true);
		// Fill is value/max, e.g. 30/120 = 0.25; when max is 0 the raw value is used as the fill.
		sprite.fillAmount = ((max == 0f) ? value : (value / max));
		DefenceDialogContainerHelperBase.ParameterDesc.SliderColor sliderColor = color;
		// RED maps to "pgsb_gold_foreground", BLUE to "pgsb_MPbar_foreground", and GREEN, the
		// remaining case, to "pgsb_HPbar_foreground".
		if (sliderColor != DefenceDialogContainerHelperBase.ParameterDesc.SliderColor.RED)
		{
			if (sliderColor != DefenceDialogContainerHelperBase.ParameterDesc.SliderColor.BLUE)
			{
				sprite.spriteName = "pgsb_HPbar_foreground";
			}
			else
			{
				sprite.spriteName = "pgsb_MPbar_foreground";
			}
		}
		else
		{
			sprite.spriteName = "pgsb_gold_foreground";
		}
	}
}
