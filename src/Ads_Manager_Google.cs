using System;
using UnityEngine;
using GoogleMobileAds.Api;
#if UNITY_ANDROID || UNITY_IPHONE
using Heyzap;
#endif

public class Ads_Manager_Google
{
	private BannerView bannerView;
	private InterstitialAd interstitial;
	private NativeExpressAdView nativeExpressAdView;

	private RewardBasedVideoAd rewardBasedVideo;

    public static string bannerAppId = "YOUR_BANNER_AD_UNIT_ID";
    public static string middleAppId = "YOUR_MIDDLE_AD_UNIT_ID";
    public static string interstitialAppId = "YOUR_INTERSTITIAL_AD_UNIT_ID";
    public static string rewardAppId = "YOUR_REWARD_AD_UNIT_ID";
    public static string appId = "YOUR_ADMOB_APP_ID";

    private static Ads_Manager_Google _instance;

    private	float Time_StartAds;
	private	float	Time_ResumeAds;
	private	float	Time_ResultAds;
	private	float	Time_FirstCoolTime;

	public	bool	isCloseVideoAds;

	private bool isInterstialLoaded = false;
	private bool isVideoLoaded = false;

	private bool InterstitialHandlerSet;
	private bool VideoHandlerSet;
	public Action OnRewardVideoSucess;
	public Action OnRewardVideoFail;
	public	bool	rewaredAdsComplete;
	public Action OnInterstitialAdClose;

	public bool isPlayVideo = false;
	
	private Ads_Manager_Google()
	{
		Start();
		RequestInterstitial();
		RequestBanner();
		RequestRewardBasedVideo();
	}

	public static Ads_Manager_Google Instance()
	{
        if(_instance == null)
		{
			_instance = new Ads_Manager_Google();
		}

		return _instance;
	}

	public void Init()
	{
	}

	private void Start()
	{

        MobileAds.SetiOSAppPauseOnBackground(true);

		MobileAds.Initialize(appId);

		rewardBasedVideo = RewardBasedVideoAd.Instance;
		rewardBasedVideo.OnAdRewarded += this.RewardedVideoAdRewardedEvent;
		rewardBasedVideo.OnAdClosed += this.HandleRewardBasedVideoClosed;
	}

	private void HandleRewardBasedVideoClosed(object sender, System.EventArgs e)
	{
		Loom.QueueOnMainThread(() => {
			if(rewaredAdsComplete)
			{
				rewaredAdsComplete = false;

				if(OnRewardVideoSucess != null)
				{
					OnRewardVideoSucess();
					OnRewardVideoSucess = null;
				}
			}
			else
			{
				if(OnRewardVideoFail != null)
				{
					OnRewardVideoFail();
					OnRewardVideoFail = null;
				}
			}
		});

		isPlayVideo = false;

		RequestRewardBasedVideo();
	}

	

	public void showResultAds()
	{
		float curTime = Time.realtimeSinceStartup;

		int isRemoveAds = PlayerPrefs.GetInt("RemoveAds", 0);

		if(isRemoveAds == 0)
		{
			showInterstitialAds();
		}
	}

	public bool IsRewardVideoLoaded()
	{
		return rewardBasedVideo.IsLoaded();
	}

	public void ShowVideoAds()
	{
		if(rewardBasedVideo.IsLoaded()) 
		{
			isPlayVideo = true;
			rewardBasedVideo.Show();			
		}
		else
		{
			RequestRewardBasedVideo();
		}
	}
		
	public void showInterstitialAds()
	{
		int isRemoveAds = PlayerPrefs.GetInt("RemoveAds", 0);
		
		if(isRemoveAds == 0)
		{	
			if(interstitial.IsLoaded())
			{
				int watch = PlayerPrefs.GetInt("ViewInstAds", 0);
				PlayerPrefs.SetInt("ViewInstAds", watch + 1);
				
				ShowInterstitial();
			}	
		}
	}
	
