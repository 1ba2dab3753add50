using com.adjust.sdk;
using UnityEngine;
using TALDAREN;
using TALDAREN.Logic;
using System.Collections.Generic;

/// <summary>
/// Start calls the static Adjust API, so that component has to sit on the same object.
/// </summary>
[RequireComponent(typeof(Adjust))]
public class AdjustOptions : SingletonMonoBehaviour<AdjustOptions>
{
    #region Nested Type Declarations
    /// <summary>
    /// This one preset supplies the app token, environment, log level and event tokens for every
    /// call below.
    /// </summary>
    private readonly Preset
#if UNITY_EDITOR
      PRESET = new PresetOtherPlatform();
#elif UNITY_IOS
      PRESET = new PresetIOSRelease();
#else
      PRESET = new PresetAndroidRelease();
#endif
    #endregion

    #region Enum Data Declarations
    /// <summary>
    /// None maps to a null token in every preset, so tracking it never sends anything.
    /// </summary>
    public enum Event
    {
        None, 
        Gem,
        TutorialComplete
    }
    #endregion

    #region  Class Data Declarations
    [SerializeField] private  bool  m_EnableAdjust = true;
    [SerializeField] private  bool  m_EnableEventTrack = true;
    [SerializeField] private  bool  m_EnableRevenueTrack = true;
    #endregion

    #region Property Declarations
    public  bool enableAdjust
    {
        get
        {
            return this.m_EnableAdjust;
        }

        // Routed through SetEnable so the SDK state and the serialized flag stay in step.
        set
        {
            this.SetEnable(value);
        }
    }

    public  bool enableEventTrack
    {
        get
        {
            return this.m_EnableEventTrack;
        }
    }

    public  bool enableRevenueTrack
    {
        get
        {
            return this.m_EnableRevenueTrack;
        }
    }
    #endregion

    #region Method Declarations
    void Awake()
    {
        // Keeps this object alive across scene loads, so the SDK is configured once per run.
        DontDestroyOnLoad(this);

    }

    void Start()
    {
        AdjustConfig config = new AdjustConfig(PRESET.APP_TOKEN, PRESET.ENVIRONMENT);

        config.setLogLevel(PRESET.LOG_LEVEL);
        // With buffering off, each event is sent as it is tracked instead of being held for a
        // batch.
        config.setEventBufferingEnabled(false);

        Adjust.start(config);
        // Applied after start so the inspector value takes effect on the started SDK.
        SetEnable(this.m_EnableAdjust);
    }

    public void SetEnable(bool enable)
    {
        Adjust.setEnabled(enable);
        this.m_EnableAdjust = enable;
    }


    public void TrackEvent(Event e)
    {
        this.TrackEvent(e, null);
    }

    /// <summary>
    /// Silently drops the event when event tracking is off or the preset has no token for it.
    /// </summary>
    public void TrackEvent(Event e, Dictionary<string, string> parameters)
    {
        if (!this.m_EnableEventTrack)
            return;

        string token = this.GetEventToken(e);
        if (string.IsNullOrEmpty(token))
            return;

        AdjustEvent adjustEvent = new AdjustEvent(token);

        if (null != parameters)
        {
            foreach (var pair in parameters)
                adjustEvent.addCallbackParameter(pair.Key, pair.Value);
        }

        Adjust.trackEvent(adjustEvent);
    }

	/// <summary>
	/// Returns 0 when the database or item list is missing or nothing matches. The first non-null
	/// item with the same productID wins.
	/// </summary>
	public decimal GetPriceUSD(string productID)
	{
		if(LogicDataBase.instance == null)
			return 0;

		decimal priceUSD = 0;

		var itemList = ShopDataHelper.GetAllItem();

        if( null == itemList )
            return 0;
		
		foreach(ShopItemInfo info in itemList)
		{
			if(info == null)
				continue;

            if (productID != info.productID)
                continue;

            priceUSD = (decimal)info.priceUSD;

            break;
		}
		
		return priceUSD;
	}

    public void TrackRevenue(string amount, string currency, Event e)
    {
        decimal comfirmValue = 0;
        // Uses the current culture's number format. An amount that fails to parse drops the
        // revenue event.
        if (!decimal.TryParse(amount, out comfirmValue))
            return;

        this.TrackRevenue(comfirmValue, currency, e);
    }

    public void TrackRevenue(decimal amount, string currency, Event e)
    {
        this.TrackRevenue(amount, currency, e, null);
    }

    /// <summary>
    /// Revenue goes out as a tracked event, so it also needs a token for the given event in the
    /// preset.
    /// </summary>
    public void TrackRevenue(decimal amount, string currency, Event e, Dictionary<string, string> parameters)
    {
        if (!this.m_EnableRevenueTrack)
            return;

        string token = this.GetEventToken(e);
        if (string.IsNullOrEmpty(token))
            return;

        AdjustEvent adjustEvent = new AdjustEvent(token);
        // The SDK takes a double, so a decimal amount can lose precision beyond double's range of
        // exact digits.
        adjustEvent.setRevenue((double)amount, currency);

        if (null != parameters)
        {
            foreach (var pair in parameters)
                adjustEvent.addCallbackParameter(pair.Key, pair.Value);
        }

        Adjust.trackEvent(adjustEvent);
    }

    private string GetEventToken(Event e)
    {
        string token = string.Empty;
        // A missing key leaves token null, not empty. The callers treat both as "do not track".
        this.PRESET.EVENT_TOKEN.TryGetValue(e, out token);
        return token;
    }

