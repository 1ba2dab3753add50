/*
 * Shows the battle timer from wall-clock time. By default it counts down toward limitTime; with
 * reverseCount it counts up from startTime. Time spent suspended or paused accumulates in
 * suspendTime and is taken out of the result. Each Update recomputes remainSeconds, recolors and
 * pulses the label as thresholds are crossed, and rewrites the text only when the whole second
 * changes.
 */
using System;
using UnityEngine;

public class BattleRemainTimeCounter : MonoBehaviour
{
    [SerializeField]
    private UILabel timeText;
    [SerializeField]
    private UISprite timeBg;
    [SerializeField]
    private Color colorLevel1;
    [SerializeField]
    private int level2Seconds;
    [SerializeField]
    private Color colorLevel3;
    [SerializeField]
    private int level3Seconds;
    [SerializeField]
    private Color colorLevel4;
    [SerializeField]
    private int level4Seconds;

    // バトル時間制限
    public int limitSeconds;
    // そのとき計測した残り時間
    public int remainSeconds { get; private set; }

    // どっち回り
    [SerializeField]
    private bool reverseCount = false;

    private TweenScale _tweenScale;
    private TweenScale tweenScale
    {
        get {
            if (_tweenScale == null) {
                _tweenScale = GetComponent<TweenScale>();
            }
            return _tweenScale;
        }
    }

    private bool level2tweened;
    private bool level3tweened;

    private int setSeconds;

    private DateTime startTime = DateTime.MinValue;
    private DateTime limitTime = DateTime.MinValue;

    private bool suspend;
    private TimeSpan suspendTime;
    private DateTime suspendStartTime;

    private DateTime updateTime;

    // 表示/非表示
    private bool elementVisible
    {
        set {
        }
    }

    public void Setup(int time)
    {
        limitSeconds = time;
        remainSeconds = time;
        startTime = DateTime.Now;
        limitTime = startTime.AddSeconds(limitSeconds);
        reverseCount = false;
        suspendTime = new TimeSpan(0);
        suspend = false;
        // -1 never matches a computed second, so the next Update always writes the label.
        setSeconds = -1;
        level2tweened = false;
        level3tweened = false;
        gameObject.transform.parent.gameObject.SetActive(true);
    }

    public void ReverseSetup()
    {
        reverseCount = true;
        startTime = DateTime.Now;
    }

    public void UpdateRemainCount(DateTime time)
    {
        if (reverseCount) {
            // Convert.ToInt32 rounds to nearest, so 59.6 elapsed seconds shows as 60; values above
            // 999 are held at 999.
            remainSeconds = Convert.ToInt32((time - startTime - suspendTime).TotalSeconds);
            if (remainSeconds > 999) {
                remainSeconds = 999;
            }
        } else {
            // A limit of zero or less pins the display at 0 with no countdown.
            remainSeconds = limitSeconds > 0 ? Convert.ToInt32((limitTime - time + suspendTime).TotalSeconds) : 0;
            if (remainSeconds < 0) {
                remainSeconds = 0;
            }
            // Checks run from the smallest threshold up, so level4Seconds is expected below
            // level3Seconds below level2Seconds; e.g. with 5, 10 and 30, 8 seconds left takes the
            // level 3 color and pulses once.
            if (remainSeconds <= level4Seconds) {
                timeText.color = colorLevel4;
                if (limitSeconds > 0) {
                    // In the last stage the scale tween is held at its start sample each frame
                    // instead of playing.
                    tweenScale.Sample(0f, false);
                }
            } else if (remainSeconds <= level3Seconds) {
                timeText.color = colorLevel3;
                if (!level3tweened) {
                    level3tweened = true;
                    tweenScale.ResetToBeginning();
                    tweenScale.PlayForward();
                }
            } else if (remainSeconds <= level2Seconds) {
                // Level 2 pulses once and leaves the text in its current color.
                if (!level2tweened) {
                    level2tweened = true;
                    tweenScale.ResetToBeginning();
                    tweenScale.PlayForward();
                }
            } else {
                timeText.color = colorLevel1;
            }
        }
    }

    public void AddTime(int seconds)
    {
    }

    void Start()
    {
        // If reverseCount was set before Start, counting up restarts from this moment.
        updateTime = DateTime.Now;
        if (reverseCount) {
            ReverseSetup();
        }
        suspendTime = new TimeSpan(0);
        suspend = false;
    }

    void Update()
    {
        updateTime = DateTime.Now;
        
        if (suspend) return;

        UpdateRemainCount(updateTime);

        if (setSeconds != this.remainSeconds) {
            timeText.text = TALDAREN.LocalizeManager.Get("BattleMode_001_002",remainSeconds);
            setSeconds = this.remainSeconds;
        }
    }

    void OnEnable()
    {
        elementVisible = true;
    }

    void OnDisable()
    {
        elementVisible = false;
    }

    public void Suspend()
    {
        if (suspend) return;
        suspend = true;
        // updateTime is the time of the last Update, so the pause is measured from that frame.
        suspendStartTime = updateTime;
        gameObject.SetActive (false);
    }

    public void Pause()
    {
        // Unlike Suspend, Pause keeps the object active and re-stamps suspendStartTime on every
        // call.
        suspend = true;
        suspendStartTime = updateTime;
    }

    public void Resume()
    {
        if (!suspend) return;
        updateTime = DateTime.Now;
        // Adding the pause length makes both count directions skip it.
        suspendTime += (updateTime - suspendStartTime);
        suspend = false;
        gameObject.SetActive (true);
    }
}
