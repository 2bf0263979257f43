/*
 * Adapts the Appodeal SDK to the AdsService contract and delays SDK start-up until the player has
 * decided on AppodealConsentId. Init reads the stored consent state. If it is still undefined, the
 * service stays subscribed to Consent, and OnAgree or OnDecline later run InternalInit.
 * InternalInit unsubscribes, disables three networks and initializes the interstitial, banner and
 * rewarded formats with the consent flag. ShowAds keeps the caller's listener; SDK callbacks
 * report back to it and mute or unmute game sound around full-screen ads. Banner visibility is
 * tracked locally and reported through the base-class banner events.
 */
using UnityEngine;
using Core.Services;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;

public class AppodealAdsService : AdsService, IBannerAdListener, IRewardedVideoAdListener, IInterstitialAdListener, IPermissionGrantedListener, RalroLix.IConsentListener
{
	private const string AppodealConsentId = "ralrolix";

    [SerializeField]
    private string _iosKey;

    [SerializeField]
    private string _androidKey;

	/// <summary>
	/// Set only when an interstitial or rewarded ad is actually shown, and kept until the next such
	/// show.
	/// </summary>
	IAdsListener _listener;
	/// <summary>
	/// Changed by ShowAds and HideAds, not by SDK callbacks (onBannerShown does nothing).
	/// </summary>
	bool _isBannerShowed;

	private void Awake()
	{
        
	}

    public override void Init()
    {
		try
		{
			// Subscribing before reading the state means a decision made later still reaches
			// InternalInit.
			RalroLix.Consent.Subscribe(this);

			// get consent state and init appodeal if acceptable
			var state = RalroLix.Consent.GetConsentState(AppodealConsentId);
			if(state == RalroLix.ConsentState.UNDEFINED)
			{
				// Undefined means the player has not chosen yet, so the SDK stays uninitialized
				// until OnAgree or OnDecline.
				return;
			}

			// Init appodeal when user made a decision about consent
			InternalInit();
		}
		catch(System.Exception)
		{}
    }

	private void InternalInit()
	{
		// Initialized once: later consent decisions no longer reach this service.
		RalroLix.Consent.Unsubscribe(this);
		// Your app key from Appodeal
		string appKey = _androidKey;
		Appodeal.setSmartBanners(false);

		Appodeal.disableNetwork("ogury");
		Appodeal.disableNetwork("vungle");
		Appodeal.disableNetwork("mopub");

		// The last argument is true only for a stored APPROVED state, so a decline still
		// initializes the SDK, but with consent false.
		Appodeal.initialize(appKey, Appodeal.INTERSTITIAL | Appodeal.BANNER | Appodeal.REWARDED_VIDEO, RalroLix.Consent.IsPlayerAgree(AppodealConsentId));

		// Set rewarded video listeners (optional api method)
		Appodeal.setRewardedVideoCallbacks(this);
		Appodeal.setInterstitialCallbacks(this);
		Appodeal.setBannerCallbacks(this);
	}

    public override void ShowAds(AdsType adsType, IAdsListener listener, string placement)
    {
		try
		{
			switch (adsType)
			{
				case AdsType.Intersitial:
					
					// Shows only if already loaded; the listener is stored only then, so after a
					// skipped show, callbacks go to the previous listener.
					if (Appodeal.isLoaded(Appodeal.INTERSTITIAL))
					{
						if (string.IsNullOrEmpty(placement))
						{
							Appodeal.show(Appodeal.INTERSTITIAL);
						}
						else
						{
							Appodeal.show(Appodeal.INTERSTITIAL, placement);
						}

						_listener = listener;

						
					}

					break;
				case AdsType.Reward:
					if (Appodeal.isLoaded(Appodeal.REWARDED_VIDEO))
					{
						if (string.IsNullOrEmpty(placement))
						{
							Appodeal.show(Appodeal.REWARDED_VIDEO);
						}
						else
						{
							Appodeal.show(Appodeal.REWARDED_VIDEO, placement);
						}

						_listener = listener;
					}
					break;
				// Banner and BannerBottom both use the bottom position.
				case AdsType.Banner:
				case AdsType.BannerBottom:
					Debug.Log("Try to show ads " + Appodeal.BANNER_BOTTOM.ToString());
					Appodeal.show(Appodeal.BANNER_BOTTOM);
					// Marked shown at once, without waiting for the SDK; InvokeBannerShow then
					// fires the handlers AdsManager attached just before this call.
					_isBannerShowed = true;
					InvokeBannerShow();
					break;
				case AdsType.BannerTop:
					Debug.Log("Try to show ads " + Appodeal.BANNER_TOP.ToString());
					Appodeal.show(Appodeal.BANNER_TOP);
					_isBannerShowed = true;
					InvokeBannerShow();
					break;
			}
		}
		catch(System.Exception)
		{

		}
    }