    private void LoggingResponse(AdjustAttribution responseData)
    {
        string stringBuilder = "[Adjust] response Attribution changed!" +
                               "\n[Adjust] response trackerName : " + responseData.trackerName +
                               "\n[Adjust] response trackerToken : " + responseData.trackerToken +
                               "\n[Adjust] response network : " + responseData.network +
                               "\n[Adjust] response campaign : " + responseData.campaign +
                               "\n[Adjust] response adgroup : " + responseData.adgroup +
                               "\n[Adjust] response creative : " + responseData.creative;
    }
    #endregion

    #region Nested Class Declarations
    /// <summary>
    /// Each concrete preset fixes one platform and build mode.
    /// </summary>
    private abstract class Preset
    {
        public abstract string APP_TOKEN { get; }
        
        public abstract AdjustEnvironment ENVIRONMENT { get; }

        public abstract AdjustLogLevel LOG_LEVEL { get; }

        public abstract Dictionary<AdjustOptions.Event, string> EVENT_TOKEN { get; }
    }

    #region Platform
    private class PresetOtherPlatform : Preset
    {
        private readonly Dictionary<AdjustOptions.Event, string> CACHED_EVENT_TOKEN = new Dictionary<AdjustOptions.Event, string>
        {
            {AdjustOptions.Event.None, null},
            {AdjustOptions.Event.Gem, "OTHER_GEM_EVENT_TOKEN"},
            {AdjustOptions.Event.TutorialComplete, "OTHER_TUTORIAL_EVENT_TOKEN"},
        };

        public override string APP_TOKEN
        {
            get
            {
                return "OTHER_APP_TOKEN";
            }
        }
        
        public override AdjustEnvironment ENVIRONMENT
        {
            get
            {
                return AdjustEnvironment.Sandbox;
            }
        }
        
        public override AdjustLogLevel LOG_LEVEL
        {
            get
            {
                return AdjustLogLevel.Verbose;
            }
        }

        public override Dictionary<AdjustOptions.Event, string> EVENT_TOKEN
        {
            get
            {
                return CACHED_EVENT_TOKEN;
            }
        }
    }
    #endregion

    #region  iOS
    /// <summary>
    /// The iOS and Android bases share app and event tokens. Their Develop subclasses use Sandbox
    /// with Verbose logging, and Release uses Production with Info.
    /// </summary>
    private abstract class PresetIOS : Preset
    {
        private readonly Dictionary<AdjustOptions.Event, string> CACHED_EVENT_TOKEN = new Dictionary<AdjustOptions.Event, string>
        {
            {AdjustOptions.Event.None, null},
            {AdjustOptions.Event.Gem, "IOS_GEM_EVENT_TOKEN"},
            {AdjustOptions.Event.TutorialComplete, "IOS_TUTORIAL_EVENT_TOKEN"},
        };

        public override string APP_TOKEN
        {
            get
            {
                return "IOS_APP_TOKEN";
            }
        }

        public override Dictionary<AdjustOptions.Event, string> EVENT_TOKEN
        {
            get
            {
                return CACHED_EVENT_TOKEN;
            }
        }
    }

    private class PresetIOSDevelop : PresetIOS
    {
        public override AdjustEnvironment ENVIRONMENT
        {
            get
            {
                return AdjustEnvironment.Sandbox;
            }
        }
        
        public override AdjustLogLevel LOG_LEVEL
        {
            get
            {
                return AdjustLogLevel.Verbose;
            }
        }
    }

    private class PresetIOSRelease : PresetIOS
    {
        public override AdjustEnvironment ENVIRONMENT
        {
            get
            {
                return AdjustEnvironment.Production;
            }
        }

        public override AdjustLogLevel LOG_LEVEL
        {
            get
            {
                return AdjustLogLevel.Info;
            }
        }
    }
    #endregion

    #region  Android
    private abstract class PresetAndroid : Preset
    {
        private readonly Dictionary<AdjustOptions.Event, string> CACHED_EVENT_TOKEN = new Dictionary<AdjustOptions.Event, string>
        {
            {AdjustOptions.Event.None, null},
            {AdjustOptions.Event.Gem, "ANDROID_GEM_EVENT_TOKEN"},
            {AdjustOptions.Event.TutorialComplete, "ANDROID_TUTORIAL_EVENT_TOKEN"},
        };

        public override string APP_TOKEN
        {
            get
            {
                return "ANDROID_APP_TOKEN";
            }
        }

        public override Dictionary<AdjustOptions.Event, string> EVENT_TOKEN
        {
            get
            {
                return CACHED_EVENT_TOKEN;
            }
        }
    }

    private class PresetAndroidDevelop : PresetAndroid
    {
        public override AdjustEnvironment ENVIRONMENT
        {
            get
            {
                return AdjustEnvironment.Sandbox;
            }
        }
        
        public override AdjustLogLevel LOG_LEVEL
        {
            get
            {
                return AdjustLogLevel.Verbose;
            }
        }
    }

    private class PresetAndroidRelease : PresetAndroid
    {
        public override AdjustEnvironment ENVIRONMENT
        {
            get
            {
                return AdjustEnvironment.Production;
            }
        }

        public override AdjustLogLevel LOG_LEVEL
        {
            get
            {
                return AdjustLogLevel.Info;
            }
        }
    }
    #endregion
    #endregion
}
