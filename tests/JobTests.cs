/*
 * Drives the game end to end: each test starts it with Game.Start, feeds text commands such as
 * click, wait, drag, hover, key and look to Game.Run, and checks scene objects, component fields
 * and the Game.Log text. Many fight tests first call Game.ToFight, then reach the card piles
 * through Cards and the two sides through Enemy and Player. Private state is read by name with
 * Game.Field, and Game.Line picks one object's line out of look output, where the value follows a
 * colon, or gives null when the object is not listed. Asserts often sit on both sides of a wait,
 * so they pin when an animation or scene load lands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using static Game;

// One test a job of the game, driven through the scenes the host builds.
public class JobTests
{
    [Fact]
    public void Start_OpensTheMainMenuWithMusicAndOneFlyingCard()
    {
        Game.Start();
        // The music request is in the log right after Start, while the clip, fade and layout are
        // only checked after 2.1 seconds of game time.
        Assert.Contains("Attempting to play sound -MenuTheme- from audio source -Music-", Game.Log);
        Game.Run("wait 2.1");
        Assert.Equal("MenuTheme", Game.Get<SoundManager>().musicSource.clip.name);
        Assert.False(Game.Find("FadeImage").activeSelf);
        Assert.Equal(new Vector2(0, 350), ((RectTransform)Game.Find("TitleCard").transform).anchoredPosition);
        Assert.Equal(new Vector2(0, -150), ((RectTransform)Game.Find("Buttons").transform).anchoredPosition);
        // Assert.Single fails on zero or several clones, so exactly one flying card must exist,
        // and it sits at (600, -100).
        var card = Assert.Single(Host.Hierarchy(), g => g.name.EndsWith("(Clone)"));
        Assert.Equal(new Vector2(600, -100), ((RectTransform)card.transform).anchoredPosition);
    }

    [Fact]
    public void Play_LoadsTheFightScene()
    {
        Game.Start();
        // At 0.3 seconds after the click the menu scene is still active, and by 0.5 the fight
        // scene has loaded, so the load lands between those times.
        Game.Run("click PlayButton", "wait 0.3");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Game.Run("wait 0.2");
        Assert.Equal("FightScene", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void Settings_ShowSaveAndRestoreTheVolumes()
    {
        Game.Start();
        // The slider is set to 30, and look prints each listed object with its text after a colon.
        var output = Game.Run("click SettingsButton", "slide SFXSlider 30", "look");
        Assert.EndsWith(": 30", Game.Line(output, "SFXValue"));
        // A tenth of a second later SFXValue is no longer listed, so Line returns null.
        Assert.Null(Game.Line(Game.Run("wait 0.1", "look"), "SFXValue"));
        // The volume is the slider value over 100: 30 gives 0.3, compared to three decimals.
        Assert.Equal(0.3f, Game.Get<SoundManager>().sfxSource.volume, 3);
        Game.Run("key Escape");
        Assert.False(Game.Get<SettingScript>().gameObject.activeSelf);

        PlayerPrefs.values = null;
        // After the restart both the slider and the source come back at 30 and 0.3.
        Host.Start();
        Assert.Equal(30, Game.Find("SFXSlider").GetComponent<Slider>().value);
        Assert.Equal(0.3f, Game.Get<SoundManager>().sfxSource.volume, 3);

        // In the fight scene Escape opens the settings panel, its close button hides it, and its
        // main-menu button returns to the menu scene.
        Game.Run("wait 1", "click PlayButton", "wait 1", "key Escape");
        Assert.True(Game.Get<SettingScript>().gameObject.activeSelf);
        Game.Run("click CloseSettingsButton");
        Assert.False(Game.Get<SettingScript>().gameObject.activeSelf);
        Game.Run("key Escape", "click SettingsMainMenuButton", "wait 0.5");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void Exit_QuitsFromTheMenuAndTheGameoverScreen()
    {
        Game.Start();
        Game.Run("click ExitButton");
        Assert.True(Engine.quit);
        // The second start repeats the quit check from the game-over screen, which is turned on
        // directly rather than by losing a fight.
        Game.Start();
        Game.Run("click PlayButton", "wait 1");
        Game.Get<GameoverScreenManager>().TurnOnGameoverScreen();
        Game.Run("wait 1", "click ExitButton");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void Tutorial_StepsThroughItsSlidesAndCloses()
    {
        Game.Start();
        var image = Game.Find("TutorialImage").GetComponent<RawImage>();
        // Look prints the image name, its position 960,540 and its texture in angle brackets.
        Assert.Contains("TutorialImage @960,540 <TutorialSlide1>", Game.Run("click TutorialButton", "look"));
        // Two clicks move from slide 1 to slide 3, and a third click hides the image.
        Game.Run("click TutorialImage", "click TutorialImage");
        Assert.Equal("TutorialSlide3", image.texture.name);
        Game.Run("click TutorialImage");
        Assert.False(image.gameObject.activeSelf);
        // Escape also closes the tutorial after it is reopened.
        Game.Run("click TutorialButton", "key Escape");
        Assert.False(image.gameObject.activeSelf);
    }

    [Fact]
    public void StarterDraft_PicksTenCardsIntoTheDeck()
    {
        Game.Start();
        var picked = new List<GameObject>();
        var output = Game.Run("click PlayButton", "wait 1", "look");
        Assert.EndsWith(": 0 / 10", Game.Line(output, "DraftCounter"));
        for (int i = 0; i < 10; i++)
        {
            // Every round offers exactly three cards, and i % 3 cycles the pick through the first,
            // second and third option.
            Assert.Equal(3, Game.Options.Count);
            picked.Add(Game.Options[i % 3]);
            Game.Click(picked[i]);
            // Each pick is followed by half a second before the next options are read.
            Game.Run("wait 0.5");
            if (i == 4) Assert.EndsWith(": 5 / 10", Game.Line(Game.Run("look"), "DraftCounter"));
        }
        Game.Run("wait 1.5");
        // After the last pick the ten chosen cards each sit at a different x and above y -325.
        Assert.Equal(10, picked.Select(c => c.transform.localPosition.x).Distinct().Count());
        Assert.All(picked, c => Assert.True(c.transform.localPosition.y > -325));
        Assert.True(Game.Find("ConfirmButton").activeSelf);

        Game.Run("click ConfirmButton", "wait 1.2");
        // Ordering both sides by instance id compares them as sets, so the deck must hold exactly
        // the picked cards in any order.
        Assert.Equal(picked.OrderBy(c => c.GetInstanceID()), Cards.deck.OrderBy(c => c.GetInstanceID()));
        Assert.All(picked, c => Assert.False(c.activeSelf));
        // After confirming, the next three options carry RelicUI, so the draft moves on to a relic
        // pick.
        Assert.Equal(3, Game.Options.Count);
        Assert.All(Game.Options, o => Assert.NotNull(o.GetComponent<RelicUI>()));
    }

    [Fact]
    public void RelicReward_JoinsTheBarAndStartsTheFight()
    {
        Game.Start();
        Game.Draft();
        var relic = Game.Options[0];
        Game.Click(relic);
        Game.Run("wait 1");
        // The chosen relic becomes the only entry of RelicManager's private activeRelics and is
        // moved under RelicBar to (-850, 420).
        Assert.Equal(new[] { relic }, Game.Field<List<GameObject>>(Game.Get<RelicManager>(), "activeRelics"));
        Assert.Equal("RelicBar", relic.transform.parent.gameObject.name);
        Assert.Equal(new Vector3(-850, 420, 0), relic.transform.localPosition);
        // Taking the relic starts the fight: the phase is Player and the skip button is shown.
        Assert.Equal(Phase.Player, Game.Get<GameloopManager>().CurrentPhase);
        Assert.True(Game.Find("SkipButton").activeSelf);
    }

    [Fact]
    public void FightStart_SpawnsAnEnemyAndDrawsSeven()
    {
        Game.Start();
        Game.ToFight();
        // The private _currentEnemy holds the spawned enemy's data, and health, max health and
        // shield all start at its values.
        var data = Game.Field<EnemyData>(Enemy, "_currentEnemy");
        Assert.Equal(Enemy.CurrentType, data.enemyType);
        Assert.Equal(data.baseHealth, Enemy.Health);
        Assert.Equal(data.baseHealth, Enemy.MaxHealth);
        Assert.Equal(data.shield, Enemy.Shield);
        Assert.NotNull(Game.Field<GameObject>(Game.Get<EnemyUI>(), "currentModel").GetComponent<Animator>());
        Assert.NotEmpty(Enemy.PendingIntents);
        var output = Game.Run("look");
        // The health text shows current over max, for example ': 40 / 40' for a base health of 40.
        Assert.EndsWith(": " + data.baseHealth + " / " + data.baseHealth, Game.Line(output, "EnemyHealthText"));
        // Each distinct pending action type needs a matching icon, named like AttackIcon, in the
        // look output.
        foreach (var type in Enemy.PendingIntents.Select(i => i.actionType).Distinct())
            Assert.NotNull(Game.Line(output, type + "Icon"));
        // Seven of the ten drafted cards are drawn, leaving three in the deck.
        Assert.Equal(7, Cards.hand.Count);
        Assert.Equal(3, Cards.deck.Count);
    }

    [Fact]
    public void Engage_TogglesCardsUpToFiveReordersAndTilts()
    {
        Game.Start();
        Game.ToFight();
        var first = Cards.hand[0];
        // A click on a hand card engages it, and after half a second it rests at local y 0; a
        // second click returns it to the hand.
        Game.Click(first);
        Assert.Equal(new[] { first }, Cards.engagedCards);
        Game.Run("wait 0.5");
        Assert.Equal(0, first.transform.localPosition.y, 1);
        Game.Click(first);
        Assert.Empty(Cards.engagedCards);
        // Six clicks on whatever is first in the hand engage only five, leaving two of the seven
        // in hand.
        for (int i = 0; i < 6; i++) Game.Click(Cards.hand[0]);
        Assert.Equal(5, Cards.engagedCards.Count);
        Assert.Equal(2, Cards.hand.Count);

        var last = Cards.engagedCards[4];
        // Dragging the last engaged card to x 100 moves it to the front of the engaged list;
        // dragging the second hand card to x 10 makes it first in hand.
        Game.Run("wait 0.5", "drag " + Game.Target(last) + " 100 540");
        Assert.Equal(last, Cards.engagedCards[0]);
        var right = Cards.hand[1];
        Game.Run("drag " + Game.Target(right) + " 10 175");
        Assert.Equal(right, Cards.hand[0]);

        // A hover scales the card to 1.25 within 0.4 seconds and tilts it about y, and the tilt is
        // also logged.
        Game.Click(Cards.hand[1], "hover");
        Game.Run("wait 0.4");
        Assert.Equal(1.25f, Cards.hand[1].transform.localScale.x, 2);
        Assert.NotEqual(0, Cards.hand[1].transform.eulerAngles.y);
        Assert.Contains("Card tilt information", Game.Log);
    }

    [Fact]
    public void Discard_ReplacesTheEngagedCardsFiveTimesAFight()
    {
        Game.Start();
        Game.ToFight();
        var thrown = Cards.hand.Take(2).ToList();
        // Both engaged cards are discarded together: the hand refills to seven and one of the five
        // discards is used.
        thrown.ForEach(c => Game.Click(c));
        Game.Run("click DiscardButton", "wait 0.5");
        Assert.Equal(thrown.OrderBy(c => c.GetInstanceID()), Cards.discardPile.OrderBy(c => c.GetInstanceID()));
        Assert.Equal(7, Cards.hand.Count);
        Assert.Empty(Cards.engagedCards);
        Assert.EndsWith(": 4 / 5", Game.Line(Game.Run("look"), "RemainingDiscards"));
        // Right after the discard, with nothing engaged, the discard button is not interactable.
        Assert.False(Game.Find("DiscardButton").GetComponent<Button>().interactable);
    }

    [Fact]
    public void EndTurn_ResolvesTheEngagedCardsOntoBothSides()
    {
        Game.Start();
        Game.ToFight();
        // A large health keeps the enemy alive so the damage formula can be read back from its
        // health.
        Enemy.Health = Enemy.MaxHealth = 1000;
        double shield = Enemy.Shield;
        var played = Cards.hand.Take(2).ToList();
        played.ForEach(c => Game.Click(c));
        Game.Run("click EndTurnButton");
        // The end-turn button locks as soon as the turn is ended.
        Assert.False(Game.Find("EndTurnButton").GetComponent<Button>().interactable);
        // Until runs the game until the resolver logs its totals; the log must show card 0 and its
        // effect before card 1.
        Game.Until("Damage: ");
        Assert.Matches("Card played: 0[\\s\\S]*effect played: 0 of card: 0[\\s\\S]*Card played: 1", Game.Log);
        // Parsing the logged totals lets the test hold for any drawn cards. The shield takes
        // damage first: with a shield of 3 and 10 damage, health ends at 993 and shield at 0.
        var stats = Regex.Match(Game.Log, @"Damage: (\S+) Heal: (\S+) Shield: (\S+)");
        double damage = double.Parse(stats.Groups[1].Value), heal = double.Parse(stats.Groups[2].Value);
        Assert.Equal(1000 - Math.Max(0, damage - shield), Enemy.Health);
        Assert.Equal(Math.Max(0, shield - damage), Enemy.Shield);
        Assert.Equal(double.Parse(stats.Groups[3].Value), Player.PlayerShield);
        // The player starts at 100, so any heal is capped there.
        Assert.Equal(Math.Min(100, 100 + heal), Player.PlayerHealth);
        // The five unplayed hand cards enter the discard pile first and the two played ones follow
        // them, leaving the hand empty.
        Assert.Equal(played.OrderBy(c => c.GetInstanceID()), Cards.discardPile.Skip(5).OrderBy(c => c.GetInstanceID()));
        Assert.Empty(Cards.hand);
    }

    [Fact]
    public void EnemyTurn_ActsPlansAndGivesBackTheTurn()
    {
        Game.Start();
        Game.ToFight();
        Enemy.Health = Enemy.MaxHealth = 1000;
        Enemy.Shield = 0;
        // Fixed intents make the enemy turn predictable: 7 damage to the player, 4 shield and 50
        // heal to the enemy.
        var intents = new[] { Game.Intent(ActionType.Attack, 7), Game.Intent(ActionType.Shield, 4), Game.Intent(ActionType.Heal, 50) };
        Enemy.PendingIntents = intents.ToList();
        Game.Click(Cards.hand[0]);
        Game.Run("click EndTurnButton");
        Game.Until("Damage: ");
        // These values are taken right after the player's turn resolves, before the enemy acts.
        double taken = 1000 - Enemy.Health, playerShield = Player.PlayerShield, playerHealth = Player.PlayerHealth;
        // The count passed is 2, so this waits for a second 'startplayerturn triggered' line
        // rather than the first.
        Game.Until("startplayerturn triggered", 2);
        // The heal of 50 is capped at 1000, so after 30 damage health goes from 970 back to 1000;
        // the attack of 7 spends the player's shield first, so a shield of 3 lets 4 through.
        Assert.Equal(Math.Min(1000, 1000 - taken + 50), Enemy.Health);
        Assert.Equal(4, Enemy.Shield);
        Assert.Equal(playerHealth - Math.Max(0, 7 - playerShield), Player.PlayerHealth);
        // New intents are planned, none of them the three set above, and the piles are rebuilt to
        // 7 in hand, 3 in the deck and none discarded.
        Assert.NotEmpty(Enemy.PendingIntents);
        Assert.Empty(intents.Intersect(Enemy.PendingIntents));
        Assert.Equal(Phase.Player, Game.Get<GameloopManager>().CurrentPhase);
        Assert.Equal(7, Cards.hand.Count);
        Assert.Equal(3, Cards.deck.Count);
        Assert.Empty(Cards.discardPile);
    }

    [Fact]
    public void EnemyDefeated_GivesACardRewardAndTheNextFight()
    {
        Game.Start();
        Game.ToFight();
        Enemy.Health = 1;
        Enemy.Shield = 0;
        // One health, no shield and 5 base damage let the first played card kill the enemy; the
        // first engaged card is discarded before another is engaged, so one discard is used and
        // must later be restored.
        Game.Get<CardEffectResolver>().attackDamage = 5;
        Game.Click(Cards.hand[0]);
        Game.Run("click DiscardButton");
        Game.Click(Cards.hand[0]);
        Game.Run("click EndTurnButton");
        Game.Until("Enemies faced: 1");
        Game.Run("wait 1");
        Assert.Equal(1, Game.Get<GameloopManager>().EnemiesFaced);
        // After the fight all ten cards are back in the deck, discards return to five and the
        // player's shield is cleared.
        Assert.Equal(10, Cards.deck.Count);
        Assert.Equal(5, Cards.NumberOfRemainingDiscards);
        Assert.Equal(0, Player.PlayerShield);
        // The reward options are cards in Selection context; taking one adds it, giving eleven
        // cards across deck and hand.
        Assert.All(Game.Options, o => Assert.Equal(InteractionContext.Selection, o.GetComponent<CardUI>().CurrentContext));
        var reward = Game.Options[1];
        Game.Click(reward);
        Game.Run("wait 1");
        Assert.Contains(reward, Cards.deck.Concat(Cards.hand));
        Assert.Equal(11, Cards.deck.Count + Cards.hand.Count);
        // The next enemy starts at full health and the counter on screen reads 2.
        Assert.Equal(Enemy.MaxHealth, Enemy.Health);
        Assert.EndsWith(": 2", Game.Line(Game.Run("look"), "EnemiesFaced"));
    }

    [Fact]
    public void Victory_ShowsAtDifficultyFiveThenPlayGoesOn()
    {
        Game.Start();
        Game.ToFight();
        var loop = Game.Get<GameloopManager>();
        // Four raises give difficulty five, and killing the next enemy then shows the victory
        // screen.
        for (int i = 0; i < 4; i++) loop.IncreaseDifficulty();
        Enemy.Health = 1;
        Enemy.Shield = 0;
        Game.Get<CardEffectResolver>().attackDamage = 5;
        Game.Click(Cards.hand[0]);
        Game.Run("click EndTurnButton");
        Game.Until("enemydied triggered");
        Game.Run("wait 2");
        Assert.True(Game.Find("VictoryScreen").activeSelf);
        Assert.Contains("-VictoryTheme- from audio source -Music-", Game.Log);
        // Victory resets EnemiesFaced to 0.
        Assert.Equal(0, loop.EnemiesFaced);
        Game.Run("click ContinueButton", "wait 1");
        Assert.False(Game.Find("VictoryScreen").activeSelf);
        var data = Game.Field<EnemyData>(Enemy, "_currentEnemy");
        // The next enemy's health is its base health to the fifth power, so a base of 3 gives 243.
        Assert.Equal(Math.Pow(data.baseHealth, 5), Enemy.Health);
        Assert.Equal(Phase.Player, loop.CurrentPhase);
    }

    [Fact]
    public void Defeat_ShowsTheGameoverScreenWhoseButtonsLoadScenes()
    {
        Game.Start();
        Game.ToFight();
        // One player health against a single attack of 500 makes the enemy's turn fatal.
        Player.PlayerHealth = 1;
        Enemy.Health = Enemy.MaxHealth = 1000;
        Enemy.PendingIntents = new List<EnemyIntent> { Game.Intent(ActionType.Attack, 500) };
        Game.Click(Cards.hand[0]);
        Game.Run("click EndTurnButton");
        Game.Until("Playing death animation");
        var model = Game.Field<GameObject>(Game.Get<PlayerUI>(), "spawnedPlayerModel");
        // The model's Animator keeps its triggers in a list, so DeathAnim can be checked directly,
        // while the screen appears only two seconds later.
        Assert.Contains("DeathAnim", model.GetComponent<Animator>().triggers);
        Assert.False(Game.Find("GameoverScreen").activeSelf);
        Game.Run("wait 2");
        Assert.True(Game.Find("GameoverScreen").activeSelf);
        Assert.Contains("-LossTheme- from audio source -Music-", Game.Log);

        var oldLoop = Game.Get<GameloopManager>();
        Game.Run("click RetryButton", "wait 0.5");
        Assert.Equal("FightScene", SceneManager.GetActiveScene().name);
        // Unity's overloaded == reports a destroyed object as null, so this shows the retry
        // reloaded the scene and destroyed the old loop.
        Assert.True(oldLoop == null);
        // In the reloaded scene the game-over screen is turned on directly to test its main-menu
        // button.
        Game.Get<GameoverScreenManager>().TurnOnGameoverScreen();
        Game.Run("wait 1", "click MainMenuButton", "wait 0.5");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void DeckViewer_ShowsThePilesAndIsOffDuringAttacks()
    {
        Game.Start();
        Game.ToFight();
        // The deck button opens the viewer titled Deck, with every deck card moved under
        // DeckViewerContent and active.
        var output = Game.Run("click DeckButton", "look");
        Assert.EndsWith(": Deck", Game.Line(output, "DeckViewerTitle"));
        var content = Game.Find("DeckViewerContent").transform;
        Assert.All(Cards.deck, c => Assert.True(c.transform.parent == content && c.activeInHierarchy));
        // Clicking the title closes the viewer and hides the deck cards again.
        Game.Run("click DeckViewerTitle");
        Assert.False(Game.Find("DeckViewer").activeSelf);
        Assert.All(Cards.deck, c => Assert.False(c.activeSelf));
        Game.Click(Cards.hand[0]);
        // The discard-pile button reuses the same content object for the discard pile.
        Game.Run("click DiscardButton", "click DiscardPileButton");
        Assert.Equal(Cards.discardPile[0].transform.parent, content);
        Game.Run("click DeckViewerTitle");
        Game.Click(Cards.hand[0]);
        // After the turn is ended the deck button is disabled, so a click does not open the
        // viewer.
        Game.Run("click EndTurnButton", "wait 0.5", "click DeckButton");
        Assert.False(Game.Find("DeckButton").GetComponent<Button>().enabled);
        Assert.False(Game.Find("DeckViewer").activeSelf);
    }

    [Fact]
    public void Tooltips_ShowAfterAHoverAndHideOnLeaving()
    {
        Game.Start();
        Game.ToFight();
        var relic = Game.Field<List<GameObject>>(Game.Get<RelicManager>(), "activeRelics")[0];
        var tooltip = Game.Get<TooltipManager>();
        // The tooltip appears between 0.3 and 0.5 seconds into a hover, titled with the relic
        // name, and hovering another control hides it.
        Game.Click(relic, "hover");
        Game.Run("wait 0.3");
        Assert.False(tooltip.gameObject.activeSelf);
        Game.Run("wait 0.2");
        Assert.Equal(relic.GetComponent<RelicUI>().relicData.relicName, tooltip.titleText.text);
        Game.Run("hover EndTurnButton");
        Assert.False(tooltip.gameObject.activeSelf);

        var intent = Enemy.PendingIntents[0];
        // Intent icons show the action type as the title and the description with its numbers
        // highlighted in #0000FF.
        Game.Run("hover " + intent.actionType + "Icon", "wait 0.5");
        Assert.Equal(intent.actionType.ToString(), tooltip.titleText.text);
        Assert.Contains(TextAssistant.HighlightNumbersInText(intent.description, "#0000FF"), tooltip.descriptionText.text);
    }

    [Fact]
    public void RelicOrder_FollowsTheBarAfterADrag()
    {
        Game.Start();
        Game.ToFight();
        var manager = Game.Get<RelicManager>();
        // A second relic is created under DraftCanvas and added, becoming the second entry.
        var added = Object.Instantiate(manager.GetAllRelics()[0], Game.Find("DraftCanvas").transform);
        manager.AddRelic(added);
        Game.Run("wait 0.5");
        var relics = Game.Field<List<GameObject>>(manager, "activeRelics");
        Assert.Equal(added, relics[1]);
        // Dragging it to x 20 puts it first in the list and at x -850.
        Game.Run("drag " + Game.Target(added) + " 20 960", "wait 0.5");
        relics = Game.Field<List<GameObject>>(manager, "activeRelics");
        Assert.Equal(added, relics[0]);
        Assert.Equal(-850, added.transform.localPosition.x, 1);
    }

    [Fact]
    public void Sound_PlaysHoverClickAndThemesWithAThrottle()
    {
        Game.Start();
        var sound = Game.Get<SoundManager>();
        // Two hovers with no wait between them play ButtonEnter once, and the second reports 'wait
        // longer'.
        var output = Game.Run("hover PlayButton", "hover SettingsButton");
        Assert.Equal(new[] { "ButtonEnter" }, sound.uiSource.oneShots.Select(c => c.name));
        Assert.Contains("wait longer", output);
        // Clicking TutorialButton after 0.1 seconds adds another hover sound and then ButtonClick,
        // with a pitch between 0.85 and 1.15.
        Game.Run("wait 0.1", "click TutorialButton");
        Assert.Equal(new[] { "ButtonEnter", "ButtonEnter", "ButtonClick" }, sound.uiSource.oneShots.Select(c => c.name));
        Assert.InRange(sound.uiSource.pitch, 0.85f, 1.15f);
        // Play loads a new scene, so SoundManager is fetched again; 1.5 seconds in, DraftTheme is
        // on a TempAudioSource, and a second later it plays on the music source.
        Game.Run("key Escape", "click PlayButton", "wait 1.5");
        sound = Game.Get<SoundManager>();
        Assert.Equal("DraftTheme", Game.Find("TempAudioSource").GetComponent<AudioSource>().clip.name);
        Game.Run("wait 1");
        Assert.Equal("DraftTheme", sound.musicSource.clip.name);
        Assert.True(sound.musicSource.playing);
    }

    [Fact]
    public void Reset_HoldingRForASecondReloadsTheScene()
    {
        Game.Start();
        var menu = Game.Get<MainMenuScript>();
        // Holding R for 0.8 seconds leaves the menu in place; a full second reloads MainMenu and
        // destroys the old MainMenuScript, which Unity's == then reports as null.
        Game.Run("hold R 0.8");
        Assert.True(menu != null);
        Game.Run("hold R 1");
        Assert.True(menu == null);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void CardEffects_ChangeTheResolversNumbers()
    {
        Game.Start();
        Game.Run("click PlayButton", "wait 1");
        var resolver = Game.Get<CardEffectResolver>();
        // Maps each card name to the first effect of its prefab's card data, so repeated calls
        // reuse the same effect object.
        var effects = Game.Get<GameManagement>().GetAllCards().ToDictionary(c => c.name, c => c.GetComponent<CardUI>().cardData.cardEffects[0]);
        // Damage, shield, heal, multiplier and play count after the card's effect.
        string Apply(string card, double damage = 4, int seed = 0)
        {
            // Seeding first makes random effects repeatable, and the resolver is reset to 4, 6, 1,
            // 1, 1 so each result shows one effect alone.
            UnityEngine.Random.InitState(seed);
            resolver.attackDamage = damage; resolver.shield = 6; resolver.heal = 1; resolver.damageMult = 1; resolver.cardPlayCount = 1;
            effects[card].ApplyEffect(resolver);
            return $"{resolver.attackDamage} {resolver.shield} {resolver.heal} {resolver.damageMult} {resolver.cardPlayCount}";
        }
        // A seed whose first Range(0, max) is the top value, or is not.
        int Seed(int max, bool top) => Enumerable.Range(0, 999).First(s => { UnityEngine.Random.InitState(s); return UnityEngine.Random.Range(0, max) == max - 1 == top; });
        // Against 4 damage and 6 shield: Strike adds 10 damage, Guard 10 shield, Mend raises heal
        // to 9, Focus sets the multiplier to 2, Bulwark adds 4 shield, ShieldBash adds the shield
        // of 6 to damage, Swap swaps damage and shield, Fury doubles damage, Encore adds a play.
        Assert.Equal("14 6 1 1 1", Apply("Strike"));
        Assert.Equal("4 16 1 1 1", Apply("Guard"));
        Assert.Equal("4 6 9 1 1", Apply("Mend"));
        Assert.Equal("4 6 1 2 1", Apply("Focus"));
        Assert.Equal("4 10 1 1 1", Apply("Bulwark"));
        Assert.Equal("10 6 1 1 1", Apply("ShieldBash"));
        Assert.Equal("6 4 1 1 1", Apply("Swap"));
        Assert.Equal("8 6 1 1 1", Apply("Fury"));
        Assert.Equal("4 6 1 1 2", Apply("Encore"));
        Assert.Equal("54 6 1 1 1", Apply("Overload"));
        // The same Cultivation effect gives 5 and then 6, so it keeps a bonus that grows by one on
        // each use.
        Assert.Equal("5 6 1 1 1", Apply("Cultivation"));
        Assert.Equal("6 6 1 1 1", Apply("Cultivation"));
        // Range(0, 2) returns 0 or 1, so heads is the first seed rolling 1 and tails the first
        // rolling 0.
        int heads = Seed(2, true), tails = Seed(2, false);
        Assert.Equal("8 6 1 1 1", Apply("DoubleorHalf", seed: heads));
        // Halving 5 gives 2, not 2.5.
        Assert.Equal("2 6 1 1 1", Apply("DoubleorHalf", 5, tails));
        Assert.Equal("12 6 1 1 1", Apply("CoinFlip", seed: heads));
        Assert.Equal("4 6 1 1 1", Apply("CoinFlip", seed: tails));
        Assert.Equal("4 86 1 1 1", Apply("LuckyGuard", seed: heads));
        Assert.Equal("4 6 1 1 1", Apply("LuckyGuard", seed: tails));
        Assert.Equal("4 6 1 4 1", Apply("MultGamble", seed: Seed(21, true)));
        Assert.Equal("4 6 1 1 1", Apply("MultGamble", seed: Seed(21, false)));
        // Seed(101, true) makes the first roll 100, the top of 0 to 100.
        Assert.Equal("3108 6 1 1 1", Apply("Jackpot", seed: Seed(101, true)));
        Assert.Equal("4 6 1 1 1", Apply("Jackpot", seed: Seed(101, false)));
    }
}
