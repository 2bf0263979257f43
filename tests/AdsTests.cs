/*
 * Checks when AdsManager agrees to show an ad and what follows. The test class is itself the ads
 * listener, and it records each callback as a "type status" string. Most tests store an approved
 * consent before loading the scene. They then step frames so that the ads report back, and they
 * watch the mute flags of the music and sound sources.
 */
using System.Collections.Generic;
using Core.Services;
using RalroLix;
using UnityEngine;
using Xunit;

public class AdsTests : GameTest, IAdsListener
{
    private readonly List<string> _heard = new List<string>();

    void IAdsListener.OnAdsCompleted(AdsType adsType, string status) => _heard.Add(adsType + " " + status);

    private static bool Muted(string source) => Engine.Find(source).GetComponent<AudioSource>().mute;

    /// <summary>
    /// The consent is written to PlayerPrefs before the scene loads, so the game starts with it
    /// already approved.
    /// </summary>
    private static void LoadAfterConsent()
    {
        PlayerPrefs.SetInt("ralrolix_consent", (int)ConsentState.APPROVED);
        Scene.Load();
    }

    [Fact]
    public void NothingShowsBeforeAConsentDecision()
    {
        Scene.Load();
        Assert.False(AdsManager.Instance.ShowAds(AdsType.Intersitial, this));
        Assert.False(AdsManager.Instance.ShowAds(AdsType.Banner, this));
    }

    [Fact]
    public void AnInterstitialSilencesTheGameAndWaitsOutItsCooldownInGameTime()
    {
        LoadAfterConsent();
        SoundManager.Instance.MuteSound(true);

        Assert.True(AdsManager.Instance.ShowAds(AdsType.Intersitial, this));
        // The interstitial reports "shown" after one frame and "closed" after the next, and the
        // music stays muted in between.
        Frames();
        Assert.Equal(new[] { "Intersitial shown" }, _heard);
        Assert.True(Muted("MusicSource"));
        Frames();
        Assert.Equal(new[] { "Intersitial shown", "Intersitial closed" }, _heard);
        // Sound was muted by the player before the ad, so the ad's end gives back those settings:
        // music comes back on and sound stays off.
        Assert.False(Muted("MusicSource"));
        Assert.True(Muted("SoundSource"));

        Assert.False(AdsManager.Instance.ShowAds(AdsType.Intersitial, this));
        Time.timeScale = 0;
        // A long frame at timeScale 0 adds no scaled time, so the cooldown is still running. A
        // later frame of 180 at normal scale ends it.
        Engine.Frame(200);
        Assert.False(AdsManager.Instance.ShowAds(AdsType.Intersitial, this));
        Time.timeScale = 1;
        Engine.Frame(180);
        Assert.True(AdsManager.Instance.ShowAds(AdsType.Intersitial, this));
    }

    [Fact]
    public void ARewardedVideoReportsItsFinishAndGivesTheSoundBack()
    {
        LoadAfterConsent();
        Assert.True(AdsManager.Instance.ShowAds(AdsType.Reward, this, "level_end"));
        // The rewarded video keeps sound muted for three frames in all before it reports
        // "finished".
        Frames();
        Assert.True(Muted("SoundSource"));
        Frames(2);
        Assert.Equal(new[] { "Reward finished" }, _heard);
        Assert.False(Muted("SoundSource"));
    }

    [Theory]
    [InlineData(AdsType.Banner)]
    [InlineData(AdsType.BannerTop)]
    public void ABannerRaisesItsEventsAsItShowsAndHides(AdsType banner)
    {
        LoadAfterConsent();
        var events = new List<string>();
        // The handlers are attached after the load, so they record only this show and hide, in
        // that order.
        AdsManager.Instance.OnBannerShow += () => events.Add("show");
        AdsManager.Instance.OnBannerHide += () => events.Add("hide");

        Assert.True(AdsManager.Instance.ShowAds(banner, this));
        Assert.True(AdsManager.Instance.IsBannerShowed);
        AdsManager.Instance.HideAds(banner);
        Assert.False(AdsManager.Instance.IsBannerShowed);
        Assert.Equal(new[] { "show", "hide" }, events);
    }

    [Fact]
    public void NoAdShowsWhenTheFullVersionIsBoughtOrTheInternetIsOff()
    {
        LoadAfterConsent();
        Store.MarkBought("FullVersion");
        Assert.False(AdsManager.Instance.ShowAds(AdsType.Reward, this));

        // The engine is reset and the scene reloaded, so the check with no internet starts from a
        // fresh game.
        Engine.Reset();
        LoadAfterConsent();
        Application.internetReachability = NetworkReachability.NotReachable;
        Assert.False(AdsManager.Instance.ShowAds(AdsType.Reward, this));
    }
}
