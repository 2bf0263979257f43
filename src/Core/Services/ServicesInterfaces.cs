using UnityEngine;

namespace Core.Services
{
    #region Ads

    /// <summary>
    /// Тип реламных показов
    /// </summary>
    public enum AdsType
	{
		/// <summary>
		/// All is 0; IsAdsAvailable in Appodeal returns false for it.
		/// </summary>
		All,
		Intersitial,
		Reward,
		Banner,
		BannerBottom,
		BannerTop
	}

    /// <summary>
    /// Интерфейс для получения реакции на реклиму
    /// </summary>
    public interface IAdsListener
    {
        /// <summary>
        /// Status strings used: "finished", "shown", "closed".
        /// </summary>
        void OnAdsCompleted(AdsType adsType, string status);
    }

    #endregion
}
