// Stand-in for the NGUI widget kit, written from the calls of the scripts in src/. Not the maker's
// code. Nothing is drawn: widgets keep their state for the scripts and the host to read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
}

public class UIButton : MonoBehaviour
{
}

public class UILabel : MonoBehaviour
{
    public string text = string.Empty;
}

public class UIInput : MonoBehaviour
{
    public UILabel label;
}

public class UIGrid : MonoBehaviour
{
    public float cellHeight = 40f;

    public List<Transform> GetChildList()
    {
        return transform.Cast<Transform>().ToList();
    }

    /// <summary>One row a child, in order, from the top.</summary>
    public void Reposition()
    {
        List<Transform> children = GetChildList();
        for (int i = 0; i < children.Count; i++)
            children[i].position = new Vector3(0f, -i * cellHeight, 0f);
    }
}

public class UIToggle : MonoBehaviour
{
    public static UIToggle current;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    bool state;

    public bool value
    {
        get { return state; }
        set
        {
            state = value;
            UIToggle previous = current;
            current = this;
            EventDelegate.Execute(onChange);
            current = previous;
        }
    }
}

public class EventDelegate
{
    public delegate void Callback();

    Callback callback;

    public static void Add(List<EventDelegate> list, Callback callback)
    {
        list.Add(new EventDelegate { callback = callback });
    }

    public static void Execute(List<EventDelegate> list)
    {
        foreach (EventDelegate d in list.ToArray())
            d.callback();
    }
}

/// <summary>Moves its factor by deltaTime / duration towards the end (forward) or the start (reverse).</summary>
public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public float tweenFactor;
    int direction;

    public void PlayForward() { direction = 1; }
    public void PlayReverse() { direction = -1; }

    public void ResetToBeginning()
    {
        tweenFactor = 0f;
        OnUpdate(tweenFactor);
    }

    void Update()
    {
        if (direction == 0) return;
        tweenFactor = Math.Clamp(tweenFactor + direction * Time.deltaTime / duration, 0f, 1f);
        OnUpdate(tweenFactor);
    }

    protected abstract void OnUpdate(float factor);
}

public class TweenAlpha : UITweener
{
    public float from = 0f, to = 1f;
    public float value;

    protected override void OnUpdate(float factor) { value = from + (to - from) * factor; }
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;

    protected override void OnUpdate(float factor)
    {
        transform.position = new Vector3(from.x + (to.x - from.x) * factor, from.y + (to.y - from.y) * factor, from.z + (to.z - from.z) * factor);
    }
}

/// <summary>English texts from Localization.csv beside the program: a KEY,English header, then one key a line.</summary>
public static class Localization
{
    static Dictionary<string, string> english;

    public static string Get(string key)
    {
        if (english == null)
            english = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Localization.csv")).Skip(1)
                .Select(l => l.Split(new[] { ',' }, 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]);
        string text;
        return english.TryGetValue(key, out text) ? text : key;
    }
}

/// <summary>There is no audio device: a played sound is logged.</summary>
public static class NGUITools
{
    public static void PlaySound(AudioClip clip)
    {
        if (clip)
            Debug.Log("Sound: " + clip.name);
    }
}
