/*
 * Shows an info page for the selected guild portal, together with a preview of a spawned defensive
 * unit drawn by its own camera. Open reads the selection, fills the page through the nested
 * PageView, then calls Setup, which spawns the unit and fits the camera's viewport over the
 * facility icon sprite. CloseCommon resets the view, then Cleaup hides the camera and removes the
 * unit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Brisanix;

public class GuildInfoController : PageControllerBase<GuildInfoController>
{
	private BrisanixLogicUGuildPortal guild;
	private PageView view = new PageView();

	public override void Open()
	{
		// Opening stops before base.Open when nothing is selected or its logic is null; the
		// explicit cast throws instead if the logic is another type.
		var selected = TALDAREN.GameController.instance.selected;
		if (selected == null) return;
		guild = (BrisanixLogicUGuildPortal)selected.logic;
		if (guild == null) return;
		base.Open();
		view.Init (this);
		view.Open (guild);
		// Must come after view.Init, because compFacilityIconSprite is only assigned there.
		Setup (guild.unitType, guild.level, TALDAREN.NGUIBridge.GetSpriteRect(view.compFacilityIconSprite));
	}
	
	protected override void CloseCommon()
	{
		view.Close();
		// Hides the preview camera and removes the spawned unit before the guild reference is
		// dropped.
		Cleaup ();
		guild = null;
		base.CloseCommon();
	}

	public override void Undo()
	{
		// Undo is ignored while any input is disabled.
		if (BrisanixGameSystemManager.instance.IsAllInputEnabled())
		{
			base.Undo();
		}
	}
	
	public override void ClickButton(UIButton uiButton)
	{
		switch (uiButton.name)
		{
		case "CloseButton":
			Close();
			break;
		}
	}

	#region DO
		
	private DefensiveUnitGen.UnitHandle	m_UnitHandle;
	/// <summary>
	/// Found by name under the World object on first use and then cached; while it is not found,
	/// each access searches again.
	/// </summary>
	private Camera camera
	{
		get
		{
			if (null != m_CachedCamera) { return m_CachedCamera; }
			return m_CachedCamera = TALDAREN.Utility.FindComponentAll<Camera>(GameObject.Find("World"), "DefensiveObjInfoCamera");
		}
	}

	private Camera					m_CachedCamera;
	private Rect					m_CachedViewportRect = new Rect(0f, 0f, 0f, 0f);
	
	/// <summary>
	/// The rect is stored first so that the parameterless SetCameraViewport can reapply it; returns
	/// false if no DefensiveUnitGen exists, spawning fails or the camera is missing.
	/// </summary>
	public bool Setup(int unitType, int lv, Rect rect)
	{
		m_CachedViewportRect = rect;
		DefensiveUnitGen defensiveUnitGen = UnityEngine.Object.FindObjectOfType<DefensiveUnitGen>();
		if (null == defensiveUnitGen) { return false; }
		m_UnitHandle = defensiveUnitGen.Spawn(unitType, lv);
		if (m_UnitHandle == null) { return false; }
		if (null == camera) { return false; }
		camera.gameObject.SetActive(true);
		SetCameraViewport(camera, rect);
		return true;
	}

	public void  Cleaup(){
		if (null != camera) { camera.gameObject.SetActive(false); }
		if (m_UnitHandle != null) { m_UnitHandle.Remove(); }
	}
	
	public void SetCameraViewport()
	{
		SetCameraViewport(camera, m_CachedViewportRect);
	}
	
	public void SetCameraViewport(Rect rect)
	{
		m_CachedViewportRect = rect;
		SetCameraViewport(camera, rect);
	}

	
	public void SetCameraViewport(Camera camera, Rect rect)
	{
		if (null == camera) { return; }
		UIRoot uIRoot = GameInfoBrisanix.instance.uiRoot;
		if (null == uIRoot) { return; }
		int manualHeight = uIRoot.manualHeight;
		// The UI height is fixed, so the width follows the screen aspect; rect is given in these
		// UI units with the origin at the centre.
		float manualWidth = uIRoot.manualHeight * ((float)Screen.width / Screen.height);
		float manualWidthOffset = manualWidth * 0.5f;
		float manualHeightOffset = (float)manualHeight * 0.5f;
		float x1 = manualWidthOffset + rect.x;
		float x2 = manualWidthOffset + rect.xMax;
		float y1 = manualHeightOffset + rect.y;
		float y2 = manualHeightOffset + rect.yMax;
		// Moves the origin to the bottom left and normalizes: with height 640 on a 1136x640
		// screen, a 200x100 rect at (-100, -50) gives x 468/1136≈0.41 and y 270/640≈0.42.
		float cameraX1 = x1 / manualWidth;
		float cameraX2 = x2 / manualWidth;
		float cameraY1 = y1 / manualHeight;
		float cameraY2 = y2 / manualHeight;
		camera.rect = new Rect(cameraX1, cameraY1, cameraX2 - cameraX1, cameraY2 - cameraY1);
	}
	
	#endregion

	#region Page

	private class PageView : PageViewBase
	{
		private bool isInitialized;
		private GameObject pageContainer;
		private GameObject infoPageContainer;
		private GameObject goBg1Sprite;
		private GameObject goBg2Sprite;
		private GameObject goBackButton;
		private GameObject goDustBox;
		private GameObject goSubstituteBgSprite;
		
		private UIAtlasCache atlasCache = new UIAtlasCache("Atlas/");
		public UISprite compFacilityIconSprite;

		public override void Init(IPageController pageController)
		{
			// Child lookups run only on the first Init, and later opens reuse them.
			if (!isInitialized)
			{
				isInitialized = true;
				pageContainer = pageController.pageContainer;
				infoPageContainer = TALDAREN.Utility.FindChild(pageContainer, "GuildPortalContainer");
				goDustBox = TALDAREN.Utility.FindChild(pageContainer, "DustBox");
				goSubstituteBgSprite = TALDAREN.Utility.FindChild(pageContainer, "SubstituteBgSprite");
				goBackButton = TALDAREN.Utility.FindChild(pageContainer, "BackButton");
				goBg1Sprite = TALDAREN.Utility.FindChild(pageContainer, "LegendaryBgClSprite");
				goBg2Sprite = TALDAREN.Utility.FindChild(pageContainer, "BgClSprite");
				compFacilityIconSprite = TALDAREN.Utility.GetComponentDeep<UISprite>(pageContainer, "FacilityIconSprite");
				compFacilityIconSprite.spriteName = string.Empty;
			}
		}

		public void Open(BrisanixLogicUGuildPortal guild)
		{
			infoPageContainer.SetActive(true);
			goDustBox.SetActive(false);
			goBg1Sprite.SetActive(true);
			goBg2Sprite.SetActive(true);
			goBackButton.SetActive(false);
			var name= Worker.WorkerMasterData.instance.buildingMaster[103001].localizeName;
			TALDAREN.NGUIBridge.ChangeLabel (pageContainer, "Header1Label", TALDAREN.LocalizeManager.Get("Defenses_Info_022_001",
			                                                                                   new System.Collections.ArrayList() { name, string.Empty + guild.level }));
			TALDAREN.NGUIBridge.ChangeLabel(pageContainer, "CostValueLabel", guild.GuildSummonEquipmentCost.ToString());
			// searchRange is halved and shown with one decimal, so 15 becomes "7.5".
			TALDAREN.NGUIBridge.ChangeLabel(pageContainer, "CordEnemyLabel", TALDAREN.LocalizeManager.Get("Defenses_Info_010_005", (guild.searchRange/2f).ToString("0.0")));
		
		}

		public void Close()
		{
			infoPageContainer.SetActive(true);
			goBg1Sprite.SetActive(true);
			goBg2Sprite.SetActive(true);
		}
	}

	#endregion		
}
