// Plain stand-in for the ad SDK (Fyber, GBNHZinit, GBNHZshow): no ad is ever fetched or shown.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Fyber
{
    // The SDK's namespace: src/ only names it in a using directive.
    internal static class Sdk
    {
    }
}

public static class GBNHZinit
{
    // The id under which LANRIDORCloud finds the balance sheets (<output>/Balance/*.csv).
    public static readonly string CloudBalanceId = "Balance";

    public static readonly List<Action<bool>> Listeners = new List<Action<bool>>();

    // Nothing is downloaded, so the SDK and the cloud data are ready at once.
    public static void AddOnLoadListener(Action<bool> listener)
    {
        Listeners.Add(listener);
        listener(true);
    }

    public static void RemoveOnLoadListener(Action<bool> listener)
    {
        Listeners.Remove(listener);
    }

    // The remote-config value for name, from ads-settings.txt beside the build (lines name=value); 0 for a name it lacks.
    public static float GetDelay(string name)
    {
        foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "ads-settings.txt")))
        {
            int eq = line.IndexOf('=');
            if (eq > 0 && !line.StartsWith("#") && line.Substring(0, eq).Trim() == name)
            {
                return float.Parse(line.Substring(eq + 1), NumberStyles.Float, CultureInfo.InvariantCulture);
            }
        }
        return 0f;
    }

    internal static void Reset()
    {
        Listeners.Clear();
    }
}

public static class GBNHZshow
{
    // One entry per call, e.g. "show pause", "start interval interval".
    public static readonly List<string> Records = new List<string>();

    public static void Show(string placement)
    {
        Record("show " + placement);
    }

    public static void StartInterval(string name)
    {
        Record("start interval " + name);
    }

    public static void StopInterval(string name)
    {
        Record("stop interval " + name);
    }

    private static void Record(string entry)
    {
        Records.Add(entry);
        Console.WriteLine("ad: " + entry);
    }

    internal static void Reset()
    {
        Records.Clear();
    }
}