	public bool IsInterstitialLoaded()
	{
        if (interstitial == null)
        {
            return false;
        }
        return interstitial.IsLoaded();
	}

	public void RequestInterstitial()
	{
		int isRemoveAds = PlayerPrefs.GetInt("RemoveAds", 0);
		
		if(isRemoveAds == 0)
		{
    		_RequestInterstitial();
		}
	}
		
	public void RequestBanner()
	{
		int isRemoveAds = PlayerPrefs.GetInt("RemoveAds", 0);

		if(isRemoveAds == 0)
		{			
			_RequestBanner();
		}
	}
		
	#region RewardedVideoAd callback handlers
	
	public void RewardedVideoAdRewardedEvent(object sender, Reward args)
	{
		rewaredAdsComplete = true;
	}
	#endregion
	
	#region InterstitialAd callback handlers
	
	public void InterstitialAdClosedEvent(object sender, EventArgs args)
	{
		Loom.QueueOnMainThread(() => {
			
			RequestInterstitial();
			if(OnInterstitialAdClose != null)
			{
				OnInterstitialAdClose();
			}
		});
	}

	public void ShowBannerView()
	{
		if(bannerView == null)
			return;

		int isRemoveAds = PlayerPrefs.GetInt("RemoveAds", 0);
		
		if(isRemoveAds == 0)
		{
			bannerView.SetPosition(GoogleMobileAds.Api.AdPosition.Bottom);
			bannerView.Show();
		}
	}

	public void HideBannerView()
	{
		if(bannerView == null)
			return;

		bannerView.Hide();
	}
	
	AdRequest CreateAdBannerRequest()
	{
		return new AdRequest.Builder().Build();
	}

	AdRequest CreateAdRewardRequest()
	{
		GoogleMobileAds.Api.Mediation.Vungle.VungleRewardedVideoMediationExtras extras = new GoogleMobileAds.Api.Mediation.Vungle.VungleRewardedVideoMediationExtras();
		extras.SetAllPlacements(new string[]{"YOUR_REWARD_PLACEMENT_ID"});
		
		return new AdRequest.Builder().AddMediationExtras(extras).Build();
	}
	
	AdRequest CreateAdInterstitialRequest()
	{
		GoogleMobileAds.Api.Mediation.Vungle.VungleInterstitialMediationExtras extras = new GoogleMobileAds.Api.Mediation.Vungle.VungleInterstitialMediationExtras();
		extras.SetAllPlacements(new string[]{"YOUR_DEFAULT_PLACEMENT_ID"});
		
		return new AdRequest.Builder().AddMediationExtras(extras).Build();
	}
	

	private void _RequestBanner()
	{
		if(bannerView != null)
			bannerView.Destroy();

		bannerView = new BannerView(bannerAppId, GoogleMobileAds.Api.AdSize.SmartBanner, GoogleMobileAds.Api.AdPosition.Bottom);
		bannerView.LoadAd(CreateAdBannerRequest());
		
		bannerView.Hide();
	}

	private void _RequestInterstitial()
	{
		if(interstitial != null)
			interstitial.Destroy();

		interstitial = new InterstitialAd(interstitialAppId);
		interstitial.OnAdClosed += this.InterstitialAdClosedEvent;		
		interstitial.LoadAd(CreateAdInterstitialRequest());
	}
	
	private void RequestRewardBasedVideo()
	{		
		rewardBasedVideo.LoadAd(CreateAdRewardRequest(), rewardAppId);       
	}
	
	private void ShowInterstitial()
	{
		if (interstitial.IsLoaded())
		{
			interstitial.Show();
		}
		else
		{
			MonoBehaviour.print("Interstitial is not ready yet");
		}
	}
	
	private void ShowRewardBasedVideo()
	{
		if (rewardBasedVideo.IsLoaded())
		{
			rewardBasedVideo.Show();
		}
		else
		{
			MonoBehaviour.print("Reward based video ad is not ready yet");
		}
	}
	#endregion
}

