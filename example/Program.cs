// The start: does the host's part, as Unity would. It builds the game's scene in code, loads it
// through the engine stand-in, runs about 30 frames a second and takes typed commands.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Threading;
using Core.Services;
using Project.Dialogs;
using RalroLix;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the menu scene by hand, filling the private serialized fields through reflection as an
/// edited Unity scene would, and marks the popup and consent trees as prefabs so that the engine
/// neither awakes nor lists them.
/// </summary>
public static class Scene
{
    /// <summary>
    /// One simulated frame is 1/30 s, about 0.033 s. Main also sleeps 33 ms per frame, so simulated
    /// time roughly keeps pace with the wall clock.
    /// </summary>
    public const float FRAME = 1 / 30f;

    /// <summary>Builds the scene and the consent prefab, loads them, runs the first frame and fires the scene's start event.</summary>
    public static void Load()
    {
        // SoundManager.PlaySound looks clips up by name, so these names are the sound ids the game
        // can play.
        var sound = Add<SoundManager>(Obj("SoundManager"));
        // If a field name here is misspelled, GetField returns null and Set throws a
        // NullReferenceException while the scene loads.
        Set(sound, "_musicSource", Add<AudioSource>(Obj("MusicSource", sound.gameObject)));
        Set(sound, "_soundSource", Add<AudioSource>(Obj("SoundSource", sound.gameObject)));
        Set(sound, "_clips", new[] { new AudioClip { name = "on_enter_first" }, new AudioClip { name = "on_enter_later" } });
        Add<AnalyticsManager>(Obj("AnalyticsManager"));
        Add<IAPController>(Obj("IAPController"));
        var appodeal = Add<AppodealAdsService>(Obj("AppodealAdsService"));
        Set(appodeal, "_androidKey", "android-app-key");
        Set(appodeal, "_iosKey", "ios-app-key");
        Set(Add<AdsManager>(Obj("AdsManager")), "_adsServices", new AdsService[] { appodeal });

        var notifications = Obj("Notifications");
        Add<LocalNotificationService>(notifications);
        // The reminders only take effect when NotificationController.IOSNotificationCheck cancels
        // what is pending and schedules these two again.
        Set(Add<NotificationController>(notifications), "_notifications", new List<LocalNotificationInfo>
        {
            Reminder(24, "Your friends miss you. Come back and play!"),
            Reminder(72, "A new day, a new game. Come and play!")
        });
        // The component is kept in a local so that Init can be called once the first frame has
        // run.
        var iosInit = Add<LocalNotificationsIOsInit>(notifications);

        Add<MainMenuNavigationController>(Obj("Navigation"));
        var gate = Add<ParentalGateManager>(Obj("ParentalGate"));
        // The gate panel starts hidden, and ParentalGateManager.Open fills the question and
        // answers when it shows it.
        var gatePanel = Obj("GatePanel", gate.gameObject, false);
        Set(gate, "_panel", gatePanel);
        Set(gate, "_questionText", Txt("Question", gatePanel, ""));
        // A label of "" still adds a Text to each answer button, which Open finds with
        // GetComponentInChildren(true) and overwrites.
        Set(gate, "_answerButtons", new[] { Btn("Answer1", gatePanel, ""), Btn("Answer2", gatePanel, ""), Btn("Answer3", gatePanel, "") });

        var menu = Obj("MainMenu");
        var settings = Add<MusicSoundSwitch>(menu);
        Btn("Settings", menu, "Settings").onClick.AddListener(settings.OpenSettings);
        settings.SettingsPopup = Obj("SettingsPopup", menu, false);
        settings.MusicOn = new Sprite { name = "music_on" };
        settings.MusicOff = new Sprite { name = "music_off" };
        settings.SoundOn = new Sprite { name = "sound_on" };
        settings.SoundOff = new Sprite { name = "sound_off" };
        // A null label adds no Text, so the Image added next is the button's only visual, and
        // Screen prints it as the sprite's name.
        settings.MusicButton = Btn("Music", settings.SettingsPopup, null);
        settings.MusicImage = Add<Image>(settings.MusicButton.gameObject);
        settings.SoundButton = Btn("Sound", settings.SettingsPopup, null);
        settings.SoundImage = Add<Image>(settings.SoundButton.gameObject);
        Btn("Close", settings.SettingsPopup, "Close").onClick.AddListener(settings.CloseSettings);

        var container = Obj("PopupContainer", menu);
        Add<PopupContainer>(container);
        // PopupController.CloseFromContainer removes its listener from this Button's onClick, so
        // the container must carry a Button.
        Add<Button>(container);
        // The popup has no parent and is inactive. Engine.Prefab then marks it as an asset, so it
        // isn't awoken, found or printed.
        var popup = Obj("InfoPopup", null, false);
        Add<PopupController>(popup);
        Txt("InfoText", popup, "Ask a grown-up before you buy anything.");
        Engine.Prefab(popup);
        var popupInfo = ScriptableObject.CreateInstance<PopupInfo>();
        popupInfo.Popup = popup;
        var popupButton = Add<PopupNavigationButton>(Txt("InfoButton", menu, "For parents").gameObject);
        Set(popupButton, "_popupInfo", popupInfo);
        Set(popupButton, "_useParentalGate", true);
        var youTube = Add<YouTubeButton>(Btn("YouTube", menu, "YouTube").gameObject);
        Set(youTube, "_urlRu", "https://www.youtube.com/results?search_query=ru");
        Set(youTube, "_urlEn", "https://www.youtube.com/results?search_query=en");

        // The consent prefab is registered at "Consent/Panel/ConsentUI" before Engine.Load, which
        // runs the AfterSceneLoad methods. Registered any later, it would not be in Resources
        // while those methods run.
        BuildConsentPrefab();
        Engine.Load();
        // This first frame runs Start on every active behaviour, so Init below runs after Start.
        Engine.Frame(FRAME);
        iosInit.Init();
    }

