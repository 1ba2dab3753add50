/*
 * Shows a spawned defensive unit through its own camera, confined to a rectangle given in UI
 * space. Setup spawns the unit, turns the camera on and fits its viewport to the rectangle. The
 * viewport overloads convert that rectangle into the camera's normalized rect, and Cleaup hides
 * the camera and removes the unit. The camera and UIRoot are looked up lazily and cached. The last
 * rectangle is kept so that the parameterless overload can apply it again.
 */
using UnityEngine;

public class DefensiveUnitPreview
{
	private DefensiveUnitGen.UnitHandle	m_UnitHandle	= null;
	private Camera	m_CachedCamera						= null;
	private UIRoot	m_CachedUIRoot						= null;
	private Rect	m_CachedViewportRect				= new Rect( 0.0f, 0.0f, 0.0f, 0.0f );

	/// <summary>
	/// The lookup is repeated on each access until the camera is found, and the result is cached
	/// after that.
	/// </summary>
	private Camera camera { get {
		if( m_CachedCamera != null ) { return m_CachedCamera; }
		return m_CachedCamera	= TALDAREN.Utility.FindComponentAll<Camera>( GameObject.Find( "World" ), "DefensiveObjInfoCamera" );
	} }
	private UIRoot uiRoot { get {
		if( m_CachedUIRoot != null ) { return m_CachedUIRoot; }
		return m_CachedUIRoot	= GameObject.FindObjectOfType<UIRoot>();
	} }

	public bool	Setup( int unitType, int lv, Rect rect )
	{
		// The rectangle is stored before any check, so SetCameraViewport() can reuse it even when
		// Setup fails.
		m_CachedViewportRect	= rect;

		DefensiveUnitGen	unitGen	= GameObject.FindObjectOfType<DefensiveUnitGen>();
		if( unitGen == null ) { return false; }

		m_UnitHandle	= unitGen.Spawn( unitType, lv );
		if( m_UnitHandle == null ) { return false; }
		// A missing camera still returns false after the unit has already been spawned; Cleaup
		// removes that unit through the handle.
		if( camera == null ) { return false; }
		camera.gameObject.SetActive( true );
		SetCameraViewport( camera, rect );

		return	true;
	}
	public void	Cleaup()
	{
		if( camera != null ) { camera.gameObject.SetActive( false ); }
		if( m_UnitHandle != null ) { m_UnitHandle.Remove(); }
	}
	public void	SetCameraViewport()
	{
		SetCameraViewport( camera, m_CachedViewportRect );
	}
	public void	SetCameraViewport( Rect rect )
	{
		m_CachedViewportRect	= rect;
		SetCameraViewport( camera, rect );
	}
	public void	SetCameraViewport( Camera camera, Rect rect )
	{
		if( camera == null ) { return; }
		if( uiRoot == null ) { return; }

		// rect is in UIRoot units with its origin at the screen centre. For example, manualHeight
		// 720 on a 1280x720 screen gives a width of 1280. The rect (-200,-100,400,200) then maps
		// to left 440/1280=0.344 and bottom 260/720=0.361, with a size of 0.3125 x 0.278.
		float height= uiRoot.manualHeight;
		float width	= uiRoot.manualHeight * ((float)Screen.width / Screen.height);
		
		float halfW	= width * 0.5f;
		float halfH	= height * 0.5f;

		float left		= halfW + rect.x;
		float right		= halfW + rect.xMax;
		float bottom	= halfH + rect.y;
		float top		= halfH + rect.yMax;

		float left_ratio	= left / width;
		float right_ratio	= right / width;
		float bottom_ratio	= bottom / height;
		float top_ratio		= top / height;
		
		camera.rect	= new Rect( left_ratio, bottom_ratio, right_ratio - left_ratio, top_ratio - bottom_ratio );
	}
}
