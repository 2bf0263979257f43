/*
 * Defines the contract each ad provider fulfils for AdsManager, plus banner events that providers
 * raise through InvokeBannerShow and InvokeBannerHide.
 */
using System;

namespace Core.Services
{
	public abstract class AdsService : UnityEngine.MonoBehaviour
	{
		public event Action OnBannerShow;
		public event Action OnBannerHide;

		public abstract void Init();
		public abstract void ShowAds(AdsType adsType, IAdsListener listener, string placement);
		public abstract void HideAds(AdsType adsType);
		public abstract bool IsAdsAvailable(AdsType adsType);
		public abstract bool IsBannerShowed();

		/// <summary>
		/// Handlers are cleared after firing, so a subscriber must subscribe again for each show.
		/// </summary>
		public void InvokeBannerShow()
		{
			if (OnBannerShow != null)
			{
				OnBannerShow();
				OnBannerShow = null;
			}
		}

		public void InvokeBannerHide()
		{
			if (OnBannerHide != null)
			{
				OnBannerHide();
				OnBannerHide = null;
			}
		}
	}
}
