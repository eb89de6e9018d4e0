// Example host program: one player's session, typed commands turned into taps, drags, key presses and frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Controllers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Session
{
    private const int StickFinger = 10;
    private const int LookFinger = 1;
    private static readonly CultureInfo Plain = CultureInfo.InvariantCulture;

    private Joystick heldStick;
    private Touch stickTouch;

    public Session()
    {
        StartOutput = Capture(() =>
        {
            Host.Reset();
            Scenes.Register();
            Host.LoadScene("Menu");
            Host.Frame();
        });
    }

    // What the game printed while the Menu scene loaded and ran its first frame.
    public string StartOutput { get; }

    // Runs one command; returns a line saying what it did, then what the game printed meanwhile.
    public string Execute(string line)
    {
        string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return "";
        }
        string said = null;
        string printed = Capture(() =>
        {
            try
            {
                said = Run(words);
            }
            catch (FormatException)
            {
                said = "not a number in: " + line;
            }
        });
        return said + "\n" + printed;
    }

    private string Run(string[] w)
    {
        string arg = w.Length > 1 ? w[1] : "";
        switch (w[0] + "/" + (w.Length - 1))
        {
            case "press/1":
                Button button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == arg && b.enabled && b.interactable);
                if (button == null)
                {
                    return "no active button " + arg;
                }
                button.onClick.Invoke();
                return "pressed " + arg;
            case "hold/1":
            case "release/1":
                HoldButton hold = UnityEngine.Object.FindObjectsOfType<HoldButton>().FirstOrDefault(b => b.name == arg && b.enabled);
                if (hold == null)
                {
                    return "no active hold button " + arg;
                }
                (w[0] == "hold" ? hold.down : hold.up).Invoke();
                return (w[0] == "hold" ? "holding " : "released ") + arg;
            case "move/2":
                return Move(Number(w[1]), Number(w[2]));
            case "look/2":
                var drag = new Vector2(Number(w[1]), Number(w[2]));
                var touch = new Touch { fingerId = LookFinger, position = new Vector2(1400f, 500f), deltaPosition = drag, phase = TouchPhase.Moved };
                Input.SetTouches(Touches(touch));
                Host.Frame();
                Input.SetTouches(Touches());
                return "dragged " + w[1] + " " + w[2] + " for one frame";
            case "key/1":
                if (!Enum.TryParse(arg, out KeyCode key))
                {
                    return "no key " + arg;
                }
                Input.PressKey(key);
                Host.Frame();
                return "pressed key " + key;
            case "spawn/3":
                if (!Scenes.Prefabs.TryGetValue(arg, out GameObject prefab))
                {
                    return "no prefab " + arg + " (prefabs: " + string.Join(", ", Scenes.Prefabs.Keys) + ")";
                }
                GameObject made = UnityEngine.Object.Instantiate(prefab, new Vector3(Number(w[2]), 0f, Number(w[3])), Quaternion.identity);
                return "spawned " + made.name + " at " + At(made.transform.position);
            case "wait/1":
                Host.Run(Number(arg));
                return "waited " + arg + " s";
            case "status/0":
                return Status();
            default:
                return "unknown command: " + string.Join(" ", w);
        }
    }

    // Drags the stick's pointer (over the UI) to centre + (x, y) * movementRange and keeps it there; (0, 0) lets go.
    private string Move(float x, float y)
    {
        Joystick stick = UnityEngine.Object.FindObjectOfType<Joystick>();
        if (heldStick != null && heldStick != stick)
        {
            heldStick = null;
        }
        if (stick == null)
        {
            return "no joystick";
        }
        float range = (float)Scenes.Get(stick, "movementRange");
        var data = new PointerEventData(EventSystem.current) { pointerId = StickFinger };
        data.position = new Vector2(stick.transform.position.x + x * range, stick.transform.position.y + y * range);
        if (x == 0f && y == 0f)
        {
            if (heldStick != null)
            {
                stick.OnPointerUp(data);
                heldStick = null;
                EventSystem.SetPointerOverUI(StickFinger, false);
                Input.SetTouches(Touches());
            }
            return "let go of the stick";
        }
        EventSystem.SetPointerOverUI(StickFinger, true);
        stickTouch = new Touch { fingerId = StickFinger, position = data.position, phase = TouchPhase.Moved };
        if (heldStick == null)
        {
            stick.OnPointerDown(data);
            heldStick = stick;
        }
        else
        {
            stick.OnDrag(data);
        }
        Input.SetTouches(Touches());
        return "holding the stick at " + x.ToString(Plain) + " " + y.ToString(Plain);
    }

    private Touch[] Touches(params Touch[] more)
    {
        return heldStick != null ? new[] { stickTouch }.Concat(more).ToArray() : more;
    }

    private static string Status()
    {
        var lines = new List<string>();
        IEnumerable<Text> texts = UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.enabled);
        IEnumerable<Image> bars = UnityEngine.Object.FindObjectsOfType<Image>().Where(i => i.enabled);
        IEnumerable<string> names = UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.name);
        lines.Add("texts: " + string.Join(" | ", texts.Select(t => t.name + "=" + t.text)));
        lines.Add("bars: " + string.Join(" | ", bars.Select(i => i.name + "=" + i.fillAmount.ToString("0.00", Plain))));
        lines.Add("panels: " + string.Join(" ", names.Where(n => n.EndsWith("Panel") || n.EndsWith("Window"))));
        PlayerController hero = PlayerController.instance;
        if (hero != null)
        {
            lines.Add("hero: " + hero.CurrentState + " at " + At(hero.transform.position) + " health " + Whole(hero.Health) + "/" + hero.HealthMax + " shield "
                + Whole(hero.Shield) + "/" + hero.ShieldMax + " energy " + Whole(hero.Energy) + "/" + hero.EnergyMax + (hero.IsDead ? " dead" : " alive"));
        }
        foreach (Bot bot in UnityEngine.Object.FindObjectsOfType<Bot>())
        {
            lines.Add("bot " + bot.name + " at " + At(bot.transform.position) + (bot.IsDead ? " dead" : " alive"));
        }
        return string.Join("\n", lines);
    }

    private static string At(Vector3 p)
    {
        return string.Format(Plain, "({0:0.0}, {1:0.0}, {2:0.0})", p.x, p.y, p.z);
    }

    private static string Whole(float value)
    {
        return Math.Round(value).ToString(Plain);
    }

    private static float Number(string text)
    {
        return float.Parse(text, Plain);
    }

    private static string Capture(Action action)
    {
        TextWriter old = Console.Out;
        var printed = new StringWriter();
        Console.SetOut(printed);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(old);
        }
        return printed.ToString();
    }
}
