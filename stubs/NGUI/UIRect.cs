// Stands in for NGUI's UIRect: the base of widgets and panels, holding alpha and the four edge anchors.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	[System.Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative = 0f;
		public int absolute = 0;

		public AnchorPoint()
		{
		}

		public AnchorPoint(float relative)
		{
			this.relative = relative;
		}
	}

	public enum AnchorUpdate
	{
		OnEnable,
		OnUpdate,
		OnStart,
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;

	GameObject mGo;
	Transform mTrans;

	public GameObject cachedGameObject
	{
		get
		{
			if (mGo == null)
			{
				mGo = gameObject;
			}
			return mGo;
		}
	}

	public Transform cachedTransform
	{
		get
		{
			if (mTrans == null)
			{
				mTrans = transform;
			}
			return mTrans;
		}
	}

	public abstract float alpha { get; set; }

	public abstract float CalculateFinalAlpha(int frameID);

	public abstract Vector3[] localCorners { get; }

	public virtual Vector3[] worldCorners
	{
		get
		{
			Vector3[] corners = localCorners;
			for (int i = 0; i < corners.Length; ++i)
			{
				corners[i] = cachedTransform.TransformPoint(corners[i]);
			}
			return corners;
		}
	}

	public virtual void SetRect(float x, float y, float width, float height)
	{
	}

	public virtual bool isAnchored
	{
		get { return (leftAnchor.target || rightAnchor.target || topAnchor.target || bottomAnchor.target); }
	}

	public void UpdateAnchors()
	{
		if (isAnchored)
		{
			OnAnchor();
		}
	}

	/// Anchors set to follow every frame are brought up to date (also when called by hand).
	public void Update()
	{
		if (updateAnchors == AnchorUpdate.OnUpdate)
		{
			UpdateAnchors();
		}
	}

	/// <summary>
	/// Empty in this stub. NGUI's version caches each anchor target's rectangle and camera here.
	/// </summary>
	public void ResetAnchors()
	{
	}

	protected abstract void OnAnchor();

	protected virtual void OnStart()
	{
	}

	protected void Start()
	{
		OnStart();
		if (updateAnchors != AnchorUpdate.OnUpdate)
		{
			UpdateAnchors();
		}
	}
}
