/*
 * Helpers for IMGUI layout that scale buttons, spacing and areas to the screen size. CalcSize
 * divides the current screen height and width by each size's sizePerScreen divisor and stores the
 * results in the shared RECTDESC fields. The button, space and area helpers read those fields, so
 * CalcSize must run before them and again whenever the screen may change. An optional shared
 * buttonStyle is used by every button when set, and its alignment is swapped and restored as a
 * pair.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// UnityGUI関連のUnityで実装されていないUIウィジェットを扱う処理
/// </summary>

/// <summary>
/// GUI関連Utility
/// </summary>
static public class YmGUIUtility
{
    /// <summary>
    /// デザイン実現用のUnity標準スタイルシート。
    /// </summary>
    static public GUIStyle buttonStyle = null;

    /// <summary>
    /// Buttonに適用するAlignment保管
    /// SetButtonTextAlignment → RestoreButtonTextAlignment で元に戻すよ。
    /// </summary>
    static private TextAnchor alignmentBackup = TextAnchor.MiddleCenter;

    /// <summary>
    /// Mサイズ 基準比率算出基準Pixel
    /// </summary>
    public static readonly float SIZE_M=16.0f;
    /// <summary>
    /// Divisor for the M size: the screen is split into 16 slots, so CalcLineNum(SIZE.M) returns
    /// 16.
    /// </summary>
    public static readonly float NUM_M=16.0f;

    /// <summary>
    ///ボタン表示サイズ
    /// </summary>
    struct RECTDESC
    {
        public float width;//横幅
        public float height;//縦幅
        public float minWidth;//横幅最小値
        public float minHeight;//縦幅最小値
        public float sizePerScreen;//画面比分母
        /// <summary>
        /// Width and height start equal to their minimums, so until CalcSize runs the M sizes are
        /// 16 pixels and the L sizes 32.
        /// </summary>
        public RECTDESC(float w,float h,float sz)
        {
            this.width = this.minWidth = w;
            this.height = this.minHeight = h;
            this.sizePerScreen = sz;
        }
    }
    /// <summary>
    /// サイズ指定列挙
    /// </summary>
    public enum SIZE
    {
        M,//Medium
        L,//Large
    }

    static RECTDESC buttonM = new RECTDESC(SIZE_M,SIZE_M,NUM_M);//Buttonサイズ
    /// <summary>
    /// The L divisor of 8 gives buttons twice the M size: on a screen 640 pixels tall, M is 40 and
    /// L is 80.
    /// </summary>
    static RECTDESC buttonL = new RECTDESC(32.0f,32.0f,8.0f);//Buttonサイズ
    static RECTDESC spaceM = new RECTDESC(SIZE_M,SIZE_M,NUM_M);//スペースサイズ
    /// <summary>
    /// 計算済みの画面サイズを保持
    /// 変わったら計算し直すよ
    /// </summary>
    private static int beforeHeight=0;
    private static int beforeWidth=0;
    /// <summary>
    /// それぞれのサイズを再計算
    /// </summary>
    public static void CalcSize()
    {
        //Height
        if(beforeHeight!=Screen.height)
        {
            // beforeHeight starts at 0, so the first call always computes; the chained assignment
            // keeps spaceM and buttonM equal, e.g. a height of 1080 gives 67.5 for both.
            spaceM.height = buttonM.height = spaceM.minHeight = buttonM.minHeight = Screen.height * (1.0f/buttonM.sizePerScreen);
            buttonL.height = buttonL.minHeight = Screen.height * (1.0f/buttonL.sizePerScreen);
            beforeHeight = Screen.height;
        }
        //Width
        if(beforeWidth!=Screen.width)
        {
            spaceM.width = buttonM.width = spaceM.minWidth = buttonM.minWidth = Screen.width * (1.0f/buttonM.sizePerScreen);
            buttonL.width = buttonL.minWidth = Screen.width * (1.0f/buttonL.sizePerScreen);
            beforeWidth = Screen.width;
        }
    }
    
    /// <summary>
    /// GUILayout.Button Defaultサイズ
    /// </summary>
    /// <param name="label"></param>
    /// <returns></returns>
    public static bool MyButtonM(string label)
    {
        // Only the minimum height is set; width is left to the layout.
        return MyButton(label,buttonM.minHeight);
    }

    /// <summary>
    /// GUILayout.Button Largeサイズ
    /// </summary>
    /// <param name="label"></param>
    /// <returns></returns>
    public static bool MyButtonL(string label)
    {
        return MyButton(label,buttonL.minHeight);
    }

    /// <summary>
    /// GUILayout.Space Defaultサイズ
    /// </summary>
    public static void MySpaceM()
    {
        GUILayout.Space(spaceM.minHeight);
    }

    /// <summary>
    /// GUILayout.Button Defaultサイズ
    /// maxWidth,maxHeightは未定義だと制限無し
    /// </summary>
    /// <param name="label"></param>
    /// <param name="maxWidth">px 単位は適当 iPhoneのpixel?</param>
    /// <param name="maxHeight"></param>
    /// <returns></returns>
    public static bool ButtonM(string label,float? maxWidth,float? maxHeight)
    {
        return MyButton(label,buttonM,maxWidth,maxHeight);
    }

    /// <summary>
    /// 画面に描画できる行数をくれるよ
    /// </summary>
    /// <param name="size"></param>
    /// <returns></returns>
    static public int CalcLineNum(SIZE size)
    {
        int res = 0;
        // Returns the divisor itself: M gives 16 and L gives 8, the number of buttons of that
        // height that fill the screen height without spacing; any other value gives 0.
        switch(size)
        {
        case SIZE.M://Medium
            res = (int)buttonM.sizePerScreen;break;
        case SIZE.L://Large
            res = (int)buttonL.sizePerScreen;break;
        }
        return res;
    }

    /// <summary>
    /// Buttonに適用するAlignmentを保持しておいて、
    /// 設定するよ。
    /// Restoreメソッドで 呼ぶ前のTextAnchorに戻るよ。
    /// Restoreメソッドは必ず呼んでね。
    /// </summary>
    /// <param name="alignment"></param>
    static public void SetButtonTextAlignment(TextAnchor alignment)
    {
        if(buttonStyle!=null)
        {
            // Only one level is kept, because each call overwrites the backup, so calls must not
            // nest; with no buttonStyle nothing is saved or changed.
            alignmentBackup = buttonStyle.alignment;
            buttonStyle.alignment = alignment;
        }
    }

    /// <summary>
    /// SetButtonTextAlignmentで呼ぶ前のTextAnchorに戻すよ。
    /// </summary>
    static public void RestoreButtonTextAlignment()
    {
        if(buttonStyle!=null)
        {
            buttonStyle.alignment = alignmentBackup;
            // Resetting the backup means a second Restore without a Set applies MiddleCenter.
            alignmentBackup = TextAnchor.MiddleCenter;
        }
    }

    /// <summary>
    /// Widthを返すよ
    /// </summary>
    public static float widthM { get { return buttonM.width; } }

    /// <summary>
    /// Buttonを作って判定を返す所まで実装してあるよ
    /// </summary>
    /// <returns>押されたらtrueにゃん</returns>
    private static bool MyButton(string label,float height)
    {
        bool isClicked = false;
        if(buttonStyle!=null)
        {
            isClicked = GUILayout.Button(label,buttonStyle,new GUILayoutOption[]{GUILayout.MinHeight(height)});
        }
        else
        {
            isClicked = GUILayout.Button(label,new GUILayoutOption[]{GUILayout.MinHeight(height)});
        }
        return isClicked;
    }

    /// <summary>
    /// Buttonを作って判定を返す所まで実装してあるよ
    /// </summary>
    /// <returns>押されたらtrueにゃん</returns>
    private static bool MyButton(string label,RECTDESC desc,float? maxWidth_ ,float? maxHeight_)
    {
        bool isClicked = false;

        List<GUILayoutOption> options = new List<GUILayoutOption>(); //ボタンはレイアウトオプション可変なので。


        //幅高を決める
        options.Add(GUILayout.MinWidth(desc.minWidth));//最小値
        options.Add(GUILayout.MinHeight(desc.minHeight));//最小値
        if(maxWidth_.HasValue)//最大値
        {
            options.Add(GUILayout.MaxWidth(maxWidth_.Value));
        }
        if(maxHeight_.HasValue)//最大値
        {
            options.Add(GUILayout.MaxHeight(maxHeight_.Value));
        }

        if(buttonStyle!=null)
        {
            isClicked = GUILayout.Button(label,buttonStyle,options.ToArray());
        }
        else
        {
            isClicked = GUILayout.Button(label,options.ToArray());
        }

        return isClicked;
    }

    /// <summary>
    /// GUILayout.BeginAreaの戻し忘れを防止するClassだよ
    /// using内に独自に自由にレイアウトするときに使ってね
    /// </summary>
    public class MyArea : IDisposable
    {
        public MyArea()
        {
            // The area starts one M space from the top-left and ends 16 pixels from the right and
            // bottom edges; on 1920x1080 with M space 120 by 67.5 it spans 1784 by 996.5.
            GUILayout.BeginArea(new Rect(spaceM.minWidth,spaceM.minHeight,Screen.width-spaceM.minWidth-16.0f,Screen.height-spaceM.minHeight-16.0f));
        }

        /// <summary>
        /// 位置決め付きのアレア
        /// </summary>
        /// <param name="x">横位置</param>
        /// <param name="y">縦位置 正の値なら上から 負の値なら下から</param>
        /// <param name="w">横幅</param>
        /// <param name="h">縦幅</param>
        public MyArea(float x, float y, float w, float h)
        {
            // A negative offset places the area's far side that far from the screen's far edge: x
            // -10 with w 200 on a 1920-wide screen gives 1710.
            if (x < 0)
            {
                x = Screen.width  + x - w;
            }
            if (y < 0)
            {
                y = Screen.height + y - h;
            }

            GUILayout.BeginArea(new Rect(x, y, w, h));
        }

        public void Dispose()
        {
            // Pairs with the BeginArea in either constructor, so creating MyArea in a using block
            // ends the area even if drawing throws.
            GUILayout.EndArea();
        }
    }

}
