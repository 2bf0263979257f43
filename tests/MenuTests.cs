/*
 * Exercises the main menu on the loaded scene. Settings open only after a right answer to the
 * parental gate. The tests cover the sound and music toggles with their sprites and analytics
 * lines, and Escape closing settings. They also cover the menu's entry sound, popups placed in a
 * container that closes them, and the YouTube link chosen by the UI language.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    private static bool SettingsOpen => Engine.Find("SettingsPopup") != null;
    private static string Sprite(string name) => Engine.Find(name).GetComponent<Image>().overrideSprite.name;

    [Fact]
    public void SettingsOpenBehindTheGateSwitchSoundAndMusicAndCloseOnBack()
    {
        Scene.Load();
        Click("Settings");
        Assert.NotNull(Engine.Find("GatePanel"));
        // A wrong answer closes the gate and leaves settings shut.
        AnswerGate(false);
        Assert.False(SettingsOpen);
        Assert.Null(Engine.Find("GatePanel"));

        Click("Settings");
        AnswerGate(true);
        Assert.True(SettingsOpen);

        Click("Sound");
        Assert.True(SoundManager.Instance.SoundMute);
        Assert.Equal("sound_off", Sprite("Sound"));
        Click("Sound");
        Assert.False(SoundManager.Instance.SoundMute);
        Assert.Equal("sound_on", Sprite("Sound"));
        Click("Music");
        Assert.True(SoundManager.Instance.MusicMute);
        Assert.Equal("music_off", Sprite("Music"));
        // Each toggle logs a line such as "Firebase event settings sound_off=", whose fourth
        // space-separated word holds the new state.
        var logged = Output.ToString().Split('\n').Where(line => line.StartsWith("Firebase event settings"));
        Assert.Equal(new[] { "sound_off=", "sound_on=", "music_off=" }, logged.Select(line => line.Split(' ')[3]));

        Engine.PressKey(KeyCode.Escape);
        Assert.False(SettingsOpen);
    }

    [Fact]
    public void TheMenuEnteredAgainPlaysItsLaterSoundUnlessSoundIsMuted()
    {
        Scene.Load();
        var menu = Engine.Find("MainMenu");
        // The output is cleared so that only the sounds of the copies made below are counted.
        Output.GetStringBuilder().Clear();
        SoundManager.Instance.MuteSound(true);
        // Instantiating the menu again stands for entering it again. Its later sound plays only
        // after a frame has run.
        Object.Instantiate(menu);
        Frames();
        Assert.DoesNotContain("on_enter_later", Output.ToString());

        SoundManager.Instance.MuteSound(false);
        Object.Instantiate(menu);
        Frames();
        Assert.Contains("SoundSource plays on_enter_later", Output.ToString());
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void APopupButtonOpensItsPopupInTheContainerThatClosesIt(bool gate)
    {
        Scene.Load();
        // The gate flag is a private field, set by name on the button before it is clicked.
        Scene.Set(Engine.Find("InfoButton").GetComponent<PopupNavigationButton>(), "_useParentalGate", gate);
        Click("InfoButton");
        if (gate) AnswerGate(true);
        var popup = Engine.Find("InfoPopup(Clone)");
        Assert.Equal(Engine.Find("PopupContainer").transform, popup.transform.parent);

        Click("PopupContainer");
        Assert.Null(Engine.Find("InfoPopup(Clone)"));
        // The second click, with no popup open, must not throw.
        Click("PopupContainer");
    }

    [Theory]
    [InlineData("ru-RU", "ru")]
    [InlineData("de-DE", "en")]
    public void YouTubeOpensTheChannelOfThePlayersLanguageBehindTheGate(string culture, string channel)
    {
        var previous = CultureInfo.CurrentUICulture;
        // The menu reads its language from CurrentUICulture. "ru" gets its own channel, while "de"
        // falls back to the English one.
        CultureInfo.CurrentUICulture = new CultureInfo(culture);
        Scene.Load();
        Click("YouTube");
        Assert.DoesNotContain("OpenURL", Output.ToString());
        AnswerGate(true);
        // The culture is restored before the asserts, so that a failing assert can't leave it
        // changed for later tests.
        CultureInfo.CurrentUICulture = previous;
        Assert.Contains("OpenURL https://www.youtube.com/results?search_query=" + channel, Output.ToString());
    }
}
