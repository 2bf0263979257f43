/*
 * Drives the consent flow from end to end. The lookup served by GameTest decides whether the panel
 * appears. While the panel is open, time is paused and the volume is silenced. Each answer is
 * stored under the game's id and sent both to the collector and to the log. One test feeds
 * ConsentPanel a long agreement to check how it is split over Text clones. The last test calls
 * Consent directly, to check its storage and its listener calls.
 */
using System.Collections.Generic;
using System.Linq;
using RalroLix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ConsentTests : GameTest
{
    private const string ID = "ralrolix";

    private static bool PanelOpen => Engine.Find("ConsentPanel") != null;

    [Fact]
    public void InTheEuThePanelAsksAndAnAgreementStartsTheAds()
    {
        Scene.Load();
        // RunUntil is needed because the panel waits on the location lookup, which is a real web
        // request.
        RunUntil(() => PanelOpen);
        Assert.Equal("Ads and your data", TextOf("Header"));
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(0, AudioListener.volume);

        Click("Agree");
        Click("ConsentClose");
        // Two collected requests, the open and then the answer, show that both calls reached the
        // collector before the asserts below run.
        RunUntil(() => Collected.Count == 2);

        Assert.Equal(ConsentState.APPROVED, Consent.GetConsentState(ID));
        Assert.False(PanelOpen);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(1, AudioListener.volume);
        Assert.Contains("Firebase event consent\n", Output.ToString());
        Assert.Contains("Firebase event consent_yes", Output.ToString());
        Assert.Equal(new[] { "/open?project=mimporridge", "/consent?project=mimporridge&answer=YES" }, Collected);
        Assert.Contains("consent True", Output.ToString());
    }

    [Fact]
    public void ADeclineIsKeptAndNotAskedAgainInThatRun()
    {
        Scene.Load();
        RunUntil(() => PanelOpen);
        Click("Disagree");
        Click("ConsentClose");
        RunUntil(() => Collected.Count == 2);
        Frames(10);

        Assert.Equal(ConsentState.DECLINED, Consent.GetConsentState(ID));
        Assert.False(PanelOpen);
        Assert.Contains("/consent?project=mimporridge&answer=NO", Collected);
        Assert.Contains("consent False", Output.ToString());
    }

    [Fact]
    public void OutsideTheEuItAgreesWithNoPanelAndAnUnreachableLookupAsks()
    {
        // A lookup answering US makes the game agree with no panel, so no /open request is ever
        // sent.
        Country = "US,127.0.0.1";
        Scene.Load();
        RunUntil(() => Consent.GetConsentState(ID) == ConsentState.APPROVED);
        Frames(5);
        Assert.False(PanelOpen);
        Assert.DoesNotContain("/open?project=mimporridge", Collected);

        Engine.Reset();
        // A null country makes the lookup answer 503. With no location the game opens the panel
        // anyway, and the state stays undefined until an answer comes.
        Country = null;
        Scene.Load();
        RunUntil(() => PanelOpen);
        Assert.Equal(ConsentState.UNDEFINED, Consent.GetConsentState(ID));
    }

    [Fact]
    public void ALongAgreementSpreadsOverTextClonesThatTheNextInitRemoves()
    {
        Scene.Load();
        RunUntil(() => PanelOpen);
        var panel = Engine.Find("ConsentPanel").GetComponent<ConsentPanel>();
        // The lengths set the split. a, a newline and b make 601 + 300 = 901 characters, which
        // stay in the original Text. The expected clones show c's 2500 characters spread as 1000,
        // 1000 and 500, so each clone holds at most 1000.
        string a = new string('a', 600), b = new string('b', 300), c = new string('c', 2500);
        panel.Init(Config(a + "\n" + b + "\n" + c));

        Assert.Equal(a + "\n" + b, TextOf("Agreement"));
        var clones = Engine.Objects.Where(o => o.name == "Agreement(Clone)").Select(o => o.GetComponent<Text>().text);
        Assert.Equal(new[] { c.Substring(0, 1000), c.Substring(0, 1000), c.Substring(0, 500) }, clones);

        // A second Init must destroy the first one's clones and put the short text back into the
        // original Text.
        panel.Init(Config("short"));
        Assert.Equal("short", TextOf("Agreement"));
        Assert.Null(Engine.Find("Agreement(Clone)"));
    }

    /// <summary>
    /// Builds a config in code, filling its private fields by name through Scene.Set, with the
    /// agreement given as a TextAsset.
    /// </summary>
    private static ConsentConfig Config(string agreement)
    {
        var config = ScriptableObject.CreateInstance<ConsentConfig>();
        Scene.Set(config, "_id", "long");
        Scene.Set(config, "_agreementTextAsset", new TextAsset(agreement));
        return config;
    }

    /// <summary>
    /// Records each callback with its id, so the test can check both the order and the id.
    /// </summary>
    private class Listener : IConsentListener
    {
        public readonly List<string> Heard = new List<string>();
        public void OnAgree(string id) => Heard.Add("agree " + id);
        public void OnDecline(string id) => Heard.Add("decline " + id);
        public void OnRewoke(string id) => Heard.Add("rewoke " + id);
    }

    [Fact]
    public void ConsentStoresAndAnnouncesEachAnswerUntilUnsubscribed()
    {
        // This test uses Consent alone, with no scene loaded.
        var listener = new Listener();
        Consent.Subscribe(listener);
        Consent.Agree("x");
        Assert.True(Consent.IsPlayerAgree("x"));
        Consent.Decline("x");
        Assert.Equal(ConsentState.DECLINED, Consent.GetConsentState("x"));
        Consent.Rewoke("x");
        Assert.Equal(ConsentState.UNDEFINED, Consent.GetConsentState("x"));
        Assert.Equal(new[] { "agree x", "decline x", "rewoke x" }, listener.Heard);

        // After Unsubscribe the three calls still run, but the listener must hear none of them, so
        // its count stays at three.
        Consent.Unsubscribe(listener);
        Consent.Agree("x");
        Consent.Decline("x");
        Consent.Rewoke("x");
        Assert.Equal(3, listener.Heard.Count);
    }
}