#if UNITY_ANDROID || UNITY_IPHONE
public class Ads_Manager_Heyzap
{
    public static string publisherID = "YOUR_HEYZAP_PUBLISHER_ID";

    private Ads_Manager_Heyzap()
    {
        Start();
        RequestInterstitial();
        RequestBanner();
        RequestRewardBasedVideo();
    }

    private static Ads_Manager_Heyzap _instance;

    public bool isPlayVideo = false;

    public Action OnRewardVideoSucess;

    public Action OnRewardVideoFail;

    public Action OnInterstitialAdClose;

    public static Ads_Manager_Heyzap Instance()
    {
        if (_instance == null)
        {
            _instance = new Ads_Manager_Heyzap();
        }

        return _instance;
    }

    public void Init()
    {
    }

    private void Start()
    {
        Heyzap.HeyzapAds.SetGdprConsent(true);
        HeyzapAds.Start(publisherID, HeyzapAds.FLAG_NO_OPTIONS);

        HZInterstitialAd.AdDisplayListener adDisplayListener = delegate (string adState, string adTag)
        {
            if (adState.Equals("show"))
            {
            }
            if (adState.Equals("hide"))
            {
                InterstitialAdClosedEvent();
            }
            if (adState.Equals("click"))
            {
            }
            if (adState.Equals("failed"))
            {
            }
            if (adState.Equals("available"))
            {
            }
            if (adState.Equals("fetch_failed"))
            {
            }
            if (adState.Equals("audio_starting"))
            {
                UnityEngine.AudioListener.volume = 0.0f;
            }
            if (adState.Equals("audio_finished"))
            {
                UnityEngine.AudioListener.volume = 1.0f;
            }
        };

        HZInterstitialAd.SetDisplayListener(adDisplayListener);



        HZIncentivizedAd.AdDisplayListener incentivizedListener = delegate (string adState, string adTag)
        {
            if (adState.Equals("hide"))
            {
                OnVideoDidCloseEvent();
            }
            if (adState.Equals("incentivized_result_complete"))
            {
                OnVideoDidRewardEvent();
            }
            if (adState.Equals("incentivized_result_incomplete"))
            {
                OnVideoDidRewardFailEvent();
            }
            if (adState.Equals("audio_starting"))
            {
                UnityEngine.AudioListener.volume = 0.0f;
            }
            if (adState.Equals("audio_finished"))
            {
                UnityEngine.AudioListener.volume = 1.0f;
            }
        };

        HZIncentivizedAd.SetDisplayListener(incentivizedListener);



        HZVideoAd.AdDisplayListener videoAdListener = delegate (string adState, string adTag)
        {
            if (adState.Equals("hide"))
            {
                InterstitialAdClosedEvent();
            }
            if (adState.Equals("audio_starting"))
            {
                UnityEngine.AudioListener.volume = 0.0f;
            }
            if (adState.Equals("audio_finished"))
            {
                UnityEngine.AudioListener.volume = 1.0f;
            }
        };

        HZVideoAd.SetDisplayListener(videoAdListener);


        HZVideoAd.Fetch();
    }

    private void OnVideoDidCloseEvent()
    {
        Loom.QueueOnMainThread(() =>
        {
            this.isPlayVideo = false;
        });
    }

    public void OnDestroy()
    {

    }

    private void OnVideoDidRewardEvent()
    {
        Loom.QueueOnMainThread(() =>
        {
            if (OnRewardVideoSucess != null)
            {
                OnRewardVideoSucess();
                OnRewardVideoSucess = null;
            }
        });
    }

    private void OnVideoDidRewardFailEvent()
    {
        Loom.QueueOnMainThread(() =>
        {
            if (OnRewardVideoFail != null)
            {
                OnRewardVideoFail();
                OnRewardVideoFail = null;
            }
        });
    }

    public void InterstitialAdClosedEvent()
    {
        Loom.QueueOnMainThread(() => {

            RequestInterstitial();
            if (OnInterstitialAdClose != null)
            {
                OnInterstitialAdClose();
            }
        });
    }

