/*
 * Static helpers for an NGUI interface. They cache the top-level depth panels found under the UI
 * root, and they recolor, relabel, show, hide and enable widgets that callers locate by name
 * through Utility.FindChild and Utility.GetComponentDeep. CacheMainPanel must run after the UI is
 * loaded and before the panel properties or GetPanel are read. GrayoutWidget and
 * ColorChangeUIButton record widget colors when they are built, so they can later turn them gray
 * and then restore the recorded colors.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TALDAREN
{
    public class NGUIBridge
    {
		public NGUIBridge()
		{
		}
        public static string MainPanelName = "1000_MainPanel";
        public static string FrontPanelName = "2000_FrontPanel";
        public static string FadePanelName = "3000_FadePanel";
        public static string WipeFadePanelName = "4100_SystemDialog";
        public static string DebugFrontPanelName = "9999_DebugFrontPanel";

        /// <summary>
        /// Keyed by DepthPanel and filled only by CacheMainPanel and CacheAdd. A value can be null
        /// when a panel lookup failed during caching.
        /// </summary>
        private static Dictionary<DepthPanel, GameObject> cache = new Dictionary<DepthPanel, GameObject>();
        
        /// <summary>
        /// These return null when the key is absent, whereas GetPanel throws in that case.
        /// </summary>
        public static GameObject FadePanel { get { GameObject obj; return (cache.TryGetValue(DepthPanel.Fade, out obj)) ? obj : null; } }
        public static GameObject FrontPanel { get { GameObject obj; return (cache.TryGetValue(DepthPanel.Front, out obj)) ? obj : null; } }
        public static GameObject MainPanel { get { GameObject obj; return (cache.TryGetValue(DepthPanel.Main, out obj)) ? obj : null; } }
        public static GameObject WipeDialogPanel { get { GameObject obj; return (cache.TryGetValue(DepthPanel.WipeDialog, out obj)) ? obj : null; } }
       
        // 每次相關資源載入後，執行此動作，紀錄相關物件
        public static void CacheMainPanel()
        {
            // Clearing first lets the method run again after each load, because Dictionary.Add
            // would otherwise throw on keys that already exist.
            cache.Clear();
            GameObject obj = GameObject.Find("UIRoot");
            // If neither root name exists, obj stays null and FindChild returns null, so the Main,
            // Front, Fade and Debug entries are stored as null values.
            if(obj == null)
            {                
                obj = GameObject.Find("UI Root (2D)");
            }
            GameObject panel = Utility.FindChild(obj, MainPanelName);
            cache.Add(DepthPanel.Main, panel);
            panel = Utility.FindChild(obj, FrontPanelName);
            cache.Add(DepthPanel.Front, panel);
            panel = Utility.FindChild(obj, FadePanelName);
            cache.Add(DepthPanel.Fade, panel);

            panel = Utility.FindChild(obj, DebugFrontPanelName);
            cache.Add(DepthPanel.Debug, panel);
            
            GameObject wipeDialog = WipeCtrl.instance.GetSystemDielogPanel();
            // WipeDialog is added only when found; otherwise WipeDialogPanel returns null and
            // GetPanel(DepthPanel.WipeDialog) throws.
            if (wipeDialog != null)
            {
                cache.Add(DepthPanel.WipeDialog, wipeDialog);
            }
        }

        public static GameObject GetPanel(DepthPanel panel)
        {   
           // The indexer throws KeyNotFoundException for a panel that was never cached.
           return cache[panel];
        }
        public static void CacheAdd(DepthPanel depthPanel, GameObject panel)
        {   
           // Null panels are ignored. Add throws ArgumentException for a key that is already
           // present, for example WipeDialog after CacheMainPanel has added it.
           if(panel != null && cache != null)
                cache.Add(depthPanel, panel);
        }

        
        public static void ChangeParent(GameObject parent, GameObject child)
        {
            // Assigning transform.parent keeps the world position and rewrites the local values.
            // The local position is saved here and restored below so the child keeps the same
            // offset under its new parent, with its scale forced to 1.
            Vector3 v = child.transform.localPosition;
            child.transform.parent = parent.transform;
            child.transform.localScale = new Vector3(1, 1, 1);
            child.transform.localPosition = v;
        }

        public static void ChangeSprite(GameObject obj, string spriteName)
        {
            // There is no null check, so this throws when obj has no UISprite.
            UISprite sprite = obj.GetComponent<UISprite>();
            sprite.spriteName = spriteName;
        }

        public static void ChangeSprite(GameObject parent, string childName, string spriteName)
        {
            // The named object is searched among descendants only, depth-first, and the first
            // match wins; nothing changes when it is missing or has no UISprite.
            UISprite sprite = Utility.GetComponentDeep<UISprite>(parent, childName);
            if (sprite != null)
            {
                sprite.spriteName = spriteName;
                return;
            }
        }

        public static void ChangeLabel(GameObject obj, string text)
        {
            UILabel label = obj.GetComponent<UILabel>();
            if (label != null)
            {
                label.text = text;
            }
        }

        public static void ChangeLabel(GameObject parent, string childName, string text)
        {
            GameObject obj = Utility.FindChild(parent, childName);
            if (obj == null) return;
            // The UILabel must sit on the named object itself. The InChildren variants below also
            // accept a label on any active descendant.
            UILabel label = obj.GetComponent<UILabel>();
            if (label != null)
            {
                label.text = text;
            }
        }

        public static void ChangeLabelInChildren(GameObject parent, string childName, string text)
        {
            GameObject obj = Utility.FindChild(parent, childName);
            if (obj == null) return;
            UILabel label = obj.GetComponentInChildren<UILabel>();
            if (label != null)
            {
                label.text = text;
            }
        }

        // 子物件裡 label 換顏色
        public static void ChangeLabelColorInChildren(GameObject parent, string childName, Color color)
        {
            GameObject obj = Utility.FindChild(parent, childName);
            if (obj == null) return;
            UILabel label = obj.GetComponentInChildren<UILabel>();
            if (label != null)
            {
                label.color = color;
            }
        }

        public static string GetLabelInChildren(GameObject parent, string childName)
        {
            string text="";
            GameObject obj = Utility.FindChild(parent, childName);
            // An empty string is returned both when the child is missing and when it has no label.
            if (obj == null) return string.Empty;
            UILabel label = obj.GetComponentInChildren<UILabel>();
            if (label != null)
            {
                text = label.text;
            }
            return text;
        }
        
        public static void SetText(UILabel l, string text)
        {
            if (l != null)
            {
                l.text = text;
            }        
        }

        /// <summary>
        /// T picks the widget type to recolor, e.g. ChangeColor&lt;UILabel&gt; skips an object that
        /// carries only a UISprite.
        /// </summary>
        public static void ChangeColor<T>(GameObject parent, string childName, Color color) where T : UIWidget
        {
            T w = Utility.GetComponentDeep<T>(parent, childName);
            if (w != null)
            {                
                w.color = color;
                return;
            }            
        }

        public static List<ColorChangeWidgetInfo> GetColorChangeWidgetList(GameObject parent)
        {
            return GetColorChangeWidgetList(parent, null);
        }

        public static List<ColorChangeWidgetInfo> GetColorChangeWidgetList(GameObject parent, string[] ignoreNames)
        {
            // Without includeInactive, widgets on inactive objects are skipped; parent's own
            // widgets are included. The colors recorded now become the restore point for
            // GrayoutWidget and ColorChangeUIButton.
            UIWidget[] wl = parent.GetComponentsInChildren<UIWidget>();
            List<ColorChangeWidgetInfo> infoList = new List<ColorChangeWidgetInfo>();
            foreach (UIWidget w in wl)
            {
                // 略過名稱列表內指定物件
                int index = -1;
                if (ignoreNames != null)
                {
                    // The match is on the exact object name; -1 means the widget is kept in the
                    // list.
                    index = Array.IndexOf(ignoreNames, w.name);
                }

                if (index == -1)
                {                    
                    ColorChangeWidgetInfo info = new ColorChangeWidgetInfo();
                    info.widget = w;
                    info.defaultColor = w.color;
                    infoList.Add(info);
                }
            }
            return infoList;
        }

        public static void ChangeUIWigetEnable(GameObject parent, bool isEnable)
        {
            // Only widgets on active objects are reached.
            UIWidget[] wl = parent.GetComponentsInChildren<UIWidget>();
            foreach (UIWidget w in wl)
            { 
                w.enabled = isEnable;
            }
        }        

        public static void ChangeColorAll(GameObject parent, Color color)
        {
            UIWidget[] wl = parent.GetComponentsInChildren<UIWidget>();
            foreach (UIWidget w in wl)
            {
                // This is an exact type comparison, so subclasses of UILabel are still recolored.
                if (w.GetType() != typeof(UILabel))
                {
                    w.color = color;
                }
            }
        }



        public static void ChangeDefaultColorAll<T>(GameObject parent, Color color)
        {
        }

        public static void SetButtonEvent(GameObject obj, EventDelegate.Callback action)
        {
            UIButton btn = obj.GetComponent<UIButton>();
            // EventDelegate.Set replaces any handlers already in onClick rather than appending.
            // The call throws if obj has no UIButton.
            EventDelegate.Set(btn.onClick, action);
        }

        public static void ChangeActive(GameObject parent, string childName, bool display)
        {
            GameObject obj = Utility.FindChild(parent, childName);
            if (obj != null)
            {
                obj.SetActive(display);
                return;
            }            
        }

        public static void ChangeChildrenActive(GameObject parent, bool display)
        {
            // Only direct children are toggled, not deeper descendants.
            foreach (Transform t in parent.transform)
            {
                t.gameObject.SetActive(display);
            }
        }

        /// <summary>
        /// Children whose names are in the list are left untouched; all other children are
        /// changed. A null array throws.
        /// </summary>
        public static void ChangeChildrenActive(GameObject parent, bool display, string[] ignoreObjectNames)
        {
            foreach (Transform t in parent.transform)
            {
                // Names are compared against direct children only.
                int index = Array.IndexOf(ignoreObjectNames, t.name);
                if (index == -1)
                {
                    t.gameObject.SetActive(display);
                }
            }
        }

        public static void ChangeChildrenActive(GameObject parent, string[] targetObjectNames, int activateIndex)
        {
            // Example: names {"A","B","C"} with activateIndex 1 shows B and hides A and C. An
            // index outside the array, such as -1, hides all of them. Names that are not found are
            // skipped.
            for (int i = 0; i < targetObjectNames.Length; i++)
            {
                GameObject obj = Utility.FindChild(parent, targetObjectNames[i]);
                if (obj != null)
                {
                    obj.SetActive(i == activateIndex);
                }
            }
        }

        public static void ChangeDisabled(GameObject parent, string childName, bool display)
        {            
            GameObject obj = Utility.FindChild(parent, childName);
            if (obj != null)
            {
                ChangeDisabled(obj, display);
                return;
            }            
        }

        public static void ChangeDisabled(GameObject obj, bool display)
        {
            if (obj != null)
            {
                UISprite sprite = obj.GetComponent<UISprite>();
                UIButton btn = obj.GetComponent<UIButton>();               
                // The sprite color is switched only when both components exist. isEnabled is still
                // set whenever a button exists.
                if (btn != null && sprite != null)
                {
                    Color c = btn.defaultColor;
                    if (display)
                    {
                        sprite.color = c;
                    }
                    else
                    {
                        sprite.color = btn.disabledColor;
                    }
                }

                if (btn != null)
                {
                    btn.isEnabled = display;
                }
            }
        }

        public static void ChangeButtonDisabled(GameObject parent, string buttonName, bool display)
        {
            UIButton btn = null;
            // The parent is checked by name first because FindChildDeep searches descendants only
            // and never matches the starting object.
            if (parent.name == buttonName)
            {
                btn = parent.GetComponent<UIButton>();
            }
            else 
            {
                btn = Utility.GetComponentDeep<UIButton>(parent, buttonName);
            }

            if (btn != null)
            {   
                ChangeButtonDisabled(btn, display);
                return;
            }
        }

        public static void ChangeButtonDisabled(UIButton btn, bool display)
        {
            if (btn != null)
            {   
                // Every active widget under the button, including its own, is set to white or
                // gray. Enabling therefore gives white, not the widget's earlier color.
                UIWidget[] widgets = btn.transform.GetComponentsInChildren<UIWidget>();
                foreach (UIWidget widget in widgets)
                {
                    if (display)
                    {
                        widget.color = Color.white;
                    }
                    else
                    {
                        widget.color = Color.gray;
                    }
                }

                btn.isEnabled = display;                
            }
        }

        public static void Grayout(UIWidget[] widgets)
        {
            foreach (UIWidget w in widgets)
            {
                // Each channel is averaged with gray (0.5). White becomes 0.75, a second call
                // gives 0.625, and so on toward gray. Alpha resets to 1 because the three-argument
                // Color is used.
                float r = (w.color.r + Color.gray.r) / 2;
                float g = (w.color.g + Color.gray.g) / 2;
                float b = (w.color.b + Color.gray.b) / 2;
                w.color = new Color(r, g, b);
            }
        }
        
        // 注意 這個不管 activation
        public static GameObject GetParentPanel(Transform trans)
        {
            // The walk starts at trans itself, so a transform that carries a UIPanel returns its
            // own object.
            for (Transform t = trans; t != null; t = t.parent)
            {
                if (t.GetComponent<UIPanel>() != null)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        public static void DestroyGridChildren(UIGrid grid)
        {
            // Destroy takes effect only at the end of the frame. Detaching the children afterwards
            // empties the grid right away, before Reposition runs.
            for (int i = 0; i < grid.transform.childCount; i++)
            {
                UnityEngine.Object.Destroy(grid.transform.GetChild(i).gameObject);
            }

            grid.transform.DetachChildren();
            grid.Reposition();
        }

        public static void PlayChildUITween(GameObject parent)
        {
            foreach (Transform t in parent.transform)
            {
                // Only direct children are handled, and only the first UITweener on each. It is
                // rewound and then played forward from the start.
                UITweener tweener = t.GetComponent<UITweener>();
                if (tweener != null)
                {
                    tweener.ResetToBeginning();
                    tweener.PlayForward();
                }
            }
        }

        public static void StopChildUITween(GameObject parent)
        {
            foreach (Transform t in parent.transform)
            {
                UITweener tweener = t.GetComponent<UITweener>();
                if (tweener != null)
                {
                    tweener.ResetToBeginning();
                    tweener.enabled = false;
                }
            }
        }

        public static void StopUITweens(GameObject parent)
        {
            // This reaches every UITweener on parent and its active descendants, not only direct
            // children.
            UITweener[] tweens = parent.GetComponentsInChildren<UITweener>();
            foreach (UITweener t in tweens)
            {                
                t.ResetToBeginning();
                t.enabled = false;
            }
        }

        public static Rect GetSpriteRect(UISprite sprite)
        {
            if (null == sprite)
            {
                return (new Rect(.0f, .0f, .0f, .0f));
            }
            // The position is local, so the rect is in the parent's space. Example: position
            // (100,50), size 40x20. A centered pivot (offset 0.5,0.5) gives xmin 80 and ymin 40. A
            // bottom-left pivot (offset 0,0) gives corner (120,60), so xmin 100 and ymin 50.
            Vector3 position = sprite.cachedTransform.localPosition;
            Vector2 corner = new Vector2(0.0f, 0.0f);

            corner.x = position.x + (0.5f - sprite.pivotOffset.x) * sprite.width;
            corner.y = position.y + (0.5f - sprite.pivotOffset.y) * sprite.height;
            float xmin = corner.x - sprite.width * 0.5f;
            float ymin = corner.y - sprite.height * 0.5f;
            return (new Rect(xmin, ymin, (float)sprite.width, (float)sprite.height));
        }  

    }


    /// <summary>
    /// Grays a set of widgets and restores the colors they had when this object was built.
    /// </summary>
    public class GrayoutWidget
    {
        /// <summary>
        /// Tracks whether the widgets currently show their recorded colors. It makes repeated
        /// Disabel or Enable calls do nothing.
        /// </summary>
        public bool enabled = true;
        public List<ColorChangeWidgetInfo> widgets = new List<ColorChangeWidgetInfo>();

        public GrayoutWidget(GameObject go, string[] ignoreNameList)
        {
            // This replaces the list from the field initializer with a color snapshot of go's
            // active widgets, minus the ignored names.
            widgets = NGUIBridge.GetColorChangeWidgetList(go, ignoreNameList);            
        }

        public void Disabel()
        {
            if (!enabled) return;
            if (widgets.Count > 0)
            {
                foreach (ColorChangeWidgetInfo info in widgets)
                {
                    // Widgets are set to gray, as in the other disable helpers.
                    info.widget.color = Color.gray;
                }
            }
            enabled = false;
        }

        public void Enable()
        {
            if (enabled) return;
            if (widgets.Count > 0)
            {
                foreach (ColorChangeWidgetInfo info in widgets)
                {
                    // Construction-time colors are restored, so color changes made while disabled
                    // are overwritten.
                    info.widget.color = info.defaultColor;
                }
            }
            enabled = true;
        }
    }

    public class ColorChangeWidgetInfo
    {
        public UIWidget widget;
        public Color defaultColor;
    }

    /// <summary>
    /// Grays a UIButton's state colors and its widgets, keeping the originals for Enable.
    /// </summary>
    public class ColorChangeUIButton
    {
        public UIButton button;
        public Color defaultNormalColor;        
        public Color defaultHoverColor;
        public Color defaultPressedColor;
        public Color defaultDisabledColor;
        public List<ColorChangeWidgetInfo> widgets = new List<ColorChangeWidgetInfo>();
        
        public ColorChangeUIButton(GameObject obj)
        {
            button = obj.GetComponent<UIButton>();            
            // This constructor throws if obj has no UIButton, because button is read below without
            // a check.
            widgets = NGUIBridge.GetColorChangeWidgetList(obj);
            defaultNormalColor = button.defaultColor;
            defaultHoverColor = button.hover;
            defaultPressedColor = button.pressed;
            defaultDisabledColor = button.disabledColor;
        }

        public ColorChangeUIButton(UIButton button)
        {
            // This constructor leaves widgets empty, so only the button's state colors are
            // toggled.
            this.button = button;
            defaultNormalColor = button.defaultColor;
            defaultHoverColor = button.hover;
            defaultPressedColor = button.pressed;
            defaultDisabledColor = button.disabledColor;
        }

        public void Disabel()
        {
            // There is no enabled flag here. Repeated calls are harmless because the originals
            // were captured in the constructor.
            button.defaultColor = Color.gray;            
            button.hover = Color.gray;
            button.pressed = Color.gray;
            button.disabledColor = Color.gray;
            if (widgets.Count > 0)
            {
                foreach (ColorChangeWidgetInfo info in widgets)
                {                     
                    info.widget.color = Color.gray;
                }
            }
        }

        public void Enable()
        {
            button.defaultColor = defaultNormalColor;
            button.hover = defaultHoverColor;
            button.pressed = defaultPressedColor;
            button.disabledColor = defaultDisabledColor;
            if (widgets.Count > 0)
            {
                foreach (ColorChangeWidgetInfo info in widgets)
                {
                    info.widget.color = info.defaultColor;
                }
            }            
        }

        

    }
}
