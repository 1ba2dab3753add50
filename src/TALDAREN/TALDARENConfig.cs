using UnityEngine;
using TALDAREN.Logic;

namespace TALDAREN
{
	public class TALDARENConfig:MonoBehaviour
	{
		static public TALDARENConfig instance = null;

		static public readonly Vector3 gridOrigine = new Vector3( 100, 0, 100 );

		public bool forceUpdateMaster;
	
		[TaldarenShowOnly] public bool useAssetBundle = false;
		public bool autoLogin = true;

		public string unitNameSuffix = string.Empty;


		public const int gridSizeX = 95;
		public const int gridSizeZ = 95;
		public const int gridScale = 2;

        // 新しくキーを発行するたびに、ログイン統合されてしまうので、安易に変更しない
        [SerializeField] string GCMSenderIDDebug = "YOUR_GCM_SENDER_ID_DEBUG";
        [SerializeField] string GCMSenderIDRelease = "YOUR_GCM_SENDER_ID_RELEASE";

		void Awake()
		{
			if( instance )
			{
				Destroy( this );
				return;
			}
			instance = this;
			DontDestroyOnLoad( this );
		}

		//ユーザーネーム取得
		//取得してないとき、不明な値が帰ってきたときはロードしにいくよ。
		public string GetLoginUserName()
		{
			if(string.IsNullOrEmpty(UserSetting.userName))
			{
				UserSetting.Load();
				if(string.IsNullOrEmpty(UserSetting.userName))
				{
					UserSetting.userName = "unknown";
				}
			}
			return UserSetting.userName;
		}

        public string GCMSenderID {
            get {
                #if ENABLE_PUSH_DEBUG
                return GCMSenderIDDebug;
                #else
                return GCMSenderIDRelease;
                #endif
            }
        }
    }
}
