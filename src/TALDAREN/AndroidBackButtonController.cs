/*
 * Routes the device back key, which Unity reports as KeyCode.Escape, through a priority-ordered
 * table of handler objects; the first handler that returns true consumes the press. The table is a
 * SortedDictionary keyed by Priority values, so lower numbers are asked first. It starts filled
 * with built-in handlers. Callers can add, remove or reset handlers at runtime. A shared static
 * counter can suspend all handling across every controller instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace TALDAREN
{
public class AndroidBackButtonController : MonoBehaviour
{
	/// <summary>
	/// Numeric values are the table keys, so their order is the order handlers are asked; Rapid and
	/// EditRoom get no built-in handler and only have entries if something registers under them.
	/// </summary>
	public enum Priority
	{
		/// <summary>
		/// Zero is the smallest key, so handlers registered here run before every built-in one.
		/// </summary>
		Immediate = 0,
		CameraInput,
		Rapid,
		Loading,
		Dialog,
		Page,
		AllInput,
		StrangerRoom,
		FloorRoom,
		EditRoom,
		/// <summary>
		/// The large gap keeps the exit-dialog fallback after any priority added between the named
		/// ones.
		/// </summary>
		EndDefault = 9999,
	}

	#region public関数

	/// <summary>
	/// 有効なのか
	/// </summary>
	public static bool isAvailable
	{
		// The counter is static, so the flag is shared by every controller instance. Setting false
		// increments the counter and setting true decrements it, floored at 0. The flag reads true
		// only at 0. Example: false, false, true leaves it at 1, still unavailable; one more true
		// brings it back to 0.
		get	{	return (m_AvailableCounter <= 0);	}
		set	{	m_AvailableCounter = Mathf.Clamp(m_AvailableCounter + (value ? -1 : 1), 0, int.MaxValue);	}
	}

	/// <summary>
	/// awake
	/// </summary>
	private void Awake()
	{
		// Awake runs even on a component disabled in the scene, so this makes sure Update gets
		// called.
		enabled = true;
	}

	/// <summary>
	/// リスナー登録
	/// </summary>
	public void RegisterEventListener(Priority priority, AndroidBackButtonEventListener listener)
	{
		// A null table is rebuilt from the defaults before anything is added, so the built-in
		// handlers come back too.
		if(null == m_EventListeners)
		{
			m_EventListeners = DEFAULT_LISTENER_LIST;
		}

		if(null == listener)
		{
			return;
		}

		List<AndroidBackButtonEventListener> listeners = null;
		// A missing or null list for this priority is replaced by a new one-element list; any
		// other list is appended to.
		if(!m_EventListeners.TryGetValue((int)priority, out listeners) || null == listeners)
		{
			m_EventListeners.Remove((int)priority);

			listeners = new List<AndroidBackButtonEventListener>(){ listener };

			m_EventListeners.Add((int)priority, listeners);

			return;
		}

		// 重複する可能性あり・・・
		if(listeners.Contains(listener))
		{
			// Duplicates are only rejected within one priority, so the same listener can still be
			// registered under several priorities.
			return;
		}

		// 要素追加
		listeners.Add(listener);

		// Both outcomes of this check return right after the add, so the listener is kept either
		// way.
		if(Convert.ToInt32(MAX_MULTIPLE_SORT_NUM) <= listeners.Count)
		{
			return;
		}
	}

	/// <summary>
	/// リスナー解除
	/// </summary>
	public void UnregisterEventListener(AndroidBackButtonEventListener listener)
	{
		// Removes the first occurrence found, scanning priorities in ascending order, and stops
		// there.
		if(null == m_EventListeners)
		{
			m_EventListeners = DEFAULT_LISTENER_LIST;
		}

		if(null == listener)
		{
			return;
		}

		// 登録したプライオリティ検索
		foreach(var list in m_EventListeners)
		{
			List<AndroidBackButtonEventListener> wkListeners = list.Value;
			// A null or empty list is dropped and the search restarts by recursion, because the
			// dictionary changed and its enumeration cannot continue.
			if(null == wkListeners || wkListeners.Count <= 0)
			{
				// リスナー消去してしまう・・・
				m_EventListeners.Remove(list.Key);

				// 再帰
				UnregisterEventListener(listener);

				return;
			}

			// 登録したプライオリティ消去
			if(wkListeners.Remove(listener))
			{
				// 要素が無くなったら消す
				if(wkListeners.Count <= 0)
				{
					// Emptied lists are removed, so a later registration at this priority creates
					// a fresh list.
					m_EventListeners.Remove(list.Key);
				}

				return;
			}
		}
	}

	/// <summary>
	/// リスナー消去
	/// </summary>
	public void UnregisterEventListener(AndroidBackButtonController.Priority priority, AndroidBackButtonEventListener listener)
	{
		// Like the single-argument overload, but only looks at the given priority.
		if(null == m_EventListeners)
		{
			m_EventListeners = DEFAULT_LISTENER_LIST;
		}

		if(null == listener)
		{
			return;
		}

		List<AndroidBackButtonEventListener> wkListeners = null;
		// A priority with no list has nothing to remove.
		if(!m_EventListeners.TryGetValue((int)priority, out wkListeners) || null == wkListeners)
		{
			m_EventListeners.Remove((int)priority);

			return;
		}
		else
		{
			// 登録しているリスナー無い
			if(null == wkListeners || wkListeners.Count <= 0)
			{
				m_EventListeners.Remove((int)priority);

				return;
			}
		}

		// リスナー消去
		if(wkListeners.Remove(listener))
		{
			// 要素が無くなったら消す
			if(wkListeners.Count <= 0)
			{
				m_EventListeners.Remove((int)priority);
			}
		}
	}

	/// <summary>
	/// リスナー全消去
	/// </summary>
	public void ClearEventListener()
	{
		// Resets to a freshly built default table rather than an empty one, so the built-in
		// handlers are back after this call.
		m_EventListeners = DEFAULT_LISTENER_LIST;
	}

	/// <summary>
	/// リスナー全消去(指定した番号のみ)
	/// </summary>
	public void ClearEventListener(AndroidBackButtonController.Priority priority)
	{
		// Drops the whole priority, including a built-in handler stored there.
		m_EventListeners.Remove((int)priority);
	}

	// リスナー登録用テーブルのマックス
	private const int MAX_MULTIPLE_SORT_NUM = 10;

	/// <summary>
	/// default
	/// </summary>
	static private SortedDictionary<int, List<AndroidBackButtonEventListener>> DEFAULT_LISTENER_LIST
	{
		get
		{
			// A new table with new handler instances is built on every read, so each reset also
			// resets handler state such as the exit dialog's open flag.
			SortedDictionary<int, List<AndroidBackButtonEventListener>> retLists = new SortedDictionary<int, List<AndroidBackButtonEventListener>>();
			retLists.Add((int)Priority.CameraInput, new List<AndroidBackButtonEventListener>(){ new AndroidBackButtonForCameraInput() });			
			retLists.Add((int)Priority.Loading, new List<AndroidBackButtonEventListener>(){ new AndroidBackButtonForLoading() });
			retLists.Add((int)Priority.Dialog, new List<AndroidBackButtonEventListener>(){ new AndroidBackButtonForDialiog() });
			retLists.Add((int)Priority.Page, new List<AndroidBackButtonEventListener>(){ new AndroidBackButtonForPage() });
			retLists.Add((int)Priority.AllInput, new List<AndroidBackButtonEventListener>(){ new AndroidBackButtonForAllInput() });
			retLists.Add((int)Priority.StrangerRoom, new List<AndroidBackButtonEventListener>(){ new AndroidBackButtonForStrangerRoom() });
			retLists.Add((int)Priority.FloorRoom, new List<AndroidBackButtonEventListener>(){ new AndroidBackButtonForFloorEdit() });
			retLists.Add((int)Priority.EndDefault, new List<AndroidBackButtonEventListener>(){ new AndroidBackButtonForEndDefault() });
			return retLists;
		}
	}

	#endregion

	#region private

	/// <summary>
	/// 更新
	/// </summary>
	private void Update()
	{
		// 機能しない
		if(!isAvailable)
		{
			return;
		}

		// AndroidのみButtonセットしてる
		if(!Input.GetKeyDown(KeyCode.Escape))
		{
			return;
		}

		// Only a key-down frame triggers notification, so holding the key fires once.
		NotifyEventListener();
	}

	/// <summary>
	/// リスナーを通知
	/// </summary>
	private void NotifyEventListener()
	{
		if(null == m_EventListeners)
		{
			m_EventListeners = DEFAULT_LISTENER_LIST;
		}

		// 登録 is nothing
		if(m_EventListeners.Count <= 0)
		{
			return;
		}

		// Holds the listener currently being called so the catch block knows which one threw.
		int nowPriority = -1;
		AndroidBackButtonEventListener currentListener = null;

		try
		{
			// Handlers are run from a copy of the dictionary, so they can register or unregister
			// during a callback without breaking this enumeration; the lists themselves are still
			// shared.
			Dictionary<int, List<AndroidBackButtonEventListener>> wkLists = new Dictionary<int, List<AndroidBackButtonEventListener>>(m_EventListeners);
			foreach(var list in wkLists)
			{
				nowPriority = list.Key;

				List<AndroidBackButtonEventListener> wkListeners = list.Value;
				if(null == wkListeners || wkListeners.Count <= 0)
				{
				}
				else
				{
					// Walks each list from the end, so the most recently registered listener at a
					// priority is asked first.
					for(int i = wkListeners.Count - 1; 0 <= i; i--)
					{
						currentListener = wkListeners[i];
						if(currentListener.OnAndroidBackButtonPressed())
						{
							return;
						}
					}
				}
			}
		}
		catch(Exception)
		{

			// The throwing listener is removed and the same press is dispatched again from the
			// start, so listeners that already returned false are asked a second time.
			UnregisterEventListener(currentListener);

			NotifyEventListener();
		}
	}

	/// <summary>
	/// Camera入力
	/// </summary>
	private class AndroidBackButtonForCameraInput : AndroidBackButtonEventListener
	{
		/// <summary>
		/// Consumes the press while the main UICamera reports click restriction; otherwise it
		/// passes the press on.
		/// </summary>
		public bool OnAndroidBackButtonPressed()
		{
			if(null == UICamera.mainCamera)
			{
				return false;
			}

			UICamera wkUICamera = ((Component)UICamera.mainCamera).GetComponent<UICamera>();
			if(null == wkUICamera)
			{
				return false;
			}
			if(wkUICamera.BrisanixIsOnClickRestriction())
			{
				return true;
			}

			return false;
		}
	}

	/// <summary>
	/// Loading
	/// </summary>
	private class AndroidBackButtonForLoading : AndroidBackButtonEventListener
	{
		/// <summary>
		/// Swallows the press while a load or a wipe transition is running, which keeps the later
		/// dialog, page and exit handlers from acting mid-transition.
		/// </summary>
		public bool OnAndroidBackButtonPressed()
		{
			if(null != GameSystemManager.instance && GameSystemManager.instance.IsLoading())
			{
				return true;
			}
			if(null != WipeCtrl.instance && WipeCtrl.instance.IsActive())
			{
				return true;
			}

			return false;
		}
	}

	/// <summary>
	/// Dialog
	/// </summary>
	public class AndroidBackButtonForDialiog : AndroidBackButtonEventListener
	{
		public bool OnAndroidBackButtonPressed()
		{
			if(null == DialogManager.instance)
			{
				return false;
			}

			// ダイアログが出てない
			if(!DialogManager.instance.isDialogVisible)
			{
				return false;
			}

			// Undoes the visible dialog and consumes the press; with no dialog shown the press
			// falls through.
			DialogManager.instance.UndoActiveDialog();
			return true;
		}
	}

	/// <summary>
	/// Page
	/// </summary>
	private class AndroidBackButtonForPage : AndroidBackButtonEventListener
	{
		/// <summary>
		/// An open announcement is closed before any page is undone. A page undo only happens when
		/// a page is visible.
		/// </summary>
		public bool OnAndroidBackButtonPressed()
		{
			 if(null == BrisanixGameSystemManager.instance)
			{
				return false;
			}

			if(null != BrisanixAnnounceController.instance && BrisanixAnnounceController.instance.isOpen)
			{
				BrisanixAnnounceController.instance.Close();
				return true;
			}

			if(!BrisanixGameSystemManager.instance.IsPageVisible())
			{
				return false;
			}
			BrisanixGameSystemManager.instance.UndoPageOperation();

			return true;
		}
	}

	/// <summary>
	/// AllInput
	/// </summary>
	private class AndroidBackButtonForAllInput : AndroidBackButtonEventListener
	{
		/// <summary>
		/// Consumes the press while all input is disabled; otherwise passes it on.
		/// </summary>
		public bool OnAndroidBackButtonPressed()
		{
			if(null == BrisanixGameSystemManager.instance)
			{
				return false;
			}

			// 入力制限中無い
			if(!BrisanixGameSystemManager.instance.IsAllInputEnabled())
			{
				return true;
			}

			return false;
		}
	}

	/// <summary>
	/// お隣の部屋
	/// </summary>
	private class AndroidBackButtonForStrangerRoom : AndroidBackButtonEventListener
	{
		/// <summary>
		/// Only acts in the ViewRoom scene. There it returns to EditRoom, or just swallows the
		/// press while a wipe is active or fading out.
		/// </summary>
		public bool OnAndroidBackButtonPressed()
		{
			if(null == GameInfoBrisanix.instance)
			{
				return false;
			}

			if(null == SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance)
			{
				return false;
			}

			// お隣の部屋
			if(GameInfoBrisanix.instance.currentScene == Scene.ViewRoom)
			{
				// wipe中
				if(null != WipeCtrl.instance && (WipeCtrl.instance.IsActive() || WipeCtrl.instance.IsFadeingOut()))
				{
					return true;
				}

				// マイルームへ移行
				SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.LoadLevel(Scene.EditRoom);

				return true;
			}

			return false;
		}
	}

	/// <summary>
	/// 床作成
	/// </summary>
	private class AndroidBackButtonForFloorEdit : AndroidBackButtonEventListener
	{
		/// <summary>
		/// Always passes the press on to later priorities.
		/// </summary>
		public bool OnAndroidBackButtonPressed()
		{
			return false;
		}
	}

	/// <summary>
	/// デフォルト
	/// </summary>
	private class AndroidBackButtonForEndDefault : AndroidBackButtonEventListener
	{
		private bool isOpenExitDialog = false;
		/// <summary>
		/// Always consumes the press, even when no DialogManager exists and nothing is shown.
		/// </summary>
		public bool OnAndroidBackButtonPressed()
		{
			ShowAppExitDialog();

			return true;
		}

		private void ShowAppExitDialog()
		{
			if(null == DialogManager.instance)
			{
				return;
			}

			// Acts as a semaphore so repeated presses do not stack several exit dialogs.
			if(isOpenExitDialog)
			{
				return;
			}
			isOpenExitDialog = true;

			DialogManager.DialogBase dialog = new BrisanixAppExitDialog();
			DialogManager.instance.StartCoroutine(DialogManager.instance.Exec(dialog, false, (string buttonName) => {
				// セマフォ解除
				isOpenExitDialog = false;

				if("OKButton" != buttonName)
				{
					return;
				}

				// Quits only when the pressed button name is exactly "OKButton".
				Application.Quit();
			}));
		}
	}

	/// <summary>
	/// 有効なのか
	/// </summary>
	private static int m_AvailableCounter = 0;

	/// <summary>
	/// リスナーテーブル
	/// </summary>
	private SortedDictionary<int, List<AndroidBackButtonEventListener>> m_EventListeners = DEFAULT_LISTENER_LIST;

	#endregion
}
}
