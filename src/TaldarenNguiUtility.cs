/*
 * Applies NGUI helpers when the object is enabled. It caches the UIWidget and UIPanel on the same
 * object, then runs the anchor check and the panel-depth step in that order. The depth step sets
 * this panel's depth to the nearest ancestor panel's depth plus a configured offset. It first
 * re-runs the ancestor's own utility so that depth is already settled. The static helpers walk the
 * transform chain toward the root.
 */
using UnityEngine;
using System.Collections.Generic;


public class TaldarenNguiUtility : MonoBehaviour
{
    [System.Serializable]
    public class AnchorChecker
    {
        public bool enable = false;

        /// <summary>
        /// checkOnly defaults to true and is hidden in the Inspector, so CheckAnchor returns before
        /// anchoring unless the value is changed in some other way.
        /// </summary>
        [HideInInspector]
        public bool checkOnly = true;
    }

    [System.Serializable]
    public class Panel
    {
        public bool enable = false;

        [System.Serializable]
        public class Depth
        {
            public bool setRelativeOffset = false;
            public int relativeOffset = 0;
        }
        
        [SerializeField] public Depth depth = new Depth();
    }
    
    UIWidget uiWidget;
    UIPanel  uiPanel;
    
    [SerializeField] AnchorChecker anchorCheck = new AnchorChecker();
    [SerializeField] Panel         panel       = new Panel();

    /// <summary>
    /// Records the ancestor panel whose depth was last applied. Depth is recomputed only when the
    /// nearest ancestor panel differs from this one.
    /// </summary>
    GameObject lastParentPanel;
    
    void OnEnable()
    {
        Init();
    }

    void Init()
    {
        uiWidget = GetComponent<UIWidget>();
        uiPanel  = GetComponent<UIPanel>();
        
        CheckAnchor();
        PanelUtility();
    }

    void CheckAnchor()
    {
        if ( anchorCheck == null || anchorCheck.enable == false )
        {
            return;
        }

        if ( uiWidget== null || uiWidget.isAnchored == true )
        {
            return;
        }

        if ( transform.parent == null )
        {
            return;
        }

        //時間がかかるのでチェックのみでOKであれば処理を抜ける.
        if ( anchorCheck.checkOnly == true )
        {
            return;
        }
        
        // The search starts at the parent, so the widget's own UIPanel is never chosen.
        GameObject parentPanel = GetParentPanel( transform.parent );

        if ( parentPanel != null )
        {
            // All four sides are targeted at the same ancestor panel's transform.
            uiWidget.leftAnchor.target = uiWidget.rightAnchor.target = uiWidget.bottomAnchor.target = uiWidget.topAnchor.target = parentPanel.transform;
        }
    }

    void PanelUtility()
    {
        if ( panel == null || panel.enable == false )
        {
            return;
        }

        if ( panel.depth.setRelativeOffset == false )
        {
            return;
        }

        if ( uiPanel == null )
        {
            return;
        }

        // With no parent, GetParentPanel returns null and the depth step is skipped.
        GameObject parentPanel = GetParentPanel( transform.parent );

        //前回から親が変更になっていたら呼び出す.
        if ( parentPanel != null && lastParentPanel != parentPanel )
        {
            TaldarenNguiUtility parentTaldarenNguiUtility = parentPanel.GetComponent<TaldarenNguiUtility>();
            if ( parentTaldarenNguiUtility != null )
            {
            // Running the ancestor first chains the offsets. Example: top panel depth 10, parent
            // offset 5, this offset 2 gives parent 15 and this panel 17. Each level's
            // lastParentPanel stops it from being recomputed until its own ancestor changes.
            parentTaldarenNguiUtility.Init();
            }
            
            // parentPanel was found by its UIPanel, so this GetComponent returns a panel.
            uiPanel.depth = parentPanel.GetComponent<UIPanel>().depth + panel.depth.relativeOffset;
            lastParentPanel = parentPanel;
        }

    }
    
    /// <summary>
    /// Names come out root first. Example: Root &gt; Canvas &gt; Button gives ["Root", "Canvas",
    /// "Button"], and a null trans gives an empty list.
    /// </summary>
    public static List< string > GetParentsName( Transform trans )
    {
        List< string > result = new List< string >();

        Transform currentTrans = trans;
        while ( currentTrans != null )
        {
            result.Add( currentTrans.name );
            currentTrans = currentTrans.parent;
        }
        result.Reverse();
            
		return result;
    }

	/// <summary>
	/// trans itself is checked first, then each ancestor, so the nearest panel is returned. Null is
	/// returned if the chain reaches the root without finding one.
	/// </summary>
	public static GameObject GetParentPanel( Transform trans )
	{
        Transform baseTrans = trans;
        UIPanel   baseUiPanel;

        for ( ; baseTrans != null; baseTrans = baseTrans.parent )
        {
            baseUiPanel = baseTrans.GetComponent< UIPanel >();
            if ( baseUiPanel != null )
            {
                return baseTrans.gameObject;
            }
        }

        return null;
    }
}
