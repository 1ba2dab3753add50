/*
 * Builds a grid of character customization buttons for sex, skin color, hair color, face and hair
 * style, and sends the player's figure to the game server when one is tapped. Open creates one
 * icon per choice from iconPrefab, wraps each in a ButtonDesc kept in aButton, and gives the
 * current choice a red label. A tap goes through ButtonDesc.OnClick to ChangeFigure, which updates
 * the local player figure, moves the red highlight using FindFigure over aButton, and sends all
 * five values. CloseCommon destroys the icons and empties aButton, so the next Open builds them
 * again.
 */
using UnityEngine;
using System.Collections.Generic;
using GameServer.Protocol;
using TALDAREN;
using TALDAREN.Logic;

public class Develop_CharacterCustomizeController : PageControllerBase<Develop_CharacterCustomizeController>
{
	/// <summary>
	/// The values pick which player.figure field ChangeFigure reads and writes; none has no buttons
	/// and matches no case in either switch.
	/// </summary>
	public enum FigureType{
		none = 0,
		sex = 1,
		skin_color = 2,
		face_type = 3,
		hair_color = 4,
		hair_type = 5,
	}
	/// <summary>
	/// Binds one icon to a figure field and a value; figureNo is the 1-based choice that gets
	/// stored in player.figure.
	/// </summary>
	public class ButtonDesc
	{
		private Develop_CharacterCustomizeController parent;
		/// <summary>
		/// Nullable so that the OnClick and ChangeFigure guards can skip a descriptor with no type;
		/// the public constructor always sets it.
		/// </summary>
		public FigureType? figureType;
		/// <summary>
		/// Keeps descriptors from being made without a parent, a type and an icon.
		/// </summary>
		private ButtonDesc() {

		}
		public ButtonDesc(Develop_CharacterCustomizeController parent, FigureType figureType, int figureNo, GameObject buttonObject) {
			this.parent = parent;
			this.figureType = figureType;
			this.figureNo = figureNo;
			this.buttonObject = buttonObject;
		}

		public GameObject buttonObject { get; private set; }
		public int figureNo { get; private set; }

		/// <summary>
		/// Forwards the click to the owning controller for the five real types; none, or a missing
		/// parent or type, does nothing.
		/// </summary>
		public void OnClick() {
			if (this.parent == null) {
				return;
			}
			if (this.figureType == null) {
				return;
			}
			switch(this.figureType) {
				case FigureType.sex:
				case FigureType.skin_color:
				case FigureType.face_type:
				case FigureType.hair_color:
				case FigureType.hair_type:
					this.parent.ChangeFigure(this);
					break;
			}
		}
	}

	/// <summary>
	/// Open needs both of these set; if either is missing it builds no icons.
	/// </summary>
	public GameObject iconPrefab;
	public UIGrid gridContainer;

	/// <summary>
	/// Loaded once in Start from the resource cache; while a table is null, Open leaves out that
	/// color row.
	/// </summary>
	BrisanixColorTable skinColorTable;
	BrisanixColorTable hairColorTable;

	/// <summary>
	/// Every descriptor built by Open, in build order; FindFigure searches it and CloseCommon
	/// clears it.
	/// </summary>
	List<ButtonDesc> aButton = new List<ButtonDesc>();

	void Start() {
		// The null checks keep a table that is already assigned from being loaded again.
		if (skinColorTable == null) {
			skinColorTable = AssetsManager.instance.LoadResourceFromCache<BrisanixColorTable>("SkinColorTable");
		}
		if (hairColorTable == null) {
			hairColorTable = AssetsManager.instance.LoadResourceFromCache<BrisanixColorTable>("HairColorTable");
		}
	}

