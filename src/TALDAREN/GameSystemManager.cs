/*
 * Keeps one persistent manager across scene loads and forwards loading-screen calls to a
 * LoadingWait found on a "LoadingContainer" child of the front panel. The controller is looked up
 * again after every level load, and the Start methods look it up lazily while it is still null.
 * Every forwarding method does nothing while no controller is found. ClockAdjust is a coroutine
 * that waits for a server time reply and adjusts Clock from it.
 */
using UnityEngine;
using System.Collections;

namespace TALDAREN
{
    public class GameSystemManager : MonoBehaviour {

        public static GameSystemManager instance = null;
        public LoadingWait loadingWaitCtrl;
        private float progress;
        public bool showChangeUserWindow;

        protected virtual void Awake()
        {
            // The first instance wins: a later copy destroys only this component, not its
            // GameObject. DontDestroyOnLoad then keeps the first one alive across scene changes.
            if (instance) {
                Destroy(this);
                return;
            }

            instance = this;
            DontDestroyOnLoad(this);

            this.progress = 0;
        }


        protected virtual void Start()
	{ 
		ResetProgress();
	}

        protected virtual void Update()
        {
        }
        
        
	/// <summary>
	/// Runs after each scene load: clears UICamera.fallThrough and takes the LoadingWait from the
	/// new scene's container. If no container is found, the field keeps its previous value.
	/// </summary>
	protected virtual void OnLevelWasLoaded(int level)
	{
		UICamera.fallThrough = null;
		
		GameObject loadingScreen = Utility.FindChild(NGUIBridge.FrontPanel , "LoadingContainer");
		if(loadingScreen != null)
		{
		    loadingWaitCtrl = loadingScreen.GetComponent<LoadingWait>();
		}
	    
	}
		    
		    
	public void ResetProgress()
	{
		if( loadingWaitCtrl != null )
			loadingWaitCtrl.SetProgress(0);
	}
	
	public void SetProgress(float change)
	{
		if( loadingWaitCtrl != null )
			loadingWaitCtrl.SetProgress(change);
	}

        /// <summary>
        /// Yields every frame until the server answers; on an error the clock is left unadjusted
        /// and the coroutine still ends.
        /// </summary>
        public IEnumerator ClockAdjust()
        {
            bool isDone = false;

            GameServer.Protocol.ServerTime.Request req = new GameServer.Protocol.ServerTime.Request();
            BrisanixServiceManager.service.gsConnection.ServerTime(req, (GameServer.Protocol.ServerTime.Response response, AsyncRequestError err) =>
            {
                if (err == AsyncRequestError.None)
                {
                    // On success the clock is adjusted before isDone is set, so callers resuming after this
                    // coroutine already see server time.
                    Clock.instance.Adjust(response.server_unixtime);
                }
                isDone = true;
            });

            // Polled once per frame; the callback's flag is the only exit, so the coroutine keeps
            // running until a reply or error arrives.
            while (!isDone)
                yield return null;
        }

	public void ChangeLoadingLabel(string text)
	{
		if (loadingWaitCtrl == null)
		{
			GameObject loadingScreen = Utility.FindChild(NGUIBridge.GetPanel(DepthPanel.Front), "LoadingContainer");
			// As in StartLoadSpinner, a missing container leaves loadingWaitCtrl null.
			if( loadingScreen != null )
			    loadingWaitCtrl = loadingScreen.GetComponent<LoadingWait>();
		}

		if( loadingWaitCtrl != null )
			loadingWaitCtrl.ChangeLoadingText( text );
	}

	/// <summary>
	/// Passes false where the spinner overloads pass true or useTitle as the first argument.
	/// </summary>
	public void StartLoadScreen()
	{
		if (loadingWaitCtrl == null)
		{
			GameObject loadingScreen = Utility.FindChild(NGUIBridge.GetPanel(DepthPanel.Front) , "LoadingContainer");
			if( loadingScreen != null )
			    loadingWaitCtrl = loadingScreen.GetComponent<LoadingWait>();
		}

		if( loadingWaitCtrl != null )
			loadingWaitCtrl.Show(false);
	}

	/// <summary>
	/// Resets progress before hiding, while StopLoadSpinner only hides.
	/// </summary>
	public void StopLoadScreen()
	{
		if( loadingWaitCtrl != null )
		{
			loadingWaitCtrl.InitProgress();
	    		loadingWaitCtrl.Hide();
		}
	}

	public void InitProgress()
	{
		if( loadingWaitCtrl != null )
	    		loadingWaitCtrl.InitProgress();
	}
	
	public void StartLoadSpinner()
	{
	    // Equivalent to showing with the first flag true and no mask.
	    StartLoadSpinner(false);
	}
	    
	public void StartLoadSpinner(bool useMask)
	{
		if( loadingWaitCtrl == null )
		{
			GameObject loadingScreen = Utility.FindChild(NGUIBridge.FrontPanel, "LoadingContainer");
			if( loadingScreen != null )
			    loadingWaitCtrl = loadingScreen.GetComponent<LoadingWait>();
		}
        
		if( loadingWaitCtrl != null )
		{
			loadingWaitCtrl.Show(true, useMask);
		}
	}
	public void StartLoadSpinner( bool useTitle, bool useMask)
	{
		if( loadingWaitCtrl == null )
		{
			GameObject loadingScreen = Utility.FindChild(NGUIBridge.FrontPanel, "LoadingContainer");
			if( loadingScreen != null )
			    loadingWaitCtrl = loadingScreen.GetComponent<LoadingWait>();
		}
        
		if( loadingWaitCtrl != null )
		{
			loadingWaitCtrl.Show(useTitle, useMask);
		}
	}
	public void StopLoadSpinner()
	{
		if( loadingWaitCtrl != null )
		{
			loadingWaitCtrl.Hide();
		}
	}
	public void LoadCircleVisible( bool flag )
	{
		if( loadingWaitCtrl != null )
			loadingWaitCtrl.LoadCircleVisible( flag );
	}

	/// <summary>
	/// Reports false when no controller is found, so a missing screen looks the same as an idle
	/// one.
	/// </summary>
	public bool IsLoading()
	{
		if( null == loadingWaitCtrl )
			return false;
		return loadingWaitCtrl.IsLoading();
	}

	/// <summary>
	/// Like the two setters below, drops the value while no controller is found.
	/// </summary>
	public void SetUserId(string id)
	{
	    if( loadingWaitCtrl != null )
		loadingWaitCtrl.SetUserId(id);
	}

        public void SetVersion(string version)
	{
            if (loadingWaitCtrl != null)
                loadingWaitCtrl.SetVersion(version);
	}
	
	public void SetContactDelegate(EventDelegate eventDelegate)
	{
	    if( loadingWaitCtrl != null )
		loadingWaitCtrl.SetContactDelegate(eventDelegate);
	}
	}
}