    private static void BuildConsentPrefab()
    {
        var root = Obj("ConsentUI");
        Add<ConsentInitializer>(root);
        var panel = Add<ConsentPanel>(Obj("ConsentPanel", root, false));
        var stage1 = Obj("Stage1", panel.gameObject);
        var stage2 = Obj("Stage2", panel.gameObject, false);
        Set(panel, "_stage1", stage1);
        Set(panel, "_stage2", stage2);
        Set(panel, "_headerText", Txt("Header", panel.gameObject, ""));
        Set(panel, "_agreementText", Txt("Agreement", stage1, ""));
        Set(panel, "_hintText", Txt("Hint", stage1, ""));
        Set(panel, "_agreeButton", Btn("Agree", stage1, "Agree"));
        Set(panel, "_disagreeButton", Btn("Disagree", stage1, "Disagree"));
        var privacyLink = Btn("PrivacyLink", stage1, "");
        Set(panel, "_privacyLinkButton", privacyLink);
        Set(panel, "_privacyLinkText", privacyLink.GetComponent<Text>());
        Set(panel, "_finalText", Txt("Final", stage2, ""));
        Set(panel, "_closeButton", Btn("ConsentClose", stage2, "Close"));
        Engine.Prefab(root, "Consent/Panel/ConsentUI");
    }

    /// <summary>Wires a serialized field, private ones too, as a scene does.</summary>
    public static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>
    /// A null parent makes the object a root. Passing active false creates it inactive, so
    /// Engine.Load won't awake it.
    /// </summary>
    private static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent?.transform);
        gameObject.SetActive(active);
        return gameObject;
    }

    private static T Add<T>(GameObject gameObject) where T : Component => gameObject.AddComponent<T>();

    private static Text Txt(string name, GameObject parent, string text)
    {
        var label = Add<Text>(Obj(name, parent));
        label.text = text;
        return label;
    }

    /// <summary>
    /// A null label adds no Text component at all, while "" adds an empty one.
    /// </summary>
    private static Button Btn(string name, GameObject parent, string label)
    {
        var button = Add<Button>(Obj(name, parent));
        if (label != null) Add<Text>(button.gameObject).text = label;
        return button;
    }

    /// <summary>
    /// The hours value is stored unchanged as the reminder's Delay.
    /// </summary>
    private static LocalNotificationInfo Reminder(int hours, string text)
    {
        var info = ScriptableObject.CreateInstance<LocalNotificationInfo>();
        info.Delay = hours;
        info.Text = text;
        return info;
    }
}