	public override void Open ()
	{
		base.Open();

		if (iconPrefab == null) {
			return;
		}
		if (gridContainer == null) {
			return;
		}

		// The player's current figure decides which label starts red.
		BrisanixLogicPlayerData player = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();

		//sex
		string[] sexString = { "none", "male", "female", "s3", "s4", "s5" };
		// Only entries 1 and 2 of sexString are used: figureNo 1 is labelled "male" and 2
		// "female".
		for(int i = 1; i <= 2; i++) {
			int figureNo = i;
			GameObject icon = Instantiate(iconPrefab);
			// Parenting under the grid and then resetting scale and position lets UIGrid place the
			// icon when the grid is repositioned at the end.
			icon.transform.parent = this.gridContainer.gameObject.transform;
			icon.transform.localScale = new Vector3(1f, 1f, 1f);
			icon.transform.localPosition = Vector3.zero;
			NGUIBridge.ChangeLabelInChildren(icon, "Label", sexString[figureNo]);
			// Example: with figure.sex 2, the "female" label is red and the "male" label is white.
			bool check = player.figure.sex == figureNo ? true : false;
			NGUIBridge.ChangeLabelColorInChildren(icon, "Label", check ? Color.red : Color.white);
			ButtonDesc buttonDesc = new ButtonDesc(this, FigureType.sex, figureNo, icon);
			UIButton button = icon.GetComponent<UIButton>();
			// EventDelegate.Set replaces any onClick handlers already on the copied prefab with
			// this descriptor's OnClick.
			EventDelegate.Set(button.onClick, buttonDesc.OnClick);
			aButton.Add(buttonDesc);
		}
		//skin_color
		if (skinColorTable != null) {
			// Color index i is stored as figureNo i + 1, so the first table color is 1 and the
			// value 0 has no button.
			for(int i = 0; i < skinColorTable.colors.Length; i++) {
				int figureNo = i + 1;
				GameObject icon = Instantiate(iconPrefab);
				icon.transform.parent = this.gridContainer.gameObject.transform;
				icon.transform.localScale = new Vector3(1f, 1f, 1f);
				icon.transform.localPosition = Vector3.zero;
				UIButton button = icon.GetComponent<UIButton>();
				// An icon without a UIButton stays in the grid but gets no color, label or
				// descriptor.
				if (button != null) {
				 	// defaultColor and ChangeColorAll tint the button in the color it selects.
				 	button.defaultColor = skinColorTable.colors[i];
					NGUIBridge.ChangeLabelInChildren(icon, "Label", "skin\ncolor\n" + figureNo);
					NGUIBridge.ChangeColorAll(icon, skinColorTable.colors[i]);
					bool check = player.figure.skin_color == figureNo ? true : false;
					NGUIBridge.ChangeLabelColorInChildren(icon, "Label", check ? Color.red : Color.white);
					ButtonDesc buttonDesc = new ButtonDesc(this, FigureType.skin_color, figureNo, icon);
					EventDelegate.Set(button.onClick, buttonDesc.OnClick);
					aButton.Add(buttonDesc);
				}
			}
		}
		//hair_color
		if (hairColorTable != null) {
			for(int i = 0; i < hairColorTable.colors.Length; i++) {
				int figureNo = i + 1;
				GameObject icon = Instantiate(iconPrefab);
				icon.transform.parent = this.gridContainer.gameObject.transform;
				icon.transform.localScale = new Vector3(1f, 1f, 1f);
				icon.transform.localPosition = Vector3.zero;
				UIButton button = icon.GetComponent<UIButton>();
				if (button != null) {
					button.defaultColor = hairColorTable.colors[i];
					NGUIBridge.ChangeLabelInChildren(icon, "Label", "hair\ncolor\n" + figureNo);
					NGUIBridge.ChangeColorAll(icon, hairColorTable.colors[i]);
					bool check = player.figure.hair_color == figureNo ? true : false;
					NGUIBridge.ChangeLabelColorInChildren(icon, "Label", check ? Color.red : Color.white);
					ButtonDesc buttonDesc = new ButtonDesc(this, FigureType.hair_color, figureNo, icon);
					EventDelegate.Set(button.onClick, buttonDesc.OnClick);
					aButton.Add(buttonDesc);
				}
			}
		}
		//face_type
		for(int i = 1; i <= 6; i++) {
			int figureNo = i;
			GameObject icon = Instantiate(iconPrefab);
			icon.transform.parent = this.gridContainer.gameObject.transform;
			icon.transform.localScale = new Vector3(1f, 1f, 1f);
			icon.transform.localPosition = Vector3.zero;
			NGUIBridge.ChangeLabelInChildren(icon, "Label", "face\n" + figureNo);
			bool check = player.figure.face_type == figureNo ? true : false;
			NGUIBridge.ChangeLabelColorInChildren(icon, "Label", check ? Color.red : Color.white);
			ButtonDesc buttonDesc = new ButtonDesc(this, FigureType.face_type, figureNo, icon);
			UIButton button = icon.GetComponent<UIButton>();
			EventDelegate.Set(button.onClick, buttonDesc.OnClick);
			aButton.Add(buttonDesc);
		}
		//hair_type
		for(int i = 1; i <= 5; i++) {
			int figureNo = i;
			GameObject icon = Instantiate(iconPrefab);
			icon.transform.parent = this.gridContainer.gameObject.transform;
			icon.transform.localScale = new Vector3(1f, 1f, 1f);
			icon.transform.localPosition = Vector3.zero;
			NGUIBridge.ChangeLabelInChildren(icon, "Label", "hair\n" + figureNo);
			bool check = player.figure.hair_type == figureNo ? true : false;
			NGUIBridge.ChangeLabelColorInChildren(icon, "Label", check ? Color.red : Color.white);
			ButtonDesc buttonDesc = new ButtonDesc(this, FigureType.hair_type, figureNo, icon);
			UIButton button = icon.GetComponent<UIButton>();
			EventDelegate.Set(button.onClick, buttonDesc.OnClick);
			aButton.Add(buttonDesc);
		}
		// Asks UIGrid to lay out all the newly added icons.
		gridContainer.repositionNow = true;
	}

