using System.Collections.Generic;
using UnityEngine;
using TALDAREN;

/// <summary>
/// The game's system manager: the loading screen of GameSystemManager plus the input locks
/// (touch input and GUI interaction, each held by handles), the pages open on screen, the
/// 3D icons and the pause of the game.
/// </summary>
public class BrisanixGameSystemManager : GameSystemManager
{
	public static new BrisanixGameSystemManager instance
	{
		get
		{
			BrisanixGameSystemManager mgr = GameSystemManager.instance as BrisanixGameSystemManager;
			return mgr != null ? mgr : SingletonMonoBehaviour<BrisanixGameSystemManager>.instance;
		}
	}

	/// <summary>
	/// Pauses the game while a system dialog is up: the time scale is kept and set back on Play.
	/// Pause calls nest, so the game runs again after as many Plays.
	/// </summary>
	public static class PauseCtrl
	{
		private static int pauseCount = 0;
		private static float savedTimeScale = 1f;

		public static void Pause()
		{
			if (pauseCount == 0)
			{
				savedTimeScale = Time.timeScale;
				Time.timeScale = 0f;
			}
			pauseCount++;
		}

		public static void Play()
		{
			if (pauseCount == 0) return;
			pauseCount--;
			if (pauseCount == 0)
			{
				Time.timeScale = savedTimeScale;
			}
		}

		public static void Clear()
		{
			if (pauseCount > 0)
			{
				Time.timeScale = savedTimeScale;
			}
			pauseCount = 0;
		}
	}

	// A handle of -1 asks for a new one; every handle given out locks until it is given back.
	private HashSet<int> inputLocks = new HashSet<int>();
	private HashSet<int> guiLocks = new HashSet<int>();
	private int lastHandle = 0;
	private List<IPageHandle> visiblePages = new List<IPageHandle>();
	private bool show3DIcons = true;

	private int Lock(HashSet<int> locks, int handle)
	{
		if (handle < 0)
		{
			handle = ++lastHandle;
		}
		locks.Add(handle);
		return handle;
	}

	public int DisableInput(int handle = -1)
	{
		return Lock(inputLocks, handle);
	}

	public void EnableInput(int handle)
	{
		inputLocks.Remove(handle);
	}

	public int DisableGUIInteraction(int handle = -1)
	{
		return Lock(guiLocks, handle);
	}

	public void EnableGUIInteraction(int handle)
	{
		guiLocks.Remove(handle);
	}

	public bool IsInputEnabled()
	{
		return inputLocks.Count == 0;
	}

	public bool IsGUIInputEnabled()
	{
		return guiLocks.Count == 0;
	}

	public bool IsAllInputEnabled()
	{
		return IsInputEnabled() && IsGUIInputEnabled();
	}

	public void AllLockReset()
	{
		inputLocks.Clear();
		guiLocks.Clear();
	}

	public void OnSetPageActive(bool active, IPageHandle page)
	{
		visiblePages.Remove(page);
		if (active)
		{
			visiblePages.Add(page);
		}
	}

	public bool IsPageVisible()
	{
		return visiblePages.Count > 0;
	}

	/// <summary>
	/// The back key acts on the page opened last.
	/// </summary>
	public void UndoPageOperation()
	{
		if (visiblePages.Count > 0)
		{
			visiblePages[visiblePages.Count - 1].Undo();
		}
	}

	public void Show3DIcons()
	{
		show3DIcons = true;
	}

	public void Hide3DIcons()
	{
		show3DIcons = false;
	}

	public bool IsShow3DIcons()
	{
		return show3DIcons;
	}

	protected override void OnLevelWasLoaded(int level)
	{
		base.OnLevelWasLoaded(level);
		visiblePages.Clear();
	}
}