public static class Program
{
    /// <summary>
    /// Prints each ad completion with its type and status, so that rewarded and interstitial
    /// results can be seen on the console.
    /// </summary>
    private class PrintingListener : IAdsListener
    {
        public void OnAdsCompleted(AdsType adsType, string status) => Console.WriteLine("listener: " + adsType + " " + status);
    }

    public static void Main()
    {
        Scene.Load();
        // AdsManager.Instance is set in Awake during Scene.Load, so these subscriptions must come
        // after Load.
        AdsManager.Instance.OnBannerShow += () => Console.WriteLine("OnBannerShow");
        AdsManager.Instance.OnBannerHide += () => Console.WriteLine("OnBannerHide");
        var commands = new BlockingCollection<string>();
        // Console.ReadLine blocks, so it runs on its own thread and the frame loop keeps running.
        // At end of input, CompleteAdding lets the loop finish.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Add(line);
            commands.CompleteAdding();
        }) { IsBackground = true }.Start();

        float waitUntil = 0;
        // After end of input, the loop keeps running frames until a pending wait has passed.
        while (!commands.IsCompleted || Time.realtimeSinceStartup < waitUntil)
        {
            Thread.Sleep(33);
            Engine.Frame(Scene.FRAME);
            // During a wait, frames still run but no command is taken. For example, "wait 2" at
            // 1.0 s sets waitUntil to 3.0, and commands resume about 60 frames later.
            if (Time.realtimeSinceStartup < waitUntil || !commands.TryTake(out var command)) continue;
            var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var argument = words.Length > 1 ? words[1] : "";
            // A blank line splits into no words and falls to the help text. So does an "ads",
            // "hide" or "wait" whose argument doesn't parse, because its when clause fails.
            switch (words.Length == 0 ? "" : words[0])
            {
                case "quit": return;
                case "click":
                    // Engine.Find searches only active objects that aren't prefabs, so a button
                    // inside a hidden popup reports as not active.
                    var button = Engine.Find(argument)?.GetComponent<Button>();
                    if (button == null) Console.WriteLine("No active button " + argument);
                    else button.onClick.Invoke();
                    break;
                // PressKey runs one extra frame with Escape held down, which
                // MainMenuNavigationController's Update reads.
                case "back": Engine.PressKey(KeyCode.Escape); break;
                case "screen": Screen(); break;
                case "ads" when Enum.TryParse(argument, out AdsType shown):
                    // The optional third word is passed as the placement, or null when it is
                    // absent.
                    Console.WriteLine("ShowAds: " + AdsManager.Instance.ShowAds(shown, new PrintingListener(), words.Length > 2 ? words[2] : null));
                    break;
                case "hide" when Enum.TryParse(argument, out AdsType hidden):
                    AdsManager.Instance.HideAds(hidden);
                    break;
                // The invariant culture makes "0.5" parse the same way whatever the machine's
                // locale.
                case "wait" when float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds):
                    waitUntil = Time.realtimeSinceStartup + seconds;
                    break;
                case "pause": Engine.Pause(true); break;
                case "resume": Engine.Pause(false); break;
                default:
                    Console.WriteLine("Commands: click NAME, back, screen, ads TYPE [PLACEMENT], hide TYPE, wait SECONDS, pause, resume, quit");
                    break;
            }
        }
    }

    // The renderer's stand-in: the active objects, with their texts and sprites.
    private static void Screen(Transform parent = null, int depth = 0)
    {
        // Each call walks every active object and keeps those under the given parent, so children
        // print under their parents in creation order, two spaces deeper per level, for example `
        // Settings "Settings"`.
        foreach (var gameObject in Engine.Objects)
        {
            if (gameObject.transform.parent != parent) continue;
            var text = gameObject.GetComponent<Text>();
            var image = gameObject.GetComponent<Image>();
            Console.WriteLine(new string(' ', 2 * depth) + gameObject.name
                + (text != null ? " \"" + text.text + "\"" : "")
                + (image != null && image.overrideSprite != null ? " [" + image.overrideSprite.name + "]" : ""));
            Screen(gameObject.transform, depth + 1);
        }
    }
}
