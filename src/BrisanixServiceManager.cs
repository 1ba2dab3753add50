/*
 * Holds the server-connection and in-game store services as components on one persistent
 * singleton, creating them in Start. After each scene load it swaps the connection component
 * between the regular and tutorial kinds, depending on the scene name or tutorial state, and
 * replaces only when the other kind is present.
 */
using UnityEngine;
using TALDAREN;

public class BrisanixServiceManager : SingletonGameObject<BrisanixServiceManager> {

	[System.Serializable]
	public class Services {
		[System.NonSerialized]
		public IGameServerConnectionService gsConnection;
		
		[System.NonSerialized]
		public IInGameStoreService inGameStore;
	}

	Services _service = new Services();
	public static Services service {
		get {
			return BrisanixServiceManager.instance._service;
		}
	}

	void Start() {
		DontDestroyOnLoad(instance);
		StartupServices();
	}
	
	void StartupServices() {
		_service.gsConnection = gameObject.AddComponent<GameServerConnectionService>();
		_service.inGameStore = gameObject.AddComponent<InGameStoreServiceAndroid>();
	}

	/// <summary>
	/// シーンロード検知
	/// </summary>
	void OnLevelWasLoaded(int level) {
		// Makes no swap until the game info singleton exists.
		if(!GameInfoBrisanix.instance) {
			return;
		}
		
		if(BrisanixSceneChangeManager.instance.IsTutorialScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name) || GameInfoBrisanix.instance.isTutorial) {
			GameServerConnectionService service = gameObject.GetComponent<GameServerConnectionService>();
			if(service) {
				// Removed at once, not at frame end, so only the replacement remains.
				DestroyImmediate(service);
				_service. gsConnection = gameObject.AddComponent<GameServerConnectionService_Turorial>();
			}
		}
		else {
			GameServerConnectionService_Turorial service = gameObject.GetComponent<GameServerConnectionService_Turorial>();
			if(service) {
				DestroyImmediate(service);
				_service.gsConnection = gameObject.AddComponent<GameServerConnectionService>();
			}
		}
	}
}
