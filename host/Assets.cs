// The game's assets in their plainest working form: card and relic prefabs with their data, the
// enemies, the player model and blank placeholders for art and sound. They live outside the scenes.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

static partial class Scenes
{
    /// <summary>
    /// Every clip is a blank AudioClip that holds only a name. CameraAndSound turns each one into
    /// an AudioEntry under that same name.
    /// </summary>
    static List<AudioClip> sounds;
    static List<Texture> slides;
    /// <summary>
    /// Each scene builder gets copies of these lists through ToList, so a script that changes its
    /// own list leaves these unchanged.
    /// </summary>
    static List<GameObject> cards, relics;
    static List<EnemyData> enemies;
    static GameObject player;
    /// <summary>
    /// One shared blank Sprite is the artwork of every card, relic and enemy.
    /// </summary>
    static Sprite art;

    /// <summary>
    /// Must run before any scene builder, because MainMenu and FightScene read these lists.
    /// Register calls it first.
    /// </summary>
    static void BuildAssets()
    {
        // While this flag is set, each new GameObject has inScene false, so it joins neither
        // Engine.roots nor Engine.all. The prefabs are therefore never woken or updated, and
        // Engine.Load does not destroy them when it clears the roots.
        Engine.assets = true;
        art = new Sprite { name = "Blank" };
        // Twelve names, split on single spaces. Each becomes an AudioClip whose name later keys
        // the SoundManager's entries.
        sounds = "MenuTheme DraftTheme BattleTheme LossTheme VictoryTheme StartBattleSound ButtonClick ButtonEnter CardSelect HoverCard DrawCard RelicHover"
            .Split(' ').Select(n => new AudioClip { name = n }).ToList();
        // Range(1, 3) yields 1, 2 and 3, giving TutorialSlide1 to TutorialSlide3 in order.
        slides = Enumerable.Range(1, 3).Select(i => new Texture { name = "TutorialSlide" + i }).ToList();
        // Each entry is a card prefab whose CardData holds exactly one effect. Where a field name
        // is passed, the effect's amount is set by reflection: Strike's Deal10Damage gets
        // _damageAmount 10. Effects given no field keep their own defaults.
        cards = new List<GameObject>
        {
            Card("Strike", "Adds 10 damage.", Rarity.Common, Effect<Deal10Damage>("_damageAmount", 10)),
            Card("Guard", "Adds 10 shield.", Rarity.Common, Effect<AddToShield>("_shieldAmount", 10)),
            Card("Mend", "Heals 8 health.", Rarity.Common, Effect<Heal>("_healAmount", 8)),
            Card("Coin Flip", "A 1 in 2 chance to add 8 damage.", Rarity.Common, Effect<GamblerDmg>()),
            Card("Lucky Guard", "A 1 in 2 chance to add 80 shield.", Rarity.Common, Effect<GamblerShield>()),
            Card("Focus", "Adds 1 to the damage multiplier.", Rarity.Rare, Effect<AddToMult>("_multAmount", 1)),
            Card("Bulwark", "Adds the damage so far to the shield.", Rarity.Rare, Effect<AddDmgToShield>()),
            Card("Shield Bash", "Adds the shield so far to the damage.", Rarity.Rare, Effect<AddShieldToDmg>()),
            Card("Swap", "Swaps the damage and the shield so far.", Rarity.Rare, Effect<ExchangeShieldAndDamage>()),
            Card("Double or Half", "Doubles or halves the damage so far.", Rarity.Rare, Effect<DoubleOrHalfDmg>()),
            Card("Fury", "Doubles the damage so far.", Rarity.Epic, Effect<DoubleCurrentDamage>()),
            Card("Cultivation", "Adds 1 damage. The damage is increased by 1 for all Cultivation cards every time one is activated!", Rarity.Epic, Effect<DealxDmgAndAddxDmg>()),
            Card("Encore", "The cards after this one are played 1 more time.", Rarity.Epic, Effect<PlayCardsAgain>("_replayAmount", 1)),
            Card("Mult Gamble", "A 1 in 21 chance to add 3 to the damage multiplier.", Rarity.Epic, Effect<GamblerMult>()),
            Card("Jackpot", "A 1 in 101 chance to multiply the damage by 777.", Rarity.Legendary, Effect<GamblerJackpot>()),
            Card("Overload", "Adds 50 damage.", Rarity.Legendary, Effect<TestEffect>()),
        };
        // Relics reuse the card effect types, each bound to a TriggerContext. Whetstone's
        // Deal10Damage is wired with _damageAmount 3, so the amount comes from the field and not
        // from the type's name.
        relics = new List<GameObject>
        {
            Relic("Whetstone", "Adds 3 damage when an attack starts.", Rarity.Common, TriggerContext.AttackStarted, Effect<Deal10Damage>("_damageAmount", 3)),
            Relic("Bandage", "Heals 1 health for every card played.", Rarity.Common, TriggerContext.CardPlayed, Effect<Heal>("_healAmount", 1)),
            Relic("Buckler", "Adds 1 shield for every card effect.", Rarity.Rare, TriggerContext.EffectTriggered, Effect<AddToShield>("_shieldAmount", 1)),
            Relic("Magnifier", "Adds 1 to the damage multiplier when an attack ends.", Rarity.Epic, TriggerContext.AttackEnded, Effect<AddToMult>("_multAmount", 1)),
            Relic("Crown", "Doubles the damage when an attack ends.", Rarity.Legendary, TriggerContext.AttackEnded, Effect<DoubleCurrentDamage>()),
        };
        // The arguments are name, type, attack, shield and heal chance, base health, base shield
        // and attack variance. The three chances add up to 100 for each enemy, for example Brute's
        // 60 + 25 + 15.
        enemies = new List<EnemyData>
        {
            Enemy("Brute", EnemyType.Offensive, 60, 25, 15, 3, 0, 2),
            Enemy("Golem", EnemyType.Defensive, 30, 45, 25, 2, 1, 2),
            Enemy("Bandit", EnemyType.Generalist, 50, 30, 20, 2, 0, 2),
        };
        player = Model("PlayerModel");
        // Cleared before any scene is built, so the objects the scene builders create are part of
        // the scene.
        Engine.assets = false;
    }