    public void showResultAds()
    {
        float curTime = Time.realtimeSinceStartup;

        int isRemoveAds = PlayerPrefs.GetInt("RemoveAds", 0);

        if (isRemoveAds == 0)
        {
            showInterstitialAds();
        }
    }

    public bool IsRewardVideoLoaded()
    {
        return HZIncentivizedAd.IsAvailable();
    }

    public void ShowVideoAds()
    {
        if (IsRewardVideoLoaded())
        {
            isPlayVideo = true;
            HZIncentivizedAd.Show();
        }
    }

    public void showInterstitialAds()
    {
        int isRemoveAds = PlayerPrefs.GetInt("RemoveAds", 0);

        if (isRemoveAds == 0)
        {
            if (IsInterstitialLoaded())
            {
                int watch = PlayerPrefs.GetInt("ViewInstAds", 0);
                PlayerPrefs.SetInt("ViewInstAds", watch + 1);

                HZInterstitialAd.Show();
            }
        }
    }

    public bool IsInterstitialLoaded()
    {
        return HZInterstitialAd.IsAvailable();
    }

    public void RequestInterstitial()
    {
    }

    public void RequestBanner()
    {
        int isRemoveAds = PlayerPrefs.GetInt("RemoveAds", 0);

        if (isRemoveAds == 0)
        {
            _RequestBanner();
        }
    }


    public void ShowBannerView()
    {
        int isRemoveAds = PlayerPrefs.GetInt("RemoveAds", 0);

        if (isRemoveAds == 0)
        {
            HZBannerShowOptions options = new HZBannerShowOptions();
            options.Position = HZBannerShowOptions.POSITION_BOTTOM;

            HZBannerAd.ShowWithOptions(options);
        }
    }

    public void HideBannerView()
    {
        HZBannerAd.Hide();
    }

    private void _RequestBanner()
    {
    }

    private void _RequestInterstitial()
    {
    }

    private void RequestRewardBasedVideo()
    {
    }

    private void ShowInterstitial()
    {
        if (IsInterstitialLoaded())
        {
            HZInterstitialAd.Show();
        }
    }

    private void ShowRewardBasedVideo()
    {
        if (IsRewardVideoLoaded())
        {
            HZIncentivizedAd.Show();
        }
    }
}

public class Ads_Manager_Yumi
{
    public static string bannerAppId = "YOUR_YUMI_BANNER_ID";
    public static string interstitialAppId = "YOUR_YUMI_INTERSTITIAL_ID";
    public static string rewardAppId = "YOUR_YUMI_REWARD_ID";
    public static string channelId = "YOUR_YUMI_CHANNEL_ID";

    private static Ads_Manager_Yumi _instance;

    public bool isPlayVideo = false;

    public Action OnRewardVideoSucess;
    public Action OnInterstitialAdClose;

    private Ads_Manager_Yumi()
    {
        Start();
        RequestInterstitial();
        RequestBanner();
        RequestRewardBasedVideo();

        YumiMediationSDK_Unity.hiddenYumiMediationBanner (true);
    }

    public static Ads_Manager_Yumi Instance()
    {
        if (_instance == null)
        {
            _instance = new Ads_Manager_Yumi();
        }

        return _instance;
    }

    public void Init()
    {
    }

    private void Start()
    {
        YumiMediationSDK_Unity.initYumiMediationInterstitial (interstitialAppId, channelId, Application.version);
        YumiMediationSDKManager.yumiMediationInterstitialWillDismissScreenEvent += InterstitialAdClosedEvent;

        YumiMediationSDK_Unity.loadYumiMediationVideo (rewardAppId, channelId, Application.version);
        YumiMediationSDKManager.yumiMediationVideoDidRewardEvent += OnVideoDidRewardEvent;
        YumiMediationSDKManager.yumiMediationVideoDidCloseEvent += OnVideoDidCloseEvent;

        YumiMediationSDK_Unity.initYumiMediationBanner (bannerAppId, channelId, Application.version, YumiMediationSDK_Unity.YumiMediationBannerPosition.Bottom); 

    }