    public override void HideAds(AdsType adsType)
    {
		try
		{

			switch (adsType)
			{
				case AdsType.Banner:
				case AdsType.BannerBottom:
					Debug.Log("Try to hide ads " + adsType.ToString());

                // BUG: Appodeal
                // видимо из-за ошибки верстки в плагине сразу 4 объявления считаются стандартным баннером
                Appodeal.hide(Appodeal.BANNER);

					_isBannerShowed = false;
					InvokeBannerHide();
					break;
				case AdsType.BannerTop:
					Debug.Log("Try to hide ads " + adsType.ToString());
					// The top banner is hidden through the same general BANNER flag as the bottom
					// one.
					Appodeal.hide(Appodeal.BANNER);
					_isBannerShowed = false;
					InvokeBannerHide();
					break;
			}
		}
		catch(System.Exception)
		{

		}
    }

    public override bool IsAdsAvailable(AdsType adsType)
    {
        switch (adsType)
        {
            case AdsType.Intersitial:
                return Appodeal.isLoaded(Appodeal.INTERSTITIAL);
            case AdsType.Reward:
                return Appodeal.isLoaded(Appodeal.REWARDED_VIDEO);
			case AdsType.Banner:
                return Appodeal.isLoaded(Appodeal.BANNER);
			case AdsType.BannerBottom:
				return Appodeal.isLoaded(Appodeal.BANNER_BOTTOM);
			case AdsType.BannerTop:
				return Appodeal.isLoaded(Appodeal.BANNER_TOP);
            // All, and any other value, gives false.
            default:
                return false;
        }
    }

	/// <summary>
	/// Баннер покзан
	/// </summary>
	public override bool IsBannerShowed()
	{
		return _isBannerShowed;
	}

    #region Video Callback handlers

	public void onRewardedVideoLoaded(bool isPrecache)
	{
	}

	public void onRewardedVideoFailedToLoad()
	{
	}

	public void onRewardedVideoShown()
	{
        // Game sound is muted while the rewarded video is on screen and restored in
        // onRewardedVideoClosed.
        SoundManager.Instance.MuteOnAds(true);
		Debug.Log("onRewardedVideoShown");
	}

	public void onRewardedVideoFinished(double amount, string name)
	{
        // The reward is reported only here; a video closed early sends nothing to the listener.
        if (_listener != null)
            _listener.OnAdsCompleted(AdsType.Reward, "finished");
        Debug.Log("onRewardedVideoFinished");
	}

	public void onRewardedVideoClosed(bool finished)
	{
        SoundManager.Instance.MuteOnAds(false);
        Debug.Log("onRewardedVideoClosed");
	}
    #endregion

    #region Interstitial Callback handlers

    public void onInterstitialLoaded()
    {
    }

	public void onInterstitialLoaded(bool isPrecache)
	{
	}

	public void onInterstitialFailedToLoad()
	{
    }

	public void onInterstitialShown()
	{
        // The listener hears two calls per interstitial: "shown" here and "closed" when it ends.
        if (_listener != null)
            _listener.OnAdsCompleted(AdsType.Intersitial, "shown");
        SoundManager.Instance.MuteOnAds(true);
	}

	public void onInterstitialClosed()
	{
        if (_listener != null)
            _listener.OnAdsCompleted(AdsType.Intersitial, "closed");
		SoundManager.Instance.MuteOnAds(false);
    }

    public void onInterstitialClicked()
	{
	}

    #endregion

    #region Write external storage permission grant callback

    public void writeExternalStorageResponse(int result)
	{
		// Zero means granted; any other value turns off the SDK's own check for this permission.
		if (result == 0)
		{
			Debug.Log("WRITE_EXTERNAL_STORAGE permission granted");
		}
		else
		{
			Appodeal.disableWriteExternalStoragePermissionCheck();
			Debug.Log("WRITE_EXTERNAL_STORAGE permission grant refused");
		}
	}

	public void accessCoarseLocationResponse(int result)
	{
		if (result == 0)
		{
			Debug.Log("ACCESS_COARSE_LOCATION permission granted");
		}
		else
		{
			Appodeal.disableLocationPermissionCheck();
			Debug.Log("ACCESS_COARSE_LOCATION permission grant refused");
		}
	}

    #endregion

    #region Banner callback handlers

    public void onBannerLoaded()
	{
	}

	public void onBannerLoaded(bool isPrecache)
	{
	}

	public void onBannerFailedToLoad()
	{
	}

	public void onBannerShown()
	{
	}

	public void onBannerClicked()
	{
    }

	#endregion

	/// <summary>
	/// Initializes Appodeal on the first decision for AppodealConsentId; the consent flag itself is
	/// read from it.
	/// </summary>
	public void OnAgree(string id)
	{
		if (id == AppodealConsentId) InternalInit();
	}

	/// <summary>
	/// Does nothing; after InternalInit the service is no longer subscribed anyway.
	/// </summary>
	public void OnRewoke(string id)
	{

	}

	public void OnDecline(string id)
	{
		// A decline initializes the SDK too; IsPlayerAgree then passes false.
		if (id == AppodealConsentId) InternalInit();
	}
}
