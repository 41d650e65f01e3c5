// The scenes MainMenu and FightScene, built in code with every field that a script reads wired,
// as the editor's scene files would hold them. Canvases sit at the screen's centre, so positions
// under them are screen pixels.
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

static partial class Scenes
{
    /// <summary>
    /// Rebuilds the assets, then records the two scene builders by name. Engine.Load runs a builder
    /// with building set, so no script is woken until all of its fields are wired; after that,
    /// every active one is woken.
    /// </summary>
    public static void Register()
    {
        BuildAssets();
        Engine.scenes["MainMenu"] = MainMenu;
        Engine.scenes["FightScene"] = FightScene;
    }

    // Sets fields by name, private ones too, as the inspector does: name, value, name, value...
    internal static void Wire(object target, params object[] pairs)
    {
        // Pairs are read two at a time: pairs[0] names a field and pairs[1] is its value. An odd
        // count throws IndexOutOfRangeException on the last name, and a value of the wrong type
        // makes SetValue throw.
        for (int i = 0; i < pairs.Length; i += 2) Field(target, (string)pairs[i]).SetValue(target, pairs[i + 1]);
    }

    // The named field of the target's type or of a type it derives from.
    internal static FieldInfo Field(object target, string name)
    {
        // GetField does not return the private fields of base types, so the loop walks up BaseType
        // until some type declares the name. A name that no type declares runs out at null and
        // throws NullReferenceException.
        for (var type = target.GetType(); ; type = type.BaseType)
            if (type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) is FieldInfo field) return field;
    }

    /// <summary>
    /// With worldPositionStays false, x and y are offsets from the parent's centre. For example,
    /// PlayButton at 100 inside Buttons at -150 ends up 50 below the canvas centre.
    /// </summary>
    static GameObject Obj(string name, Transform parent, float x = 0, float y = 0, float width = 100, float height = 100)
    {
        var g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent, false);
        var rect = (RectTransform)g.transform;
        rect.anchoredPosition = new Vector2(x, y);
        rect.sizeDelta = new Vector2(width, height);
        return g;
    }

    /// <summary>
    /// The default size is 160 by 60. T is added to a new child object, not to the parent.
    /// </summary>
    static T Ui<T>(string name, Transform parent, float x, float y, float width = 160, float height = 60) where T : Component, new() =>
        Obj(name, parent, x, y, width, height).AddComponent<T>();

    static TextMeshProUGUI Text(string name, Transform parent, float x, float y, string text = "")
    {
        // Text boxes are 300 wide and 60 high, and they show nothing until a script or the text
        // argument fills them.
        var t = Ui<TextMeshProUGUI>(name, parent, x, y, 300);
        t.text = text;
        return t;
    }

    static Button Btn(string name, Transform parent, float x, float y)
    {
        // Each button is one 160 by 60 object carrying an Image, the hover-sound script and the
        // Button. Its object name is what Host's click command looks for.
        var g = Obj(name, parent, x, y, 160, 60);
        g.AddComponent<Image>();
        g.AddComponent<ButtonHoverSoundScript>();
        return g.AddComponent<Button>();
    }

    static Slider Bar(string name, Transform parent, float x, float y, float max = 1)
    {
        // Sliders are 300 by 30. maxValue is 1 unless given, as with the volume sliders' 100.
        var s = Ui<Slider>(name, parent, x, y, 300, 30);
        s.maxValue = max;
        return s;
    }

    /// <summary>
    /// Sized to the full screen and made a root, so loading another scene destroys the canvas with
    /// everything under it.
    /// </summary>
    static Canvas NewCanvas(string name) => Obj(name, null, Screen.width / 2, Screen.height / 2, Screen.width, Screen.height).AddComponent<Canvas>();

    /// <summary>
    /// Each manager is a separate root object named after its type, such as GameManagement, holding
    /// only that component.
    /// </summary>
    static T Manager<T>() where T : Component, new() => new GameObject(typeof(T).Name).AddComponent<T>();

    static RawImage Fade(Transform canvas)
    {
        // Full-screen and fully opaque black at the start. It is made after the canvas's earlier
        // children, so it comes after them among the siblings.
        var fade = Ui<RawImage>("FadeImage", canvas, 0, 0, Screen.width, Screen.height);
        fade.color = new Color(0, 0, 0, 1);
        return fade;
    }

    static void CameraAndSound()
    {
        // Each scene builds its own camera and SoundManager, because Engine.Load destroys every
        // root of the previous scene.
        var camera = Obj("Main Camera", null);
        camera.transform.position = new Vector3(0, 0, -10);
        camera.AddComponent<Camera>();
        var sound = Manager<SoundManager>();
        sound.musicSource = Ui<AudioSource>("MusicSource", sound.transform, 0, 0);
        sound.sfxSource = Ui<AudioSource>("SFXSource", sound.transform, 0, 0);
        sound.uiSource = Ui<AudioSource>("UISource", sound.transform, 0, 0);
        // The private sounds array gets one AudioEntry per clip, with the clip's name as its
        // audioName.
        Wire(sound, "sounds", sounds.Select(c => new AudioEntry { audioName = c.name, audioClip = c }).ToArray());
    }

    static void Settings(Transform canvas, RawImage fade)
    {
        var panel = Obj("SettingsPanel", canvas, 0, 0, 800, 600).transform;
        var settings = panel.gameObject.AddComponent<SettingScript>();
        // Three volume sliders from 0 to 100, one row each at y 100, 0 and -100. The field names
        // are built from the source, so SFX gives volumeSFXSlider and volNumberSFXText; they must
        // match SettingScript's fields.
        foreach (var (source, y) in new[] { ("SFX", 100), ("Music", 0), ("UI", -100) })
        {
            var slider = Bar(source + "Slider", panel, 0, y, 100);
            // Each slider's own SliderTrackingScript is wired to that slider.
            Wire(slider.gameObject.AddComponent<SliderTrackingScript>(), "slider", slider);
            Wire(settings, "volume" + source + "Slider", slider, "volNumber" + source + "Text", Text(source + "Value", panel, 250, y));
        }
        // The close and main-menu buttons share a row 220 below the panel's centre. The fade
        // passed in belongs to the calling scene.
        Wire(settings, "confirmationButton", Btn("CloseSettingsButton", panel, -100, -220),
            "mainMenuButton", Btn("SettingsMainMenuButton", panel, 100, -220), "fadeImage", fade);
    }

    static void MainMenu()
    {
        CameraAndSound();
        // The managers are created before the canvas, so they come first in Engine.all, and their
        // Start and Update run before those of the canvas scripts.
        var menu = Manager<MainMenuScript>();
        Manager<SceneResetScript>();
        var canvas = NewCanvas("MenuCanvas").transform;
        var title = Ui<Image>("TitleCard", canvas, 0, 350, 800, 200);
        var buttons = Obj("Buttons", canvas, 0, -150, 400, 400).transform;
        var character = Ui<Image>("MainCharacter", canvas, -600, -100, 400, 600);
        var tutorialButton = Btn("TutorialButton", canvas, -800, -450);
        var tutorial = Ui<RawImage>("TutorialImage", canvas, 0, 0, 1600, 900);
        // slides.ToList() and, below, cards.ToList() give the scene lists of its own, so a script
        // that changes them leaves the shared asset lists as they are.
        Wire(tutorial.gameObject.AddComponent<TutorialScript>(), "tutorialButton", tutorialButton, "tutorialImage", tutorial, "tutorialSlides", slides.ToList());
        var fade = Fade(canvas);
        Settings(canvas, fade);
        // CardSpawn sits 600 right of centre at y -100, opposite MainCharacter at -600. The menu
        // gets the canvas transform itself as thisCanvasTransform.
        Wire(menu, "fadeImage", fade, "playButton", Btn("PlayButton", buttons, 0, 100), "settingButton", Btn("SettingsButton", buttons, 0, 0),
            "exitGameButton", Btn("ExitButton", buttons, 0, -100), "titleCardRect", title.rectTransform, "buttonsRect", buttons,
            "mainChar", character.rectTransform, "cardSpawn", Obj("CardSpawn", canvas, 600, -100).transform, "thisCanvasTransform", canvas, "cards", cards.ToList());
    }

    static void FightScene()
    {
        CameraAndSound();
        // Created first, so that their Awake, Start and Update come in this order, before the panels'.
        var game = Manager<GameManagement>();
        Manager<CardEffectResolver>();
        Manager<PlayerManager>();
        var playerUI = Manager<PlayerUI>();
        var enemy = Manager<EnemyBehaviour>();
        var enemyUI = Manager<EnemyUI>();
        var loop = Manager<GameloopManager>();
        var relicManager = Manager<RelicManager>();
        var ui = Manager<UIInterfaceManager>();
        var gameover = Manager<GameoverScreenManager>();
        var victory = Manager<VictoryScreenManager>();
        Manager<SceneResetScript>();
        // The spawn points are roots outside any canvas, so their coordinates are not offsets from
        // the screen's centre.
        var playerSpawn = Obj("PlayerSpawn", null, -5, -1).transform;
        var enemySpawn = Obj("EnemySpawn", null, 5, -1).transform;

        var fight = NewCanvas("FightCanvas");
        var fc = fight.transform;
        // Made before the wiring because UIInterfaceManager and DeckVisualisationScript both take
        // these same two buttons.
        var deckButton = Btn("DeckButton", fc, -850, -450);
        var pileButton = Btn("DiscardPileButton", fc, 850, -450);
        Wire(game, "collection", cards.ToList(), "canvasTransform", fc, "endTurnButton", Btn("EndTurnButton", fc, 800, -250),
            "discardCardsButton", Btn("DiscardButton", fc, 800, -330));
        var relicBar = Obj("RelicBar", fc).transform;
        // The relics get RelicBar as their canvasTransform, not the canvas itself. RelicStart is
        // 850 left of and 420 above the bar's centre, which sits at the canvas centre.
        Wire(relicManager, "allRelics", relics.ToList(), "relicStartingPosition", Obj("RelicStart", relicBar, -850, 420).transform, "canvasTransform", relicBar);

        var intents = Obj("EnemyUI", fc, 0, 0, 300, 300).transform;
        // Each intent icon is 50 by 50 and carries a hover script set to its ActionType. The icons
        // stack 60 apart, at y 250, 190 and 130.
        RawImage Icon(string name, ActionType type, float y)
        {
            var icon = Ui<RawImage>(name, intents, 0, y, 50, 50);
            Wire(icon.gameObject.AddComponent<EnemyIntentHoverScript>(), "intent", type);
            return icon;
        }
        // Each bar has its value text as a child at its centre, and each bar is wired both as a
        // Slider and as a GameObject.
        var enemyHealth = Bar("EnemyHealthBar", intents, 0, -200);
        var enemyShield = Bar("EnemyShieldBar", intents, 0, -240);
        Wire(enemyUI, "enemySpawnPosition", enemySpawn, "attackIcon", Icon("AttackIcon", ActionType.Attack, 250),
            "shieldIcon", Icon("ShieldIcon", ActionType.Shield, 190), "healIcon", Icon("HealIcon", ActionType.Heal, 130),
            "healthSlider", enemyHealth, "healthbarText", Text("EnemyHealthText", enemyHealth.transform, 0, 0), "healthbar", enemyHealth.gameObject,
            "shieldSlider", enemyShield, "shieldbarText", Text("EnemyShieldText", enemyShield.transform, 0, 0), "shieldbar", enemyShield.gameObject);
        // The enemy list is a copy of the asset list, as the card and relic lists are.
        Wire(enemy, "_enemyData", enemies.ToList());

        var stats = Obj("PlayerStats", fc, 0, 0, 300, 100).transform;
        var playerHealth = Bar("PlayerHealthBar", stats, 0, -200);
        var playerShield = Bar("PlayerShieldBar", stats, 0, -240);
        // The player's model is passed as the asset object itself, not a copy, unlike the lists.
        Wire(playerUI, "healthSlider", playerHealth, "shieldSlider", playerShield, "healthbarText", Text("PlayerHealthText", playerHealth.transform, 0, 0),
            "shieldbarText", Text("PlayerShieldText", playerShield.transform, 0, 0), "playerSpawnPosition", playerSpawn, "playerStatUi", stats, "currentModel", player);

        var settingsButton = Btn("SettingsButton", fc, 880, 490);
        // The damage, heal and shield indicators sit in one row 150 above centre, 150 apart. The
        // two spawn transforms are passed too.
        Wire(ui, "_deckCount", Text("DeckCount", fc, -850, -400), "_discardPileCount", Text("DiscardPileCount", fc, 850, -400),
            "deckButton", deckButton, "discardPileButton", pileButton, "settingsButton", settingsButton,
            "_remainingDiscardText", Text("RemainingDiscards", fc, 800, -380), "enemyUITransform", intents,
            "_difficultyText", Text("Difficulty", fc, -100, 490), "_enemiesFacedText", Text("EnemiesFaced", fc, 100, 490),
            "_damageIndicator", Text("DamageIndicator", fc, -150, 150), "_healIndicator", Text("HealIndicator", fc, 0, 150),
            "_shieldIndicator", Text("ShieldIndicator", fc, 150, 150), "enemyWorldPos", enemySpawn, "playerWorldPos", playerSpawn);

        var draft = NewCanvas("DraftCanvas");
        var dc = draft.transform;
        var background = Ui<RawImage>("DraftBackground", dc, 0, 0, Screen.width, Screen.height);
        // DraftUI's fields are assigned directly, while DraftManager's skip button goes through
        // Wire.
        var draftUI = draft.gameObject.AddComponent<DraftUI>();
        Wire(draft.gameObject.AddComponent<DraftManager>(), "skipButton", Btn("SkipButton", dc, 0, -450));
        draftUI._remainingDraftText = Text("DraftCounter", dc, 0, 450);
        draftUI._draftConfirmationButton = Btn("ConfirmButton", dc, 0, -150);
        draftUI.deckPosition = (RectTransform)Obj("DeckPosition", dc, -850, -450).transform;
        // The loop gets the draft canvas, the fight canvas as uiInterface, and the draft
        // background.
        Wire(loop, "draftCanvas", draft, "uiInterface", fight, "draftBackgroundImage", background);

        // Created after the fight and draft canvases, so it comes last of the three among the
        // roots.
        var overlay = NewCanvas("OverlayCanvas").transform;
        var viewer = Obj("DeckViewer", overlay, 0, 0, 1400, 900).transform;
        Wire(viewer.gameObject.AddComponent<DeckVisualisationScript>(), "deckButton", deckButton, "discardPileButton", pileButton,
            "contentTransform", Obj("DeckViewerContent", viewer, 0, 450, 1400, 900).transform, "mainCanvasTransform", fc,
            "titleText", Text("DeckViewerTitle", viewer, 0, 420));
        // The tooltip's title sits 50 above its centre and the description 20 below.
        var tooltip = Obj("Tooltip", overlay, 0, 0, 400, 200).AddComponent<TooltipManager>();
        tooltip.titleText = Text("TooltipTitle", tooltip.transform, 0, 50);
        tooltip.descriptionText = Text("TooltipDescription", tooltip.transform, 0, -20);
        var fade = Fade(overlay);
        Settings(overlay, fade);
        var over = Obj("GameoverScreen", overlay, 0, 0, 800, 600).transform;
        // The caption is set here and is not wired to any script.
        Text("GameoverText", over, 0, 200, "Game Over");
        // The game-over screen uses the same overlay fade as the settings panel.
        Wire(gameover, "retryButton", Btn("RetryButton", over, 0, 100), "mainMenuButton", Btn("MainMenuButton", over, 0, 0),
            "exitGameButton", Btn("ExitButton", over, 0, -100), "fadeImage", fade, "gameoverScreenContainer", over.gameObject);
        var win = Obj("VictoryScreen", overlay, 0, 0, 800, 600).transform;
        Text("VictoryText", win, 0, 200, "Victory!");
        // Only the continue button is wired for victory. The container is the panel
        // VictoryScreenManager slides in.
        Wire(victory, "continueButton", Btn("ContinueButton", win, 0, -100), "victoryScreenContainer", win.gameObject);
    }
}
