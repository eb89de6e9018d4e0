// Plain stand-in for the Flurry analytics SDK: events are kept in a list and sent nowhere.
using System.Collections.Generic;

public class LANRIDORFlurry
{
    public static LANRIDORFlurry Instance { get; } = new LANRIDORFlurry();

    // One entry per event, its parts joined with ", " (e.g. "Upgrade, Health, 0").
    public readonly List<string> Events = new List<string>();

    public void pSetEventStr(string name)
    {
        Events.Add(name);
    }

    public void pSetEventKeyVal(string key, string value)
    {
        Events.Add(key + ", " + value);
    }

    public void pSetEventNameKeyVal(string name, string key, string value)
    {
        Events.Add(name + ", " + key + ", " + value);
    }

    internal static void Reset()
    {
        Instance.Events.Clear();
    }
}
