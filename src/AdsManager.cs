/*
 * Coordinates the ad provider components in _adsServices. Start initializes each one. ShowAds
 * hands a request to the first provider that reports an ad of that type available. The provider's
 * banner show and hide notifications are relayed through this class's own events. Nothing is shown
 * once the "FullVersion" product is purchased or the device is offline. Interstitials also need
 * 180 seconds to pass between shows.
 */
using System;
using Core.Services;
using UnityEngine;

public class AdsManager : MonoBehaviour
{
    private static AdsManager _instance;

	[SerializeField]
	private AdsService[] _adsServices;

	/// <summary>
	/// Seconds since the last interstitial; starting at 180 lets the first interstitial through at
	/// once.
	/// </summary>
	private float _timer = 180f;

	public static AdsManager Instance
    {
        get { return _instance; }
    }

    public event Action OnBannerShow;
    public event Action OnBannerHide;

	// Use this for initialization
	void Start ()
    {
		DontDestroyOnLoad(this);

		// Instance is assigned here in Start, so it reads null for anyone asking before this runs.
		_instance = this;

		foreach(AdsService service in _adsServices)
		{
			service.Init();
		}
    }

    private void Update()
    {
        // Time.deltaTime is scaled, so time spent with Time.timeScale at 0 (as while the consent
        // panel is open) does not count toward the gap.
        _timer += Time.deltaTime;
    }

    /// <summary>
    /// Показать рекламу
    /// </summary>
    public bool ShowAds(AdsType adsType, IAdsListener listener, string placement = null)
    {
		if (IAPController.Instance.IsProductPurchased("FullVersion"))
		{
			return false;
		}

		// Example: 120 s after the last interstitial _timer is 120 and the call returns false;
		// banners and rewarded ads are not throttled.
		if(adsType == AdsType.Intersitial && _timer < 180f)
		{
			return false;
		}

        Debug.Log("Prepare for show ads " + adsType.ToString());
        if(Application.internetReachability != NetworkReachability.NotReachable)
        {
			foreach(AdsService service in _adsServices)
			{
				if(service.IsAdsAvailable(adsType))
				{
					if(adsType == AdsType.Banner || adsType == AdsType.BannerBottom || adsType == AdsType.BannerTop)
					{
						// Subscribed before service.ShowAds because a provider may raise the
						// banner event inside that call; AdsService clears its handlers after each
						// raise, so the subscription lasts for one raise only.
						service.OnBannerShow += BannerShow;
						service.OnBannerHide += BannerHide;
					}

					service.ShowAds(adsType, listener, placement);

					if(adsType == AdsType.Intersitial)
					{
						_timer = 0f;
					}

					// Returns after the first provider that reports availability; later providers
					// are not tried for this call.
					return true;
				}
				else
				{
					Debug.Log("Ads " + adsType.ToString() + " is not available for " + service.name);
				}
			}
        }

		return false;
    }

    /// <summary>
    /// Скрыть рекламу
    /// </summary>
    public void HideAds(AdsType adsType)
    {
		foreach (AdsService service in _adsServices)
		{
			// Hiding runs before unsubscribing, so the provider's hide notification still reaches
			// BannerHide.
			service.HideAds(adsType);

			if (adsType == AdsType.Banner || adsType == AdsType.BannerBottom || adsType == AdsType.BannerTop)
			{
				service.OnBannerShow -= BannerShow;
				service.OnBannerHide -= BannerHide;
			}
		}
	}

	void BannerShow()
	{
		if (OnBannerShow != null)
		{
			OnBannerShow();
		}
	}

	void BannerHide()
	{
		if (OnBannerHide != null)
		{
			OnBannerHide();
		}
	}
		
    /// <summary>
    /// Флаг отключения рекламы
    /// </summary>
    public static bool IsAdsEnabled
    {
        get
        {
            // Constant: nothing here turns ads off.
            return true;
        }
    }

	public bool IsBannerShowed
	{
		get
		{
			bool result = false;
			foreach (AdsService service in _adsServices)
			{
				if(service.IsBannerShowed())
				{
					result = true;
					break;
				}
			}
			return result;
		}
	}
}