    /// <summary>
    /// Creates the effect and, when amountField is given, sets that field through Wire, which
    /// reaches private fields too. The field must exist on T or on a type it derives from.
    /// </summary>
    static CardEffect Effect<T>(string amountField = null, int amount = 0) where T : CardEffect, new()
    {
        var effect = ScriptableObject.CreateInstance<T>();
        if (amountField != null) Wire(effect, amountField, amount);
        return effect;
    }

    static GameObject Card(string title, string description, Rarity rarity, CardEffect effect)
    {
        var data = ScriptableObject.CreateInstance<CardData>();
        data.name = data.cardName = title;
        data.cardDescription = description;
        data.rarity = rarity;
        data.artwork = art;
        data.cardEffects = new List<CardEffect> { effect };
        // The prefab's object name drops the spaces ("Coin Flip" becomes "CoinFlip"), while the
        // CardData keeps the spaced title as both name and cardName. It has no parent and is made
        // while assets are built, so it is not a scene root.
        var card = Obj(title.Replace(" ", ""), null, 0, 0, 200, 300);
        // The shadow child matches the card's 200 by 300 size and is half-transparent black.
        var shadow = Ui<UnityEngine.UI.Image>("Shadow", card.transform, 0, 0, 200, 300);
        shadow.color = new Color(0, 0, 0, 0.5f);
        var ui = card.AddComponent<CardUI>();
        // The background Image sits on the card object itself and is added after the shadow child
        // exists.
        ui.cardBackground = card.AddComponent<UnityEngine.UI.Image>();
        // Offsets are measured from the card's centre: the artwork is 40 above it, the name 120
        // above and the description 80 below.
        ui.cardArtwork = Ui<UnityEngine.UI.Image>("Artwork", card.transform, 0, 40, 160, 120);
        ui.cardNameText = Text("CardName", card.transform, 0, 120);
        ui.cardDescriptionText = Text("CardDescription", card.transform, 0, -80);
        ui.shadow = shadow;
        ui.cardData = data;
        return card;
    }

    static GameObject Relic(string name, string description, Rarity rarity, TriggerContext trigger, CardEffect effect)
    {
        var data = ScriptableObject.CreateInstance<RelicData>();
        data.name = data.relicName = name;
        data.relicDescription = description;
        data.rarity = rarity;
        data.triggerContext = trigger;
        data.relicEffect = effect;
        data.artwork = art;
        // Relic prefabs are 80 by 80, and their artwork Image is on the root object rather than on
        // a child.
        var relic = Obj(name, null, 0, 0, 80, 80);
        var ui = relic.AddComponent<RelicUI>();
        ui.relicArtwork = relic.AddComponent<UnityEngine.UI.Image>();
        ui.relicData = data;
        return relic;
    }

    static EnemyData Enemy(string name, EnemyType type, float attack, float shield, float heal, int baseHealth, int baseShield, int attackVariance)
    {
        var enemy = ScriptableObject.CreateInstance<EnemyData>();
        enemy.name = enemy.enemyName = name;
        enemy.enemyType = type;
        enemy.attackChance = attack;
        enemy.shieldChance = shield;
        enemy.healChance = heal;
        enemy.baseHealth = baseHealth;
        // The base shield argument is stored in the field named shield.
        enemy.shield = baseShield;
        enemy.AttackVariance = attackVariance;
        // All three multipliers are 2 for every enemy.
        enemy.AttackMultiplier = enemy.ShieldMultiplier = enemy.HealMultiplier = 2;
        // Each enemy gets its own model object named after it, such as BruteModel, made while
        // assets are being built.
        enemy.enemyModel = Model(name + "Model");
        enemy.artwork = art;
        return enemy;
    }

    static GameObject Model(string name)
    {
        // A bare GameObject with just an Animator. Made during BuildAssets, it stays out of the
        // scene's roots.
        var model = new GameObject(name);
        model.AddComponent<Animator>();
        return model;
    }
}