	/// <summary>
	/// Writes the tapped value into the matching player.figure field and keeps the old value for
	/// repainting; tapping the current choice changes nothing and sends nothing.
	/// </summary>
	public void ChangeFigure(ButtonDesc buttonDesc)
	{
		PlayersChangeFigure.Request request = new PlayersChangeFigure.Request();
		BrisanixLogicPlayerData player = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
		if (buttonDesc.figureType == null) {
			return;
		}
		int oldFigureNo = 0;
		int newFigureNo = buttonDesc.figureNo;
		switch(buttonDesc.figureType) {
			case FigureType.sex:
				oldFigureNo = player.figure.sex;
				if (oldFigureNo != newFigureNo) {
					player.figure.sex = newFigureNo;
				}
				break;
			case FigureType.skin_color:
				oldFigureNo = player.figure.skin_color;
				if (oldFigureNo != newFigureNo) {
					player.figure.skin_color = newFigureNo;
				}
				break;
			case FigureType.face_type:
				oldFigureNo = player.figure.face_type;
				if (oldFigureNo != newFigureNo) {
					player.figure.face_type = newFigureNo;
				}
				break;
			case FigureType.hair_color:
				oldFigureNo = player.figure.hair_color;
				if (oldFigureNo != newFigureNo) {
					player.figure.hair_color = newFigureNo;
				}
				break;
			case FigureType.hair_type:
				oldFigureNo = player.figure.hair_type;
				if (oldFigureNo != newFigureNo) {
					player.figure.hair_type = newFigureNo;
				}
				break;
		}
		// An old value of 0 has no button, so only the new label is repainted before the request
		// is sent. Example: hair_type 0, tap hair 3, and hair_type becomes 3 and is sent.
		if (oldFigureNo != newFigureNo) {
			NGUIBridge.ChangeLabelColorInChildren(buttonDesc.buttonObject, "Label", Color.red);
			GameObject oldButtonObject = FindFigure(buttonDesc.figureType.Value, oldFigureNo);
			if (oldButtonObject != null) {
				NGUIBridge.ChangeLabelColorInChildren(oldButtonObject, "Label", Color.white);
			}
			// All five fields are copied from the updated local figure, so the request carries the
			// whole figure and not only the changed field.
			request.sex = player.figure.sex;
			request.skin_color = player.figure.skin_color;
			request.face_type = player.figure.face_type;
			request.hair_color = player.figure.hair_color;
			request.hair_type = player.figure.hair_type;
			// The local figure and the labels are already changed before this call, and the
			// callback does nothing with the response or the error.
			BrisanixServiceManager.service.gsConnection.PlayersChangeFigure(request,
			                                                              delegate(PlayersChangeFigure.Response response, AsyncRequestError err) {
			});
		}
	}
	/// <summary>
	/// Searches aButton in order and returns the first matching icon, or null when none matches.
	/// </summary>
	private GameObject FindFigure(FigureType figureType, int figureNo){
		GameObject result = null;
		foreach(ButtonDesc buttonDesc in aButton) {
			if (buttonDesc.figureType == figureType && buttonDesc.figureNo == figureNo) {
				result = buttonDesc.buttonObject;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Destroys every icon under the grid and empties aButton, so no descriptor points at a
	/// destroyed icon and the next Open starts from nothing.
	/// </summary>
	protected override void CloseCommon() {
		if (gridContainer != null) {
			foreach(Transform child in gridContainer.transform) {
				Destroy(child.gameObject);
			}
		}
		aButton.Clear();
	}

}
