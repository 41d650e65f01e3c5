/*
 * Checks the single rules beneath the jobs, often reaching private members by name through
 * Game.Call, Game.Set and Game.Field. Fight gives the enemy a million health and no shield so
 * cards can be played without ending the fight. Weights sets one enemy profile and health pair
 * before reading its three chances, and Resolve plays a chosen set of cards through a real end of
 * turn and reads the resolver's totals back from the log.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using static Game;

// The rules and branches that the jobs rest on.
public class RulesTests
{
    static void Fight()
    {
        // A million health with no shield keeps the enemy alive through any played card.
        Game.Start();
        Game.ToFight();
        Enemy.Health = Enemy.MaxHealth = 1e6;
        Enemy.Shield = 0;
    }

    // The enemy's profile chances after UpdateBehaviorWeights, as percentages.
    static string Weights(EnemyType type, double enemyHealth, double playerHealth)
    {
        // Picks the first enemy data of the given type and fixes max health at 100, so enemyHealth
        // reads as a percentage, then calls UpdateBehaviorWeights and rounds each chance to one
        // decimal in invariant culture.
        Game.Set(Enemy, "_currentEnemy", Game.Field<List<EnemyData>>(Enemy, "_enemyData").First(e => e.enemyType == type));
        Game.Set(Enemy, "_maxHealth", 100.0);
        Game.Set(Enemy, "_health", enemyHealth);
        Player.PlayerHealth = playerHealth;
        Game.Call(Enemy, "UpdateBehaviorWeights");
        return string.Join(" ", new[] { "attackChance", "shieldChance", "healChance" }.Select(f => Math.Round(Game.Field<float>(Enemy, f), 1).ToString(CultureInfo.InvariantCulture)));
    }

    [Fact]
    public void EnemyWeights_FollowTheProfileOfEachType()
    {
        Fight();
        // Brute 60/25/15, Golem 30/45/25, Bandit 50/30/20, every multiplier 2.
        Assert.Equal("42.9 35.7 21.4", Weights(EnemyType.Offensive, 10, 100));
        // At player health 20 attack doubles and the others halve, 120, 12.5 and 7.5 of 140; at
        // 2.5 they halve again, 120, 6.25 and 3.75 of 130.
        Assert.Equal("85.7 8.9 5.4", Weights(EnemyType.Offensive, 100, 20));
        Assert.Equal("92.3 4.8 2.9", Weights(EnemyType.Offensive, 100, 2.5));
        // The Golem at full health gets no heal, so 30, 45 and 0 give 40, 60 and 0; at 20 health
        // its shield and heal double to 30, 90 and 50 of 170.
        Assert.Equal("40 60 0", Weights(EnemyType.Defensive, 100, 20));
        Assert.Equal("17.6 52.9 29.4", Weights(EnemyType.Defensive, 20, 90));
        // The Bandit at full health against a player at 2.5 gets 100, 15 and 0 of 115; at half
        // health the profile is unchanged, and at 10 health it is 50, 60 and 40 of 150.
        Assert.Equal("87 13 0", Weights(EnemyType.Generalist, 100, 2.5));
        Assert.Equal("50 30 20", Weights(EnemyType.Generalist, 50, 90));
        Assert.Equal("33.3 40 26.7", Weights(EnemyType.Generalist, 10, 90));
    }

    [Fact]
    public void EnemyCanKillPlayer_TakesTheLargestRollOfTheAttack()
    {
        Fight();
        // With an attack variance of 2 the largest roll is 3, so a player at 3.5 survives and one
        // at 2.5 can die.
        Game.Set(Enemy, "_currentEnemy", Game.Field<List<EnemyData>>(Enemy, "_enemyData").First(e => e.AttackVariance == 2));
        Player.PlayerHealth = 3.5;
        Assert.False((bool)Game.Call(Enemy, "EnemyCanKillPlayer"));
        Player.PlayerHealth = 2.5;
        Assert.True((bool)Game.Call(Enemy, "EnemyCanKillPlayer"));
    }

    [Fact]
    public void GenerateIntent_PlansAsManyIntentsAsItsCount()
    {
        Fight();
        for (int seed = 0; seed < 20; seed++)
        {
            // Over twenty seeds the amount the enemy logs must equal the intents planned, each
            // valued from 2 to 1 + AttackVariance.
            UnityEngine.Random.InitState(seed);
            Enemy.PendingIntents.Clear();
            int from = Game.Log.Length;
            Enemy.GenerateIntent();
            // Only the log written after 'from' is searched, so amounts from earlier calls are
            // ignored.
            int amount = int.Parse(Regex.Match(Game.Log.Substring(from), @"amount: (\d+)").Groups[1].Value);
            Assert.Equal(amount, Enemy.PendingIntents.Count);
            Assert.All(Enemy.PendingIntents, i => Assert.InRange(i.value, 2, 1 + Game.Field<EnemyData>(Enemy, "_currentEnemy").AttackVariance));
        }
    }

    [Fact]
    public void ExecuteIntent_ActsThroughShieldsWithAHealCapAndNotWhenDead()
    {
        Fight();
        Game.Set(Enemy, "_maxHealth", 10.0);
        Game.Set(Enemy, "_health", 8.0);
        Player.PlayerShield = 4;
        var animator = Game.Field<Animator>(Game.Get<EnemyUI>(), "animator");
        // 7 attack against 4 shield takes 3 health, the heal of 5 at 8 of 10 stops at 10, and 3
        // shield is added; the animation follows the first intent.
        Enemy.PendingIntents = new List<EnemyIntent> { Game.Intent(ActionType.Attack, 7), Game.Intent(ActionType.Heal, 5), Game.Intent(ActionType.Shield, 3) };
        Enemy.ExecuteIntent();
        Assert.Equal(97, Player.PlayerHealth);
        Assert.Equal(0, Player.PlayerShield);
        Assert.Equal(10, Enemy.Health);
        Assert.Equal(3, Enemy.Shield);
        Assert.Equal("AttackAnim", animator.triggers.Last());
        Assert.Empty(Enemy.PendingIntents);

        // With the heal first the animation is HealAnim, and the attack of 2 takes the player from
        // 97 to 95.
        Enemy.PendingIntents = new List<EnemyIntent> { Game.Intent(ActionType.Heal, 9), Game.Intent(ActionType.Attack, 2) };
        Enemy.ExecuteIntent();
        Assert.Equal("HealAnim", animator.triggers.Last());

        // At zero health the enemy does nothing: the player stays at 95 and the intent stays
        // queued.
        Game.Set(Enemy, "_health", 0.0);
        Enemy.PendingIntents = new List<EnemyIntent> { Game.Intent(ActionType.Attack, 5) };
        Enemy.ExecuteIntent();
        Assert.Equal(95, Player.PlayerHealth);
        Assert.Single(Enemy.PendingIntents);
    }

    [Fact]
    public void Damage_HitsShieldsFirstAndHealsStopAtTheMaximum()
    {
        Fight();
        // A shield of 5 absorbs 5 fully; against 8 it absorbs 5 and 3 reach health, leaving 7, and
        // 7 more kills.
        Enemy.Health = 10;
        Enemy.Shield = 5;
        Enemy.TakeDamage(5);
        Assert.Equal((10.0, 0.0), (Enemy.Health, Enemy.Shield));
        Enemy.Shield = 5;
        Enemy.TakeDamage(8);
        Assert.Equal((7.0, 0.0), (Enemy.Health, Enemy.Shield));
        Assert.DoesNotContain("enemydied", Game.Log);
        Enemy.TakeDamage(7);
        Assert.Contains("enemydied triggered", Game.Log);

        // The player follows the same order: a shield of 2 takes 2 of 9 and health drops to 93,
        // then heals of 5 reach 98 and stop at 100.
        Player.PlayerShield = 6;
        Player.TakeDamageFor(6);
        Assert.Equal((100.0, 0.0), (Player.PlayerHealth, Player.PlayerShield));
        Player.ShieldFor(2);
        Player.TakeDamageFor(9);
        Assert.Equal((93.0, 0.0), (Player.PlayerHealth, Player.PlayerShield));
        Player.HealFor(5);
        Assert.Equal(98, Player.PlayerHealth);
        Player.HealFor(5);
        Assert.Equal(100, Player.PlayerHealth);
        Player.TakeDamageFor(100);
        Assert.Contains("playerdied triggered", Game.Log);
    }

    [Fact]
    public void Rarity_FollowsItsBandsAndLuckShiftsThem()
    {
        Game.Start();
        Game.Run("click PlayButton", "wait 1");
        var draft = Game.Get<DraftManager>();
        double Share(int luck, Rarity rarity)
        {
            // Each share reseeds with 3, draws 20000 rarities and scales the count to a share out
            // of 101.
            UnityEngine.Random.InitState(3);
            draft.LuckStat = luck;
            var rolls = Enumerable.Range(0, 20000).Select(_ => (Rarity)Game.Call(draft, "GetRandomRarity")).ToList();
            return rolls.Count(r => r == rarity) * 101.0 / rolls.Count;
        }
        // Out of 101 rolls: 51 common, 30 rare, 15 epic, 5 legendary; a luck of 30 lifts rolls below 70 by 30.
        Assert.InRange(Share(0, Rarity.Common), 50, 52);
        Assert.InRange(Share(0, Rarity.Rare), 29, 31);
        Assert.InRange(Share(0, Rarity.Epic), 14, 16);
        Assert.InRange(Share(0, Rarity.Legendary), 4, 6);
        // Luck 30 moves rolls 0 to 20 up to 30 to 50, still common, and rolls 21 to 50 out of
        // common, leaving about 21 of 101; rolls 66 to 69 reach 96 to 99, adding 4 to the 5
        // legendary.
        Assert.InRange(Share(30, Rarity.Common), 20, 22);
        Assert.InRange(Share(30, Rarity.Legendary), 8, 10);
        // None is never rolled.
        Assert.Equal(0, Share(0, Rarity.None));
    }

    [Fact]
    public void Gameloop_ChangesPhaseAndRaisesDifficultyEveryFifthEnemy()
    {
        Fight();
        var loop = Game.Get<GameloopManager>();
        // Player turns to Enemy, None stays None, Enemy turns to Player, and with the enemy at
        // zero health Enemy stays Enemy.
        loop.ChangePhase();
        Assert.Equal(Phase.Enemy, loop.CurrentPhase);
        loop.CurrentPhase = Phase.None;
        loop.ChangePhase();
        Assert.Equal(Phase.None, loop.CurrentPhase);
        loop.CurrentPhase = Phase.Enemy;
        loop.ChangePhase();
        Assert.Equal(Phase.Player, loop.CurrentPhase);
        loop.CurrentPhase = Phase.Enemy;
        Game.Set(Enemy, "_health", 0.0);
        loop.ChangePhase();
        Assert.Equal(Phase.Enemy, loop.CurrentPhase);

        var seen = new List<string>();
        for (int i = 0; i < 10; i++)
        {
            // Each OnEnemyDeath call is followed by 1.6 seconds, then the difficulty is recorded
            // with R when the first option is a relic.
            Game.Call(loop, "OnEnemyDeath");
            Game.Run("wait 1.6");
            seen.Add(loop.Difficulty + (Game.Options[0].GetComponent<RelicUI>() != null ? "R" : ""));
        }
        // Difficulty reaches 2 on the fourth death and 3 on the ninth, and relic rewards come on
        // the fifth and tenth.
        Assert.Equal("1 1 1 2 2R 2 2 2 3 3R", string.Join(" ", seen));
    }

    [Fact]
    public void Gameloop_ARewardTakenWhileTheDraftSlidesInLeavesTheFightOnScreen()
    {
        Fight();
        // Skip is clicked 0.3 seconds after the death is handled, while the draft is still
        // arriving; the end-turn button and seven visible hand cards must still show afterwards.
        EventManager.EnemyDied();
        Game.Until("Enemies faced: 1");
        var output = Game.Run("wait 0.3", "click SkipButton", "wait 1.5", "look");
        Assert.NotNull(Game.Line(output, "EndTurnButton"));
        Assert.Equal(7, Cards.hand.Count(Host.Visible));
    }

    // Plays the named cards from the fight and returns the resolver's numbers and the player's animation.
    static string Resolve(params string[] names)
    {
        var prefabs = Cards.GetAllCards();
        // The named prefabs are copied straight into the engaged list without passing through the
        // hand.
        Cards.engagedCards.Clear();
        foreach (var name in names)
            Cards.engagedCards.Add(Object.Instantiate(prefabs.First(p => p.name == name), Cards.canvasTransform));
        var animator = Game.Field<GameObject>(Game.Get<PlayerUI>(), "spawnedPlayerModel").GetComponent<Animator>();
        // Clearing the triggers makes triggers[0] this turn's animation.
        animator.triggers.Clear();
        int from = Game.Log.Length;
        Game.Run("click EndTurnButton");
        // Split gives one more piece than there are 'Current Phase is: Enemy' lines so far, so
        // Until waits for the next one.
        Game.Until("Current Phase is: Enemy", Game.Log.Split("Current Phase is: Enemy").Length);
        // Captures the text from the damage number up to DamageMult, such as '20 Heal: 0 Shield:
        // 0'.
        var stats = Regex.Match(Game.Log.Substring(from), @"Damage: (.*) DamageMult").Groups[1].Value;
        Game.Run("wait 2");
        return stats + " " + animator.triggers[0];
    }

    [Fact]
    public void Resolver_ReplaysTheCardsAfterAnEncorePicksTheAnimationAndStartsEachTurnAfresh()
    {
        Fight();
        Game.Field<List<GameObject>>(Game.Get<RelicManager>(), "activeRelics").Clear();
        CardEffectResolver.Instance.playerTakenDamage = 5;
        // Encore before Strike plays it twice for 20, while after Strike it replays nothing,
        // giving 10; Focus doubles the 10 to 20, and Encore doubles both Guard's 10 shield and
        // Mend's 8 heal.
        Assert.Equal("20 Heal: 0 Shield: 0 AttackAnim", Resolve("Encore", "Strike"));
        Assert.Equal("10 Heal: 0 Shield: 0 AttackAnim", Resolve("Strike", "Encore"));
        Assert.Equal("20 Heal: 0 Shield: 0 AttackAnim", Resolve("Strike", "Focus"));
        Assert.Equal("0 Heal: 16 Shield: 20 ShieldAnim", Resolve("Encore", "Guard", "Mend"));
        // A lone heal gives HealAnim, and the end of the turn zeroes playerTakenDamage.
        Assert.Equal("0 Heal: 8 Shield: 0 HealAnim", Resolve("Mend"));
        Assert.Equal(0, CardEffectResolver.Instance.playerTakenDamage);
        // The end of the turn cleared the indicator; the same heal next turn shows it again.
        Game.Get<UIInterfaceManager>().UpdateAttackIndicator(0, 0, 8);
        Assert.Equal("8", Game.Field<TMPro.TextMeshProUGUI>(Game.Get<UIInterfaceManager>(), "_healIndicator").text);
        // Swap with nothing to swap gives all zeros and ShieldAnim.
        Assert.Equal("0 Heal: 0 Shield: 0 ShieldAnim", Resolve("Swap"));
    }

    [Fact]
    public void Relics_FireOnTheirOwnTrigger()
    {
        Fight();
        var manager = Game.Get<RelicManager>();
        Game.Field<List<GameObject>>(manager, "activeRelics").Clear();
        foreach (var relic in manager.GetAllRelics().Where(r => r.name != "Crown"))
            manager.AddRelic(Object.Instantiate(relic, Cards.canvasTransform));
        // The echo is a Bandage copy given fresh RelicData that keeps the effect but fires on
        // RelicTriggered.
        var echo = Object.Instantiate(manager.GetAllRelics().First(r => r.name == "Bandage"), Cards.canvasTransform);
        var data = ScriptableObject.CreateInstance<RelicData>();
        data.triggerContext = TriggerContext.RelicTriggered;
        data.relicEffect = echo.GetComponent<RelicUI>().relicData.relicEffect;
        echo.GetComponent<RelicUI>().relicData = data;
        manager.AddRelic(echo);
        // Whetstone +3 damage at the start, Bandage +1 heal a card, Buckler +1 shield an effect, Magnifier +1 multiplier
        // at the end, and the echo +1 heal for each of their activations but not its own.
        Assert.Equal("26 Heal: 5 Shield: 1 AttackAnim", Resolve("Strike"));
        Assert.Equal("46 Heal: 8 Shield: 2 AttackAnim", Resolve("Strike", "Strike"));
    }

    [Fact]
    public void Hand_HoldsAtMostTenCards()
    {
        Fight();
        // Six extra cards make the deck 9; drawing 6 into a hand of 7 stops at 10, so three are
        // drawn and 6 remain.
        for (int i = 0; i < 6; i++) Cards.AddCard(Object.Instantiate(Cards.GetAllCards()[0], Cards.canvasTransform));
        Game.Call(Cards, "DrawCard", 6);
        Assert.Equal(10, Cards.hand.Count);
        Assert.Equal(6, Cards.deck.Count);
        Assert.All(Cards.hand, c => Assert.True(c.activeSelf));
    }

    [Fact]
    public void Sound_IsNotRepeatedWithin50MsAndTriggersRiseInPitch()
    {
        Game.Start();
        Game.Run("wait 2.1");
        var sound = Game.Get<SoundManager>();
        // The second DrawCard comes within 50 ms of the first and is dropped, while HoverCard
        // plays; each music play makes its own TempAudioSource.
        sound.PlaySound("DrawCard", PlaySource.SFX);
        sound.PlaySound("HoverCard", PlaySource.SFX);
        sound.PlaySound("DrawCard", PlaySource.SFX);
        sound.PlaySound("BattleTheme", PlaySource.Music);
        sound.PlaySound("BattleTheme", PlaySource.Music);
        Assert.Equal(new[] { "DrawCard", "HoverCard" }, sound.sfxSource.oneShots.Select(c => c.name));
        Assert.Equal(2, Host.Hierarchy().Count(g => g.name == "TempAudioSource"));
        Game.Run("wait 0.1");
        // After 0.1 seconds a card trigger of 10 plays with a pitch near 2, between 1.85 and 2.15.
        sound.PlayCardTrigger(10, "DrawCard");
        Assert.Equal(3, sound.sfxSource.oneShots.Count);
        Assert.InRange(sound.sfxSource.pitch, 1.85f, 2.15f);
        // A trigger of 0 plays nothing, so the count stays at 3.
        sound.PlayCardTrigger(0, "DrawCard");
        Assert.Equal(3, sound.sfxSource.oneShots.Count);
        // A missing name is logged rather than played.
        sound.PlaySound("Missing", PlaySource.UI);
        Assert.Contains("The sound -Missing- could not be found", Game.Log);
    }

    [Fact]
    public void TextAssistant_HighlightsWholeNumbersOnly()
    {
        // Only standalone whole numbers are wrapped, so 'x2' is left as it is; the second case
        // shows the default colour #FF4D00.
        Assert.Equal("Deal <i><color=#0000FF>10</color></i> damage, x2 and <i><color=#0000FF>3</color></i>.",
            TextAssistant.HighlightNumbersInText("Deal 10 damage, x2 and 3.", "#0000FF"));
        Assert.Equal("<i><color=#FF4D00>7</color></i>", TextAssistant.HighlightNumbersInText("7"));
    }
}
