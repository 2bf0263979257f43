/*
 * Controls a settings panel with music and sound toggles. Start wires both buttons, plays an enter
 * sound and sets each icon from SoundManager's current mute state. Each toggle flips the mute
 * flag, reads the flag back to pick the icon and logs an analytics event. The panel opens only
 * after the parental gate succeeds, and it registers with MainMenuNavigationController so that a
 * back press closes it through OnBackButtonPressed.
 */
using System;
using Project.Dialogs;
using UnityEngine;
using UnityEngine.UI;

public class MusicSoundSwitch : MonoBehaviour, INavigationMenuItem
{
    public GameObject SettingsPopup;
    public Sprite MusicOn, MusicOff;
    public Sprite SoundOn, SoundOff;
    public Image SoundImage;
    public Image MusicImage;
    public Button SoundButton;
    public Button MusicButton;

    /// <summary>
    /// Static, so only the first Start in a run plays "on_enter_first"; every later instance plays
    /// "on_enter_later".
    /// </summary>
    private static bool _firstEnter = true;
    
    public event Action<INavigationMenuItem> OnClosed;
    
    void Start()
    {
        MusicButton.onClick.AddListener(SwitchMusic);
        SoundButton.onClick.AddListener(SwitchSound);
        SoundManager.Instance.PlaySound(_firstEnter ? "on_enter_first" : "on_enter_later");
        _firstEnter = false;
        MusicImage.overrideSprite = SoundManager.Instance.MusicMute ? MusicOff : MusicOn;
        SoundImage.overrideSprite = SoundManager.Instance.SoundMute ? SoundOff:SoundOn;
    }


    private void SwitchSound()
    {
        SoundManager.Instance.MuteSound(!SoundManager.Instance.SoundMute);
        // The icon is chosen from the flag read back from SoundManager after muting, not from the
        // value that was requested.
        SoundImage.overrideSprite = SoundManager.Instance.SoundMute ? SoundOff:SoundOn;
        AnalyticsManager.Instance.LogEvent(AnalyticsManager.EventId.settings.ToString(), SoundManager.Instance.SoundMute ? AnalyticsManager.ParameterName.sound_off.ToString() : AnalyticsManager.ParameterName.sound_on.ToString());
        // The image is resized to the new sprite's own size, because the on and off sprites can
        // differ in size.
        SoundImage.SetNativeSize();
    }

    private void SwitchMusic()
    {
        SoundManager.Instance.MuteMusic(!SoundManager.Instance.MusicMute);
        MusicImage.overrideSprite = SoundManager.Instance.MusicMute ? MusicOff : MusicOn;
        AnalyticsManager.Instance.LogEvent(AnalyticsManager.EventId.settings.ToString(), SoundManager.Instance.MusicMute ? AnalyticsManager.ParameterName.music_off.ToString() : AnalyticsManager.ParameterName.music_on.ToString());
        MusicImage.SetNativeSize();
    }

    public void OpenSettings()
    {
        ParentalGateManager.Show(ParentalSucceed);
    }

    private void ParentalSucceed()
    {
        SettingsPopup.SetActive(true);
        // Without a navigation controller the panel still opens, but a back press will not close
        // it.
        if (MainMenuNavigationController.Instance != null)
        {
            MainMenuNavigationController.Instance.AddMenuItem(this);
        }
    }

    public void CloseSettings()
    {
        // Subscribers are notified before the panel is hidden.
        if (OnClosed != null) OnClosed(this);
        SettingsPopup.SetActive(false);
    }

    public void OnBackButtonPressed()
    {
        CloseSettings();
    }
}
