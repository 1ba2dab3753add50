/*
 * Runs modal dialogs one at a time as coroutines, tracking the open dialog in activeDialog and the
 * one still closing in beforeDialog. Each Exec overload starts a private coroutine that first
 * calls TryOpenDialog. That call waits out the previous dialog's close, then either force-closes
 * the current dialog or discards the new one, depending on priority. Message dialogs close once
 * their tween finishes or times out, and wait dialogs close once isDone is set. DialogBase dialogs
 * copy template open and close tweeners, poll DialogUpdate and report the pressed button name to a
 * callback. DialogRoot and its subclasses load prefabs, put a screen mask button behind the
 * dialog, and record completion in isDone and buttonName.
 */
namespace TALDAREN
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	
	public class DialogManager : SingletonMonoBehaviour<DialogManager>
	{
		//---------------------------------------------------------------------------------------------
		// const
		//---------------------------------------------------------------------------------------------
		public const string MaskButtonName = ".DialogManager.MaskButtonName";
		/// <summary>
		/// Together with MaskButtonName, these reserved names are passed to callbacks instead of a
		/// real button name, for the back key, a failed open and a forced close.
		/// </summary>
		public const string DeviceBackButtonName = ".DialogManager.DeviceBackButtonName";
		public const string ErrorNotOpen = ".DialogManager.ErrorNotOpen";
		public const string ErrorForceClose = ".DialogManager.ErrorForceClose";

		//---------------------------------------------------------------------------------------------
		// member
		//---------------------------------------------------------------------------------------------
		private DialogRoot activeDialog;
		/// <summary>
		/// The dialog that closed most recently; its object may still exist while its close tween
		/// runs, and WaitBeforeDialog waits for it before the next dialog is shown.
		/// </summary>
		private DialogRoot beforeDialog;
		/// <summary>
		/// Time.time of the last close, or of when the previous dialog's object disappeared;
		/// WaitBeforeDialog keeps a 0.3 second gap after it.
		/// </summary>
		private float lastClosedTime;
		/// <summary>
		/// Template object whose child UITweeners ExecDialog copies onto each DialogBase dialog as
		/// its open animation; closeTweener is used the same way for closing.
		/// </summary>
		public GameObject openTweener;
		private UITweener[] aOpenTweener;
		public GameObject closeTweener;
		private UITweener[] aCloseTweener;

		/// <summary>
		/// True unless name is one of the four reserved names, that is, when the name came from a
		/// button inside the dialog rather than the mask, back key or an error.
		/// </summary>
		public bool IsButtonNameInDialog( string name )
		{
			return !( name == MaskButtonName.ToString() || name == DeviceBackButtonName.ToString() || name == ErrorNotOpen.ToString() || name == ErrorForceClose.ToString() );
		}

		//---------------------------------------------------------------------------------------------
		// property
		//---------------------------------------------------------------------------------------------
		public bool isActive
		{
			get { return activeDialog != null; }
		}

		/// <summary>
		/// Stays true after the active dialog has ended, as long as the previous dialog's object
		/// still exists during its close tween.
		/// </summary>
		public bool isDialogVisible
		{
			get { return isActive || ( beforeDialog != null && beforeDialog.dialogGameObject != null ); }
		}

		/// <summary>
		/// SystemLow is 1000, so only dialogs with a priority of 1000 or more count, such as
		/// SystemLow and SystemHigh.
		/// </summary>
		public bool isSystemDialogVisible
		{
			get { return isActive && activeDialog.priority >= (int)DialogRoot.Priority.SystemLow; }
		}

		/// <summary>
		/// ExecDialog ends on this flag only when useMaskButton is true; TryOpenDialog clears it
		/// before each open, so an earlier tap cannot close the next dialog.
		/// </summary>
		public bool clickMaskButton { get; set; }

		//---------------------------------------------------------------------------------------------
		// method
		//---------------------------------------------------------------------------------------------
		private void Awake()
		{
			GetTweener();
		}

		/// <summary>
		/// Caches the template tweeners once at Awake; GetComponentsInChildren without
		/// includeInactive skips tweeners on inactive objects, and a null template leaves its array
		/// null, so nothing is copied.
		/// </summary>
		private void GetTweener()
		{
			if ( openTweener != null )
			{
				aOpenTweener = openTweener.GetComponentsInChildren<UITweener>();
			}
			if ( closeTweener != null )
			{
				aCloseTweener = closeTweener.GetComponentsInChildren<UITweener>();
			}
		}

		public IEnumerator Exec( WaitDialog dialog )
		{
			yield return StartCoroutine( ExecWaitDialog( dialog ) );
		}

		private IEnumerator ExecWaitDialog( WaitDialog dialog )
		{
			if ( dialog == null ) yield break;

			bool isOpen = false;
			// The lambda carries TryOpenDialog's result out of the nested coroutine, because an
			// iterator cannot return a value.
			yield return StartCoroutine( TryOpenDialog( dialog, success => isOpen = success ) );
			if ( !isOpen ) yield break;

			activeDialog = dialog;

			int soundID = SingletonMonoBehaviour<TaldarenSoundConfig>.instance.GetSoundID( TaldarenSoundConfig.SE.Dialog_Open );
			SoundManager.instance.se.PlayNo( soundID );

			TaldarenNguiTweenController tweenCtrl = dialog.dialogGameObject.transform.GetOrAddComponent<TaldarenNguiTweenController>();
			tweenCtrl.StartTween();
			while ( !tweenCtrl.isDone )
			{
				if ( activeDialog == null || activeDialog.dialogGameObject == null )
				{
					break;
				}
				activeDialog.DialogUpdate();
				yield return null;
			}

			// isDone must be set from outside, for example by Close, including the Close that
			// CloseActiveDialog makes when a dialog of equal or higher priority opens.
			while ( !dialog.isDone )
			{
				yield return null;
			}

			dialog.StartCloseTweenAfterDestory();
			dialog.isDone = true;
			// The mask button outlives the dialog by 0.1 seconds; moving the dialog to
			// beforeDialog makes the next open wait until its object is gone.
			dialog.DestroyMaskButton( 0.1f );
			beforeDialog = activeDialog;
			activeDialog = null;
			lastClosedTime = Time.time;
		}

		public IEnumerator Exec( MessageDialog dialog )
		{
			yield return StartCoroutine( Exec( dialog, null, null, null ) );
		}

		public IEnumerator Exec( MessageDialog dialog, float duration )
		{
			yield return StartCoroutine( Exec( dialog, duration, duration, null ) );
		}

		public IEnumerator Exec( MessageDialog dialog, float duration, Action callback )
		{
			yield return StartCoroutine( Exec( dialog, duration, duration, callback ) );
		}

		public IEnumerator Exec( MessageDialog dialog, float? duration, float? userTimeOut, Action callback = null )
		{
			yield return StartCoroutine( ExecMessageDialog( dialog, duration, userTimeOut, callback ) );
		}

		private IEnumerator ExecMessageDialog( MessageDialog dialog, float? duration, float? userTimeOut, Action callback )
		{
			if ( dialog == null ) yield break;

			bool isOpen = false;
			yield return StartCoroutine( TryOpenDialog( dialog, success => isOpen = success ) );
			if ( !isOpen ) yield break;

			activeDialog = dialog;

			int soundID = SingletonMonoBehaviour<TaldarenSoundConfig>.instance.GetSoundID( TaldarenSoundConfig.SE.Dialog_Open );
			SoundManager.instance.se.PlayNo( soundID );

			TaldarenNguiTweenController tweenCtrl = dialog.dialogGameObject.transform.GetOrAddComponent<TaldarenNguiTweenController>();
			tweenCtrl.StartTween( duration );
			float tweenTimer = 0f;
			if ( tweenCtrl != null )
			{
				// Without userTimeOut the tween is forced to finish after 8 seconds; Exec(dialog,
				// 3f) uses 3 seconds both as the duration and as the timeout, so FinishTween is
				// called once tweenTimer passes 3.
				float timeOut = userTimeOut.HasValue ? userTimeOut.Value : 8f;
				while ( !tweenCtrl.isDone )
				{
					// The dialog can be cleared from outside, for instance by
					// InitializeDialogForTitle, and the callback is invoked here when that
					// happens.
					if ( activeDialog == null || activeDialog.dialogGameObject == null )
					{
						if ( callback != null ) callback();
						break;
					}
					activeDialog.DialogUpdate();
					// Time.deltaTime is scaled, so while Time.timeScale is 0 the timer does not
					// advance and the timeout never fires.
					tweenTimer += Time.deltaTime;
					if ( tweenTimer > timeOut )
					{
						tweenCtrl.FinishTween();
					}
					yield return null;
				}
			}

			dialog.StartCloseTweenAfterDestory();
			dialog.isDone = true;
			dialog.DestroyMaskButton( 0.1f );
			beforeDialog = activeDialog;
			activeDialog = null;
			lastClosedTime = Time.time;

			if ( callback != null ) callback();
		}

		public IEnumerator Exec( DialogBase dialog, bool useMaskButton, Action<string> callback )
		{
			yield return StartCoroutine( ExecDialog( dialog, useMaskButton, callback ) );
		}

		private IEnumerator ExecDialog( DialogBase dialog, bool useMaskButton, Action<string> callback )
		{
			if ( dialog == null ) yield break;

			bool isOpen = false;
			yield return StartCoroutine( TryOpenDialog( dialog, success => isOpen = success ) );
			if ( !isOpen )
			{
				// ErrorNotOpen means an active dialog of higher priority kept this one from
				// opening; TryOpenDialog has already destroyed its object.
				if ( callback != null ) callback( ErrorNotOpen.ToString() );
				yield break;
			}

			activeDialog = dialog;
			// Keeps this value when the loop ends because the mask was tapped.
			string buttonName = MaskButtonName;

			// 既存のTweenerを削除
			UITweener[] aTweener = activeDialog.dialogGameObject.GetComponents<UITweener>();
			// Tweeners already on the dialog root are removed so they do not mix with the copied
			// templates; the loop runs backwards while destroying.
			for ( int i = aTweener.Length - 1; i >= 0; --i )
			{
				DestroyImmediate( aTweener[i] );
				aTweener[i] = null;
			}

			// GetComponent, not GetOrAddComponent: a prefab without a TaldarenNguiTweenController
			// skips the open tween and goes straight to DialogStart.
			TaldarenNguiTweenController tweenCtrl = activeDialog.dialogGameObject.GetComponent<TaldarenNguiTweenController>();
			if ( tweenCtrl != null )
			{
				if ( aOpenTweener != null )
				{
					// Every copy gets the first template's duration, so templates of 0.2 and 0.5
					// seconds both run for 0.2; copies are added disabled.
					float? duration = null;
					foreach ( UITweener tween in aOpenTweener )
					{
						UITweener newTween = TaldarenExtensionMethods.AddAndCopyComponent<UITweener>( activeDialog.dialogGameObject, tween );
						newTween.enabled = false;
						if ( duration.HasValue )
						{
							newTween.duration = duration.Value;
						}
						else
						{
							duration = newTween.duration;
						}
					}
				}

				activeDialog.StartOpenTween();
				while ( activeDialog != null && !tweenCtrl.isDone )
				{
					yield return null;
				}
			}

			// Clears an isDone set by a button click during the open tween, so early clicks are
			// ignored; Close also sets forceIsDone, so a forced close during opening still ends
			// the dialog at once.
			if ( activeDialog != null && !activeDialog.forceIsDone )
			{
				activeDialog.isDone = false;
			}

			if ( activeDialog != null )
			{
				activeDialog.DialogStart();
			}

			while ( true )
			{
				if ( activeDialog == null || activeDialog.dialogGameObject == null )
				{
					if ( callback != null ) callback( ErrorForceClose );
					break;
				}

				activeDialog.DialogUpdate();
				// isDone comes from DialogBase.OnClick or from Close, both of which also store the
				// buttonName read here.
				if ( activeDialog.isDone )
				{
					buttonName = activeDialog.buttonName;
					break;
				}

				if ( useMaskButton && clickMaskButton )
				{
					break;
				}

				yield return null;
			}

			// The callback runs before the close animation starts, while the dialog object still
			// exists.
			if ( callback != null ) callback( buttonName );

			if ( activeDialog != null && activeDialog.dialogGameObject != null )
			{
				float? closeDuration = null;
				// Close tweeners are copied like the open ones, all with the first template's
				// duration, and the mask is destroyed after that duration, or at once when there
				// are no templates.
				if ( aCloseTweener != null )
				{
					foreach ( UITweener tween in aCloseTweener )
					{
						UITweener newTween = TaldarenExtensionMethods.AddAndCopyComponent<UITweener>( activeDialog.dialogGameObject, tween );
						if ( closeDuration.HasValue )
						{
							newTween.duration = closeDuration.Value;
						}
						else
						{
							closeDuration = newTween.duration;
						}
					}
				}
				activeDialog.StartCloseTweenAfterDestory();
				activeDialog.DestroyMaskButton( closeDuration.HasValue ? closeDuration.Value : 0f );
			}

			// activeDialog may already be null here; beforeDialog then holds null and the next
			// open skips the wait.
			beforeDialog = activeDialog;
			activeDialog = null;
			lastClosedTime = Time.time;
		}

		private IEnumerator TryOpenDialog( DialogRoot dialog, Action<bool> callback_isSuccess )
		{
			// Hiding the object keeps the new dialog out of view while the wait and the priority
			// check run.
			clickMaskButton = false;
			dialog.dialogGameObject.SetActive( false );

			yield return StartCoroutine( WaitBeforeDialog() );

			bool success = true;
			// A new dialog of equal or higher priority force-closes the active one and waits a
			// frame at a time until that dialog's Exec coroutine clears activeDialog; a lower one
			// is closed and destroyed. Example: a Default (0) dialog replaces a Low (-200) message
			// dialog, while a Low dialog opened over a Default one is discarded.
			if ( isActive )
			{
				if ( dialog.priority >= activeDialog.priority )
				{
					while ( isActive )
					{
						CloseActiveDialog();
						yield return null;
					}
				}
				else
				{
					dialog.StartCloseTweenAfterDestory();
					dialog.DestroyMaskButton();
					Destroy( dialog.dialogGameObject );
					success = false;
				}
			}

			if ( success )
			{
				dialog.dialogGameObject.SetActive( true );
				// layer is a layer name, looked up with NameToLayer and applied to the dialog and
				// all its children.
				if ( dialog.layer != null )
				{
					dialog.ChangeLayer( dialog.dialogGameObject, LayerMask.NameToLayer( dialog.layer ) );
				}
			}

			if ( callback_isSuccess != null ) callback_isSuccess( success );
		}

		private IEnumerator WaitBeforeDialog()
		{
			// Input stays disabled for the whole wait; the handle returned here is given back to
			// EnableInput at the end.
			int hInputLock = BrisanixGameSystemManager.instance.DisableInput( -1 );

			if ( beforeDialog != null )
			{
				if ( beforeDialog.dialogGameObject != null )
				{
					float safetyTimer = 0f;
					// Waits for the previous dialog's close tween to destroy its object, but
					// destroys it directly after about one second so a tween that does not finish
					// cannot hold up the next dialog.
					while ( beforeDialog != null && beforeDialog.dialogGameObject != null )
					{
						safetyTimer += Time.deltaTime;
						if ( safetyTimer > 1f )
						{
							Destroy( beforeDialog.dialogGameObject );
							break;
						}
						yield return null;
					}
					// Restarting the clock here makes the 0.3 second gap count from when the old
					// object actually went away.
					lastClosedTime = Time.time;
				}

				// Time.time does not advance while timeScale is 0, so the gap is skipped when
				// paused to avoid waiting forever. Example: the old object vanishes at Time.time
				// 5.0, so the new dialog shows no earlier than 5.3.
				if ( !Mathf.Approximately( Time.timeScale, 0f ) )
				{
					while ( Time.time - lastClosedTime < 0.3f )
					{
						yield return null;
					}
				}
				beforeDialog = null;
			}

			BrisanixGameSystemManager.instance.EnableInput( hInputLock );
		}

		/// <summary>
		/// Only marks the dialog closed with ErrorForceClose and removes its mask button;
		/// activeDialog is cleared later by the dialog's own Exec coroutine.
		/// </summary>
		public void CloseActiveDialog()
		{
			if ( isActive )
			{
				activeDialog.Close( ErrorForceClose );
				activeDialog.DestroyMaskButton();
			}
		}

		/// <summary>
		/// Destroys both dialogs at once, without tweens, and drops the references; a running
		/// ExecDialog then reports ErrorForceClose.
		/// </summary>
		public void InitializeDialogForTitle()
		{
			if ( activeDialog != null )
			{
				DestroyImmediate( activeDialog.dialogGameObject );
				activeDialog.DestroyMaskButton();
				activeDialog = null;
			}
			if ( beforeDialog != null )
			{
				DestroyImmediate( beforeDialog.dialogGameObject );
				beforeDialog.DestroyMaskButton();
				beforeDialog = null;
			}
		}

		/// <summary>
		/// Sends the back key to the active dialog: DialogRoot closes with DeviceBackButtonName,
		/// while MessageDialog and WaitDialog ignore it.
		/// </summary>
		public void UndoActiveDialog()
		{
			if ( !isActive ) return;
			activeDialog.Undo();
		}

		
		//---------------------------------------------------------------------------------------------
		// class
		//---------------------------------------------------------------------------------------------
		public class DialogRoot
		{
			/// <summary>
			/// Compared in TryOpenDialog, where a new dialog opens only if its priority is at least
			/// the active one's; values from SystemLow (1000) up also count as system dialogs.
			/// </summary>
			public enum Priority
			{
				SystemHigh = 1500,
				SystemLow = 1000,
				Higher = 300,
				High = 200,
				Default = 0,
				Low = -200,
			}
			
			// プロパティ
			public virtual int priority { get { return 0; } }
			/// <summary>
			/// A null layer leaves the dialog's layers unchanged; a layer named Fade or a system
			/// priority puts the dialog on the WipeDialog panel at construction.
			/// </summary>
			public virtual string layer { get { return null; } }
			
			// 変数
			public bool isDone;
			/// <summary>
			/// Set only by Close, so ExecDialog keeps isDone after the open tween; a click through
			/// OnClick sets isDone alone.
			/// </summary>
			public bool forceIsDone;
			public GameObject dialogGameObject;
			public string buttonName = MaskButtonName;
			protected UISprite screenMaskButton;
			
			public DialogRoot()
			{
			}
			
			public void Close()
			{
				isDone = true;
				forceIsDone = true;
			}
			
			public void Close( string buttonName )
			{
				Close();
				this.buttonName = buttonName;
			}
			
			public virtual void Undo()
			{
				Close( DeviceBackButtonName );
			}

			public virtual void StartOpenTween()
			{
			}
			
			public virtual void StartCloseTweenAfterDestory()
			{
			}
			
			/// <summary>
			/// Creates the screen mask from a Resources prefab under the Front panel; if the panel
			/// or the prefab is missing, screenMaskButton stays null and later mask calls do
			/// nothing.
			/// </summary>
			protected void InstantiateMaskButton()
			{
				GameObject uiRoot = NGUIBridge.GetPanel( DepthPanel.Front );
				if ( uiRoot != null )
				{
					GameObject obj = Instantiate( Resources.Load( "Prefabs/Common/TaldarenScreenMaskButton" ) ) as GameObject;
					if ( obj != null )
					{
						NGUIBridge.ChangeParent( uiRoot, obj );
						screenMaskButton = obj.GetComponent<UISprite>();
						screenMaskButton.GetOrAddComponent<TaldarenDialog_ScreenMaskButton>();
					}
				}
			}
			
			public void DestroyMaskButton()
			{
				if ( screenMaskButton != null )
				{
					UnityEngine.Object.Destroy( screenMaskButton.gameObject );
				}
			}
			
			public void DestroyMaskButton( float delayTime )
			{
				if ( screenMaskButton != null )
				{
					UnityEngine.Object.Destroy( screenMaskButton.gameObject, delayTime );
				}
			}
			
			/// <summary>
			/// The mask follows the dialog to the new parent only when the dialog root has a
			/// UIWidget and sits under a panel.
			/// </summary>
			public void ChangeParent( GameObject parent )
			{
				NGUIBridge.ChangeParent( parent, dialogGameObject );
				
				UIWidget wdg = dialogGameObject.GetComponent<UIWidget>();
				if ( wdg == null ) return;
				
				GameObject parentPanel = NGUIBridge.GetParentPanel( dialogGameObject.transform.parent );
				if ( parentPanel == null )  return;
				
				if ( screenMaskButton != null )
				{
					NGUIBridge.ChangeParent( parent, screenMaskButton.gameObject );
					
					// All four anchors target the panel with zero offsets so the mask covers the
					// whole panel; its depth is one below the dialog widget, for example 9 for
					// depth 10, so it draws just behind.
					screenMaskButton.leftAnchor.target =
					screenMaskButton.rightAnchor.target =
					screenMaskButton.bottomAnchor.target =
					screenMaskButton.topAnchor.target = parentPanel.transform;
					
					screenMaskButton.leftAnchor.absolute = 0;
					screenMaskButton.rightAnchor.absolute = 0;
					screenMaskButton.bottomAnchor.absolute = 0;
					screenMaskButton.topAnchor.absolute = 0;
					screenMaskButton.depth = wdg.depth - 1;
					screenMaskButton.ResizeCollider();
				}
			}
			
			public void ChangeLayer( GameObject obj, int layer )
			{
				if ( obj != null )
				{
					Transform[] aTf = obj.GetComponentsInChildren<Transform>( true );
					foreach ( Transform tf in aTf )
					{
						tf.gameObject.layer = layer;
					}
				}
			}
			
			public virtual void DialogStart()
			{
			}
			
			public virtual void DialogUpdate()
			{
			}
		}
		
		//---------------------------------------------------------------------------------------------
		// MessageDialog
		//---------------------------------------------------------------------------------------------
		public class MessageDialog : DialogRoot
		{
			/// <summary>
			/// Low is -200, so any Default or higher dialog replaces a message dialog, and a new
			/// message dialog replaces an old one because equal priority also wins.
			/// </summary>
			public override int priority { get { return (int)Priority.Low; } }
			
			protected MessageDialog()
			{
			}
			
			public MessageDialog( string prefabName, string message )
			{
				// If the prefab fails to load, dialogGameObject stays null and no mask is created.
				GameObject obj = Instantiate( Resources.Load( "Prefabs/Dialog/" + prefabName ) ) as GameObject;
				if ( obj != null )
				{
					dialogGameObject = obj;
					InstantiateMaskButton();
					
					// priority and layer are virtual and read in the constructor, so a subclass's
					// overrides choose the panel; with the values in this class the dialog goes
					// under the Front panel.
					if ( layer == "Fade" || priority >= (int)Priority.SystemLow )
					{
						ChangeParent( NGUIBridge.GetPanel( DepthPanel.WipeDialog ) );
					}
					else
					{
						ChangeParent( NGUIBridge.GetPanel( DepthPanel.Front ) );
					}
					
					NGUIBridge.ChangeLabelInChildren( obj, "MessageLabel", message );
				}
			}
			
			public override void StartCloseTweenAfterDestory()
			{
				if ( dialogGameObject != null )
				{
					TaldarenNguiTweenController tweenCtrl = dialogGameObject.transform.GetOrAddComponent<TaldarenNguiTweenController>();
					tweenCtrl.StartReverseTweenAndDestroy();
				}
			}
			
			public void SetMessageText( string goName, string message )
			{
				// Transform.Find looks only at direct children unless goName is a slash-separated
				// path; a missing object or label is ignored.
				Transform tf = dialogGameObject.transform.Find( goName );
				if ( tf != null )
				{
					UILabel lbl = tf.GetComponent<UILabel>();
					if ( lbl != null )
					{
						lbl.text = message;
					}
				}
			}
			
			/// <summary>
			/// Left empty, so the back key does not close message or wait dialogs.
			/// </summary>
			public override void Undo()
			{
			}
		}
		
		//---------------------------------------------------------------------------------------------
		// WaitDialog
		//---------------------------------------------------------------------------------------------
		public class WaitDialog : MessageDialog
		{
			protected WaitDialog()
			{
			}
			
			public WaitDialog( string prefabName, string message ) : base( prefabName, message )
			{
			}
			
			/// <summary>
			/// Same Low priority as MessageDialog; what sets a wait dialog apart is its Exec
			/// overload, which waits for isDone after the tween.
			/// </summary>
			public override int priority
			{
				get { return (int)Priority.Low; }
			}
		}

		//---------------------------------------------------------------------------------------------
		// DialogBase
		//---------------------------------------------------------------------------------------------
		public class DialogBase : DialogRoot
		{
			/// <summary>
			/// Binds one button name to the dialog so each NGUI click delegate reports which button
			/// was pressed.
			/// </summary>
			public class ButtonDesc
			{
				private DialogBase dialog;
				private string name;
				
				private ButtonDesc()
				{
				}
				
				public ButtonDesc( DialogBase dialog, string name )
				{
					this.dialog = dialog;
					this.name = name;
				}
				
				public void OnClick()
				{
					dialog.OnClick( name );
				}
			}

			private ButtonDesc[] aButton;
			
			private DialogBase()
			{
			}

			public DialogBase( string prefabName, params string[] aButtonName )
			{
				// Resources under Prefabs/Dialog is tried first, then the AssetsManager cache by
				// the bare prefabName; if neither gives a prefab, the dialog is left without an
				// object.
				GameObject prefab = Resources.Load( "Prefabs/Dialog/" + prefabName ) as GameObject;

				if(prefab == null)
				{
					prefab = AssetsManager.instance.LoadResourceFromCache<GameObject>(prefabName);
				}

				if(prefab == null)
				{
					return;
				}

				GameObject obj = (GameObject)UnityEngine.Object.Instantiate( prefab );
				if ( obj != null )
				{
					dialogGameObject = obj;
					
					UIButton[] aUIButton = dialogGameObject.transform.GetComponentsInChildren<UIButton>( true );		
					
					// 背景のウィジェットのbox colliderを有効にする
					UIWidget panelWidget = obj.GetComponent<UIWidget>();
					if (panelWidget != null)
					{
						UIWidget needBoxColliderWidget = null;
						// BgSpriteがあればそちらを対象にする
						Transform findBaseWidgetTransform = panelWidget.gameObject.transform.FindChild("BgSprite");
						// A BgSprite child gets the collider if present, otherwise the root widget
						// does, and in either case only when it has none yet.
						if(findBaseWidgetTransform != null)
						{
							UIWidget baseWidget = findBaseWidgetTransform.gameObject.GetComponent<UIWidget>();
							if(!baseWidget.hasBoxCollider)
							{
								needBoxColliderWidget = baseWidget;
							}
						}
						else
						{
							if(!panelWidget.hasBoxCollider)
							{
								needBoxColliderWidget = panelWidget;
							}
						}
						// ボックスコライダーが必要な場合
						if(needBoxColliderWidget != null)
						{
							// A trigger BoxCollider sized to the widget lets the background take
							// touches, and autoResizeBoxCollider keeps it matched when the
							// widget's size changes.
							BoxCollider bc = needBoxColliderWidget.GetOrAddComponent<BoxCollider>();
							bc.isTrigger = true;
							needBoxColliderWidget.autoResizeBoxCollider = true;
							needBoxColliderWidget.ResizeCollider();
						}
					}
					
					// Buttons, including inactive ones, are named by their GameObject name, so two
					// buttons with the same name report the same name; EventDelegate.Set replaces
					// any onClick handlers the prefab had.
					aButton = new ButtonDesc[aUIButton.Length];
					for ( int i = 0; i < aUIButton.Length; ++i )
					{
						aButton[i] = new ButtonDesc( this, aUIButton[i].name );
						EventDelegate.Set( aUIButton[i].onClick, aButton[i].OnClick );
					}

					InstantiateMaskButton();
					
					// Non-system dialogs go under the Fade panel here, unlike MessageDialog, which
					// uses the Front panel.
					if ( layer == "Fade" || priority >= (int)Priority.SystemLow )
					{
						ChangeParent( NGUIBridge.GetPanel( DepthPanel.WipeDialog ) );
					}
					else
					{
						ChangeParent( NGUIBridge.GetPanel( DepthPanel.Fade ) );
					}
					
					obj.gameObject.SendMessage( "PanelUtility", SendMessageOptions.DontRequireReceiver );
				}
			}
			
			/// <summary>
			/// Leaves forceIsDone unset, so ExecDialog clears a click made during the open tween
			/// and the click has no effect.
			/// </summary>
			public void OnClick( string name )
			{
				isDone = true;
				buttonName = name;
			}
			
			public override void StartOpenTween()
			{
				int id = SingletonMonoBehaviour<TaldarenSoundConfig>.instance.GetSoundID(TaldarenSoundConfig.SE.Dialog_Open);
				SoundManager.instance.se.PlayNo(id);

				if ( dialogGameObject != null )
				{
					TaldarenNguiTweenController tweenCtrl = dialogGameObject.transform.GetOrAddComponent<TaldarenNguiTweenController>();
					tweenCtrl.StartTween();
				}
			}
			
			public override void StartCloseTweenAfterDestory()
			{
				if ( dialogGameObject != null )
				{
					TaldarenNguiTweenController tweenCtrl = dialogGameObject.transform.GetOrAddComponent<TaldarenNguiTweenController>();
					tweenCtrl.StartTweenAndDestroy();
				}
			}
			
			// 背景色を変更
			public void SetBGColor( Color color )
			{
				if ( screenMaskButton != null )
					screenMaskButton.color = color;
			}
			
			/// <summary>
			/// Replaces the button table with the given names, each found anywhere in the
			/// hierarchy; names without a matching UIButton still get an entry but no handler, and
			/// buttons not named keep the handlers the constructor set.
			/// </summary>
			public void SetButton( string[] aButtonName )
			{
				aButton = new ButtonDesc[aButtonName.Length];
				
				for ( int i = 0; i < aButtonName.Length; ++i )
				{
					aButton[i] = new ButtonDesc( this, aButtonName[i] );
					
					UIButton btn = Utility.GetComponentDeep<UIButton>( dialogGameObject, aButtonName[i] );
					if ( btn != null )
					{
						EventDelegate.Set( btn.onClick, aButton[i].OnClick );
					}
				}
			}
			
			public override void DialogUpdate()
			{
			}
		}
	}
}
