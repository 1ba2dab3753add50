/*
 * Turns the Fire1 button and the mouse position into a tap-or-slide reading once per frame. Update
 * decides whether the current press has become a slide and works out the per-frame cursor delta,
 * and the query methods return what Update stored. A press counts as a slide only when the cursor
 * leaves its start point fast enough, and from then on it is not reported as a click.
 */
using UnityEngine;

public class InputManager : MonoBehaviour {

    Vector2 slideStartPosition; //スライド開始場所
    Vector2 delta = Vector2.zero; //移動量

    float slideTime; //スライド時間

    Vector2 prevPosition;//前回の位置
    Vector2 prevPosSav;//セーブ用の前回位置

    public float slideAcceptTime = 0.2f; //スライドと認識する時間
    bool moved = false;

    // Update is called once per frame
    void Update () {
        if (Input.GetButtonDown("Fire1"))
        {
            slideStartPosition = GetCursorPosition();
            slideTime = 0;
        }

        // Example: on a 1920-pixel-wide screen the cursor must be 192 pixels from its start point
        // before 0.2 seconds pass; a later or slower drag never sets moved.
        if(Input.GetButton("Fire1") && Vector2.Distance(slideStartPosition, GetCursorPosition()) >= Screen.width * 0.1f && slideTime < slideAcceptTime)
        {
            moved = true;
        }

        // moved is still true on the release frame, so Clicked stays false when a slide ends.
        if(Input.GetButtonUp("Fire1") == false && Input.GetButton("Fire1") == false)
        {
            moved = false;
        }

        if(moved)
        {
            delta = GetCursorPosition() - prevPosition;

        }
        else
        {
            delta = Vector2.zero;
        }

        // After Update, GetPrevPosition returns the position recorded one frame earlier, not the
        // current one.
        prevPosSav = prevPosition;
        prevPosition = GetCursorPosition();

        // slideTime grows every frame, pressed or not, and is reset only when a press starts.
        slideTime += Time.deltaTime;
    }

    /// <summary>
    /// クリックされたか
    /// </summary>
    /// <returns>クリックされたか</returns>
    public bool Clicked()
    {
        if (!moved && Input.GetButtonUp("Fire1")) {

            return true;
        }

        return false;
    }

    /// <summary>
    /// クリックされているか
    /// </summary>
    /// <returns>クリックされているか</returns>
    public bool Click()
    {
        if (!moved && Input.GetButton("Fire1"))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 移動量を取得する
    /// </summary>
    /// <returns>前回の移動量</returns>
    public Vector2 GetDeltaPosition()
    {
        return delta;
    }

    /// <summary>
    /// 移動したか
    /// </summary>
    /// <returns>移動した</returns>
    public bool Moved()
    {
        return moved;
    }

    /// <summary>
    /// タッチしている場所を取得する
    /// </summary>
    /// <returns>タッチしている場所</returns>
    public Vector2 GetCursorPosition()
    {
        return Input.mousePosition;
    }

    /// <summary>
    /// スライドが開始された場所を取得する
    /// </summary>
    /// <returns>スライドが開始された場所</returns>
    public Vector2 GetSlideStartPosition()
    {
        return slideStartPosition;
    }

    /// <summary>
    /// 前回の場所を取得する
    /// </summary>
    /// <returns>前回の場所</returns>
    public Vector2 GetPrevPosition()
    {
        return prevPosSav;
    }
}
