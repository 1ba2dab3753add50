/*
 * Draws a draggable IMGUI window that lists strings appended through AddValue, with a scroll view
 * and a Close button. The first component becomes the static instance. TrafficStatsWindow has the
 * shape of a GUI.Window callback: it takes a window ID and ends with GUI.DragWindow. Start must
 * run before AddValue or TrafficStatsWindow, because it creates valueList and the white text style
 * they use. The window size is 400 by 600 at the origin.
 */
using System.Collections.Generic;
using UnityEngine;

public class DebugCheatDamageChecker : MonoBehaviour
{
    private const string windowName = "DebugCheatChackerChan";
    private const int buttonWidth = 60;
    private const int buttonHeight = 30;

    public static DebugCheatDamageChecker instance;

    [System.NonSerialized]
    public bool isEnabled;
    //ウインドウのサイズ
    private Rect statsRect;
    private float windowWidth;
    private float windowHeight;
    //標示文字列のリスト
    private List<string> valueList;
    private GUIStyle style;
    private int fontSize = 15;
    //ウインドウのID
    private int windowId = 5;
    //スクロール位置
    private Vector2 scrollPos = Vector2.zero;

    private void Awake()
    {
        //シングルトンの作成
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // Later copies remove only this component, and the first instance is kept.
            Destroy(this);
        }

    }

    void Start()
    {
        windowWidth = 400.0f;
        windowHeight = 600.0f;
        statsRect = new Rect(0, 0, this.windowWidth, this.windowHeight);

        style = new GUIStyle();
        GUIStyleState styleState = new GUIStyleState();
        styleState.textColor = Color.white;
        this.style.normal = styleState;
        style.fontSize = this.fontSize;

        //動的に伸び縮みするため、リストで初期化
        valueList = new List<string>();
    }

    /// <summary>
    /// データの追加
    /// </summary>
    /// <param name="addValue">Add value.</param>
    public void AddValue(string addValue)
    {
        //リストに追加
        valueList.Add(addValue);
    }

    public void TrafficStatsWindow(int windowID)
    {
        if (GUILayout.Button("Close", GUILayout.Width(buttonWidth), GUILayout.Height(buttonHeight)))
        {
            // Flips isEnabled rather than forcing it off, and discards every collected line.
            isEnabled = !isEnabled;
            valueList.Clear();
        }

        //スクロールバーを設定
        scrollPos = GUILayout.BeginScrollView(scrollPos, false, false);

        //リストから表示文字列を受け取り
        foreach (string value in valueList)
        {
            //nullでない場合のみ表示
            if (value != null)
            {
                GUILayout.Label(value, style);
            }
        }
        //スクロールバーを終了
        GUILayout.EndScrollView();
        GUI.DragWindow();
    }
}
