/*
 * Plays a one-shot pop animation. The object scales from startScale to maxScale over maxScaleTime,
 * shrinks back, and then holds. Reset, invoked through ResetDelegateUI, re-arms it from state 0.
 */
using UnityEngine;

public class ScaleUI : MonoBehaviour
{
    public Vector3 startScale;

    public Vector3 maxScale;

    public float maxScaleTime;

    public float startScaleReturnTime;

    private float time;

    /// <summary>
    /// 0 = growing, 1 = shrinking, 2 = finished and holding.
    /// </summary>
    private int state;

	// Use this for initialization
	void Start ()
    {
        this.time = 0;
        this.state = 0;

        this.transform.localScale = startScale;

        ResetDelegateUI delegateUI = this.GetComponent<ResetDelegateUI>();
        delegateUI.SetDelegate(this.Reset);
    }
	
	// Update is called once per frame
	void Update ()
    {
        this.time += Time.deltaTime;

        switch (this.state)
        {
            case 0:
                // Vector3.Lerp clamps its fraction to 0..1, so the last frame of this state stays
                // at maxScale.
                this.transform.localScale = Vector3.Lerp(startScale, maxScale, time / maxScaleTime);

                if (this.time > maxScaleTime)
                {
                    this.time = 0;
                    this.state++;
                }
                break;
            case 1:
                // The shrink fraction uses maxScaleTime, while the state ends after
                // startScaleReturnTime. With 0.2 and 0.3, the scale reaches startScale at 0.2 s
                // and holds until 0.3 s.
                this.transform.localScale = Vector3.Lerp(maxScale, startScale, time / maxScaleTime);

                if (this.time > startScaleReturnTime)
                {
                    this.time = 0;
                    this.state++;
                }
                break;
            case 2:
                break;
        }
	}

    /// <summary>
    /// Only the state and timer are cleared; the next Update in state 0 writes the scale again.
    /// </summary>
    void Reset(GameObject gameObject)
    {
        this.state = 0;
        this.time = 0;
    }
}
