using System.Collections.Generic;
using UnityEngine;

public class BattleUIControler : TALDAREN.SingletonMonoBehaviour<BattleUIControler>
{
	/// <summary>
	/// Filled only by Setup, and UIHide walks it, so Setup must run first.
	/// </summary>
	private List<BattleUIInterface> components;

	void Start ()
	{
	}
	
	void Update ()
	{
	}

	public void Setup() {
		// Gathers every BattleUIInterface under the object tagged UIRoot.
		components = FindComponents(GameObject.FindGameObjectWithTag("UIRoot"));
		foreach(var c in components) {
			c.UIShow();
		}
	}

	public void UIHide() {
		foreach(var c in components) {
			c.UIHide();
		}
	}

	/// <summary>
	/// Depth-first: the object's own components come first, then each child's subtree in child
	/// order.
	/// </summary>
	private List<BattleUIInterface> FindComponents(GameObject rootObj) {
		var list = new List<BattleUIInterface>();
		var cs = rootObj.GetComponents<BattleUIInterface>();
		if(cs != null) {
			list.AddRange(cs);
		}
		var rootTr = rootObj.transform;
		if(rootTr.childCount > 0) {
			var cnt = rootTr.childCount;
			for(var c = 0; c < cnt; c++) {
				var n = FindComponents(rootTr.GetChild(c).gameObject);
				if(n.Count > 0) {
					list.AddRange(n);
				}
			}
		}
		return list;
	}

}

/// <summary>
/// Battle UI pieces derive from this so the controller can show and hide them together.
/// </summary>
public abstract class BattleUIInterface : MonoBehaviour {
	public abstract void UIShow ();

	public abstract void UIHide ();
}
