// The program that does Unity's part for the scripts of src/: it builds the scenes (Scenes.cs),
// runs the frames and turns the commands typed on standard input into the player's input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Host
{
    static List<GameObject> hovered = new List<GameObject>();
    static GameObject held;

    public static void Main()
    {
        Start();
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null) Run(line);
    }

    public static void Start()
    {
        hovered.Clear();
        held = null;
        Engine.quit = false;
        Input.held.Clear();
        Scenes.Register();
        Engine.Load("MainMenu");
        Step(null);
    }

    public static void Run(string line)
    {
        var a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0) return;
        try
        {
            if (a[0] == "look") { Look(); return; }
            if (a[0] == "quit") { Engine.quit = true; return; }
            Release();
            switch (a[0])
            {
                case "wait": Frames(Number(a[1])); break;
                case "key": Key(a[1], 0); break;
                case "hold": Key(a[1], Number(a[2])); break;
                case "click": Act(a, 2, Click); break;
                case "hover": Act(a, 2, g => Step(() => Hover(g))); break;
                case "drag": Act(a, 4, g => Drag(g, new Vector2(Number(a[^2]), Number(a[^1])))); break;
                case "slide": Act(a, 3, g => Slide(g, Number(a[^1]))); break;
                default: Console.WriteLine("Unknown command: " + a[0]); break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
        {
            Console.WriteLine("Usage: click NAME [N] | hover NAME [N] | drag NAME [N] X Y | slide NAME VALUE | key KEY | hold KEY SECONDS | wait SECONDS | look | quit");
        }
    }

    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    // Finds the Nth visible object of the name given in a[1]; N is the argument after the name
    // when the command has more than its plain count of arguments.
    static void Act(string[] a, int plain, Action<GameObject> action)
    {
        int n = a.Length > plain ? int.Parse(a[2]) : 1;
        var target = Hierarchy().Where(g => g.name == a[1] && Visible(g)).Skip(n - 1).FirstOrDefault();
        if (target == null) Console.WriteLine("Nothing visible is named " + a[1] + (n > 1 ? " [" + n + "]" : ""));
        else action(target);
    }

    // One frame with the given input; afterwards the pointer leaves what has been hidden or has
    // moved from under it.
    static void Step(Action input)
    {
        Engine.Frame(() =>
        {
            input?.Invoke();
            if (hovered.Count > 0 && !(Visible(hovered[0]) && Under(hovered[0]))) Hover(null);
        });
        Input.pressed.Clear();
        Input.mouseDown = false;
    }

    static void Frames(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds * 60) && !Engine.quit; i++) Step(null);
    }

    static void Key(string name, float seconds)
    {
        if (!Enum.TryParse(name, out KeyCode key)) { Console.WriteLine("Unknown key: " + name); return; }
        Input.held.Add(key);
        Input.pressed.Add(key);
        Step(null);
        Frames(seconds);
        Input.held.Remove(key);
    }

    static PointerEventData Data() => new PointerEventData { position = Input.pointer };

    // Calls the handlers of type T on one object.
    static bool Send<T>(GameObject g, Action<T> call)
    {
        var handlers = g.components.OfType<T>().Where(h => ((Behaviour)(object)h).isActiveAndEnabled).ToList();
        handlers.ForEach(h => Engine.Try(() => call(h)));
        return handlers.Count > 0;
    }

    // Calls the handlers of the first object, from g up its parents, that has any.
    static void Bubble<T>(GameObject g, Action<T> call)
    {
        for (var t = g.transform; t != null && !Send(t.gameObject, call); t = t.parent) { }
    }

    // Moves the pointer onto g (a little off its centre) or off everything: exit for the objects it
    // left, enter for the ones it is now over, g and its parents.
    static void Hover(GameObject g)
    {
        var now = new List<GameObject>();
        for (var t = g?.transform; t != null; t = t.parent) now.Add(t.gameObject);
        if (g != null) Input.pointer = (Vector2)g.transform.position + new Vector2(15, 15);
        foreach (var left in hovered.Except(now).ToList()) Send<IPointerExitHandler>(left, h => h.OnPointerExit(Data()));
        foreach (var entered in now.Except(hovered).ToList()) Send<IPointerEnterHandler>(entered, h => h.OnPointerEnter(Data()));
        hovered = now;
    }

    static void Press(GameObject g)
    {
        Hover(g);
        Input.mouseDown = true;
        Bubble<IPointerDownHandler>(g, h => h.OnPointerDown(Data()));
    }

    static void Click(GameObject g)
    {
        Step(() => Press(g));
        Step(() =>
        {
            Bubble<IPointerUpHandler>(g, h => h.OnPointerUp(Data()));
            if (Visible(g)) Bubble<IPointerClickHandler>(g, h => h.OnPointerClick(Data()));
        });
    }

    // Presses g, moves the pointer to the point over a third of a second, then lets go.
    static void Drag(GameObject g, Vector2 to)
    {
        Step(() => Press(g));
        Vector2 from = Input.pointer;
        for (int i = 1; i <= 20; i++)
        {
            var data = new PointerEventData { position = from + (to - from) * (i / 20f) };
            data.delta = data.position - (Vector2)Input.pointer;
            Step(() =>
            {
                Input.pointer = data.position;
                if (i == 1) Bubble<IBeginDragHandler>(g, h => h.OnBeginDrag(data));
                Bubble<IDragHandler>(g, h => h.OnDrag(data));
            });
        }
        Step(() =>
        {
            Bubble<IPointerUpHandler>(g, h => h.OnPointerUp(Data()));
            Bubble<IEndDragHandler>(g, h => h.OnEndDrag(Data()));
        });
    }

    // Presses a slider and moves it to the value; it stays held until the next command that runs time.
    static void Slide(GameObject g, float value)
    {
        Step(() =>
        {
            Press(g);
            g.GetComponent<Slider>().value = value;
        });
        held = g;
    }

    static void Release()
    {
        if (held == null) return;
        var g = held;
        held = null;
        Step(() => Bubble<IPointerUpHandler>(g, h => h.OnPointerUp(Data())));
    }

    static bool Under(GameObject g)
    {
        var offset = (Vector2)Input.pointer - (Vector2)g.transform.position;
        var size = ((RectTransform)g.transform).sizeDelta;
        return Math.Abs(offset.x) <= size.x / 2 && Math.Abs(offset.y) <= size.y / 2;
    }

    internal static IEnumerable<GameObject> Hierarchy() => Engine.roots.ToList().SelectMany(Below);

    static IEnumerable<GameObject> Below(Transform t) => t.children.ToList().SelectMany(Below).Prepend(t.gameObject);

    // Inactive objects, objects off the screen and all under a disabled Canvas are hidden; a disabled
    // Graphic hides its object.
    internal static bool Visible(GameObject g)
    {
        var p = g.transform.position;
        var size = ((RectTransform)g.transform).sizeDelta;
        if (!g.activeInHierarchy || Math.Abs(p.x - Screen.width / 2) > (Screen.width + size.x) / 2
            || Math.Abs(p.y - Screen.height / 2) > (Screen.height + size.y) / 2) return false;
        for (var t = g.transform; t != null; t = t.parent)
            if (t.GetComponent<Canvas>() is Canvas c && !c.enabled) return false;
        var graphics = g.components.OfType<Graphic>().ToList();
        return graphics.Count == 0 || graphics.Any(x => x.enabled);
    }

    // One line for each visible object that shows text or a value, or takes pointer events, with
    // the picture a raw image shows.
    static void Look()
    {
        foreach (var g in Hierarchy().Where(Visible))
        {
            var text = g.GetComponent<TextMeshProUGUI>()?.text;
            var slider = g.GetComponent<Slider>();
            bool handles = g.components.Any(c => c is IEventSystemHandler && ((Behaviour)c).enabled);
            var texture = g.GetComponent<RawImage>()?.texture;
            if (!handles && slider == null && string.IsNullOrEmpty(text)) continue;
            var p = g.transform.position;
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} @{1:0},{2:0}", g.name, p.x, p.y)
                + (slider != null ? string.Format(CultureInfo.InvariantCulture, " [{0:0.##}]", slider.value) : "")
                + (texture != null ? " <" + texture.name + ">" : "")
                + (string.IsNullOrEmpty(text) ? "" : ": " + text));
        }
    }
}