    private void OnVideoDidCloseEvent()
    {
        Loom.QueueOnMainThread(() =>
        {
			UnityEngine.AudioListener.volume = 1.0f;
			this.isPlayVideo = false;
        });
    }

    public void OnDestroy()
    {
        YumiMediationSDKManager.yumiMediationInterstitialWillDismissScreenEvent -= InterstitialAdClosedEvent;
        YumiMediationSDKManager.yumiMediationVideoDidRewardEvent -= OnVideoDidRewardEvent;
    }

    private void OnVideoDidRewardEvent()
    {
        Loom.QueueOnMainThread(() =>
        {
            if (OnRewardVideoSucess != null)
            {
				OnRewardVideoSucess();
                OnRewardVideoSucess = null;
            }
        });
    }

    public void InterstitialAdClosedEvent()
    {
        Loom.QueueOnMainThread(() => {

			UnityEngine.AudioListener.volume = 1.0f;

			RequestInterstitial();
            if (OnInterstitialAdClose != null)
            {
                OnInterstitialAdClose();
            }
        });
    }

    public void showResultAds()
    {
        float curTime = Time.realtimeSinceStartup;

        int isRemoveAds = PlayerPrefs.GetInt("RemoveAds", 0);

        if (isRemoveAds == 0)
        {
            showInterstitialAds();
        }
    }

    public bool IsRewardVideoLoaded()
    {
        return YumiMediationSDK_Unity.isVideoReady();
    }

    public void ShowVideoAds()
    {
        if (IsRewardVideoLoaded())
        {
			UnityEngine.AudioListener.volume = 0.0f;
            isPlayVideo = true;
            YumiMediationSDK_Unity.playVideo();
        }
    }

    public void showInterstitialAds()
    {
        int isRemoveAds = PlayerPrefs.GetInt("RemoveAds", 0);

        if (isRemoveAds == 0)
        {
            if (IsInterstitialLoaded())
            {
                int watch = PlayerPrefs.GetInt("ViewInstAds", 0);
                PlayerPrefs.SetInt("ViewInstAds", watch + 1);

                ShowInterstitial();
            }
        }
    }

    public bool IsInterstitialLoaded()
    {
        return YumiMediationSDK_Unity.isInterstitialReady();
    }
	
	public void RequestInterstitial()
	{
		int isRemoveAds = PlayerPrefs.GetInt("RemoveAds", 0);
		
		if(isRemoveAds == 0)
		{
    		_RequestInterstitial();
		}
	}
	
	public void RequestBanner()
	{
		int isRemoveAds = PlayerPrefs.GetInt("RemoveAds", 0);
		
		if(isRemoveAds == 0)
		{			
			_RequestBanner();
		}
	}

    public void ShowBannerView()
    {
        int isRemoveAds = PlayerPrefs.GetInt("RemoveAds", 0);

        if (isRemoveAds == 0)
        {
            YumiMediationSDK_Unity.hiddenYumiMediationBanner (false);
        }
    }

    public void HideBannerView()
    {
        YumiMediationSDK_Unity.hiddenYumiMediationBanner (true);
    }
    #region request Ads

    private void _RequestBanner()
    {
        YumiMediationSDK_Unity.loadAd (true);
    }

    private void _RequestInterstitial()
    {
    }

    private void RequestRewardBasedVideo()
    {
    }

    private void ShowInterstitial()
    {
        if (IsInterstitialLoaded())
        {
			UnityEngine.AudioListener.volume = 0.0f;

			YumiMediationSDK_Unity.present();
        }
    }

    private void ShowRewardBasedVideo()
    {
        if (IsRewardVideoLoaded())
        {
			UnityEngine.AudioListener.volume = 0.0f;

			YumiMediationSDK_Unity.playVideo();
        }
    }
    #endregion
}

#endif
