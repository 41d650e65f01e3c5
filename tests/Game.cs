/*
 * Boots the headless host with a seeded random generator and a fresh prefs file, captures
 * everything written to the console, and plays by running the text commands a player would type.
 * Start has to come before the other helpers, since it creates the writer that Log and Run read;
 * Run then returns only the text its own commands added. Tests run one at a time because the
 * console, the random generator and the prefs path are process-wide static state. Field, Set and
 * Call reach private members by reflection, and Draft and ToFight click through the opening menus
 * into the first fight.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Starts the host with its scenes and drives it with the commands a player types.
static class Game
{
    static StringWriter log;
    public static string Log => log.ToString();

    public static void Start(int seed = 7)
    {
        UnityEngine.Random.InitState(seed);
        // Each run gets a new temp file, and the cached values are cleared, so no test sees prefs
        // saved by another.
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");
        PlayerPrefs.values = null;
        Console.SetOut(log = new StringWriter());
        Host.Start();
        Host.Run("wait 1");
    }

    // Runs commands and returns what they printed.
    public static string Run(params string[] commands)
    {
        // Marks where this call's output begins: with 500 characters already logged, the result is
        // the text from index 500 on.
        int from = log.GetStringBuilder().Length;
        foreach (var c in commands) Host.Run(c);
        return log.ToString().Substring(from);
    }

    public static T Get<T>() where T : Object => Object.FindFirstObjectByType<T>(FindObjectsInactive.Include);
    public static GameManagement Cards => Get<GameManagement>();
    public static EnemyBehaviour Enemy => Get<EnemyBehaviour>();
    public static PlayerManager Player => Get<PlayerManager>();
    public static GameObject Find(string name) => Host.Hierarchy().First(g => g.name == name);
    public static string Line(string output, string name) => output.Split('\n').FirstOrDefault(l => l.StartsWith(name + " @"))?.Trim();

    public static T Field<T>(object o, string name) => (T)Scenes.Field(o, name).GetValue(o);
    public static void Set(object o, string name, object value) => Scenes.Wire(o, name, value);
    public static object Call(object o, string name, params object[] args) =>
        o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, args);

    // Names g as a command does: its name and its place among the visible objects of that name.
    public static string Target(GameObject g) =>
        g.name + " " + (Host.Hierarchy().Where(x => x.name == g.name && Host.Visible(x)).ToList().IndexOf(g) + 1);

    public static string Click(GameObject g, string command = "click") => Run(command + " " + Target(g));

    public static List<GameObject> Options => Field<List<GameObject>>(Get<DraftManager>(), "_instantiatedCurrentOptions");

    public static void Draft()
    {
        Run("click PlayButton", "wait 1");
        for (int i = 0; i < 10; i++)
        {
            Click(Options[0]);
            Run("wait 0.5");
        }
        Run("wait 1", "click ConfirmButton", "wait 1.2");
    }

    public static void ToFight()
    {
        Draft();
        Click(Options[0]);
        Run("wait 1");
    }

    // Runs until the line has been logged the given number of times, for at most ten seconds.
    public static void Until(string line, int times = 1)
    {
        // Split yields one more part than there are matches, so with times 1 the loop stops at the
        // first match; 100 waits of 0.1 s make the ten-second cap.
        for (int i = 0; i < 100 && Log.Split(line).Length <= times; i++) Run("wait 0.1");
    }

    public static EnemyIntent Intent(ActionType type, double value) => new EnemyIntent { actionType = type, value = value };
}
