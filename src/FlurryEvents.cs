/*
 * Sends analytics events to LANRIDORFlurry and echoes each one to the Unity console as green bold
 * rich text. Instance searches the scene for a FlurryEvents the first time it is read and caches
 * the result, returning null if none exists.
 */
using UnityEngine;

public class FlurryEvents : MonoBehaviour
{
    private static FlurryEvents instance;
    public static FlurryEvents Instance
    {
        get
        {
            // Unity's overloaded null check also treats a destroyed instance as null, so a new
            // search runs after a scene change.
            if (instance == null)
            {
                instance = FindObjectOfType<FlurryEvents>();
            }
            return instance;
        }
    }
    public void StringEvent(string s)
    {

        LANRIDORFlurry.Instance.pSetEventStr(s);
        Debug.Log("<color=green><b>Flurry event:</b> " + s + "</color>");
    }
    public void StringKeyEvent(string key, string val)
    {
        LANRIDORFlurry.Instance.pSetEventKeyVal(key, val);
        Debug.Log("<color=green><b>Flurry event:</b> " + key+", "+val + "</color>");
    }

    public void StringKeyValueEvent(string s, string key, string val)
    {

        LANRIDORFlurry.Instance.pSetEventNameKeyVal(s, key, val);
        Debug.Log("<color=green><b>Flurry event:</b> " + s + ", " + key + ", " + val + "</color>");
    }
}
