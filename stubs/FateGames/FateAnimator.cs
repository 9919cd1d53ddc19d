// Stand-in for the FateGames JSON sprite animator: plays named sequences in simulated time (no drawing) and raises
// its completion and trigger events. jsonText holds the sequences in this form (times in seconds):
//   { "default": "Idle",
//     "sequences": [ { "name": "Idle", "duration": 1.5, "loop": "Loop",
//                      "triggers": [ { "name": "Shine", "time": 0.5 } ] } ] }
// "default" (the sequence shown before any play; else the first one), "loop" ("Once" or "Loop"; Once if left out;
// the loop type Play(name) uses) and "triggers" may be left out. A null jsonText is a blank one named after the animated
// object (the art it stands for). A blank jsonText answers any sequence name
// with an empty sequence (duration 0), so a Once play of it completes on the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

public enum FateLoopType
{
    Once,
    Loop
}

public class FateTriggerData
{
    public string name = "";
    public float time;
}

public class FateSequenceData
{
    public string name = "";
    public float duration;
    public FateLoopType loopType;
    public List<FateTriggerData> triggers = new List<FateTriggerData>();
}

/// <summary>The sequences by name. A blank animation file answers any name with a new empty sequence.</summary>
public class FateSequenceMap : Dictionary<string, FateSequenceData>
{
    internal bool blank;
    internal string source = "";

    public new FateSequenceData this[string name]
    {
        get
        {
            if (TryGetValue(name, out FateSequenceData found))
            {
                return found;
            }
            FateSequenceData empty = new FateSequenceData { name = name };
            if (blank)
            {
                Add(name, empty);
            }
            else
            {
                Debug.LogWarning("FateAnimator: no sequence \"" + name + "\" in " + source);
            }
            return empty;
        }
    }
}

public class FateAnimator : MonoBehaviour
{
    TextAsset json;
    FateSequenceMap sequences;
    TextAsset loadedFrom;
    string defaultName;
    FateSequenceData current;
    bool playing;
    int playCount;

    public float currentSequenceTime;
    public FateLoopType currentLoopType;
    public float timeScale = 1f;
    public bool visible = true;
    public bool tint;
    public Color tintColor = Color.white;
    public float tintPercent = 1f;

    // Not copied by Instantiate (readonly), as the engine copies no subscribers and no runtime tables.
    readonly List<Action<FateAnimator, FateSequenceData>> completed = new List<Action<FateAnimator, FateSequenceData>>();
    readonly List<Action<FateAnimator, FateSequenceData, FateTriggerData>> triggered = new List<Action<FateAnimator, FateSequenceData, FateTriggerData>>();
    readonly Dictionary<string, bool> layerTint = new Dictionary<string, bool>();
    readonly Dictionary<string, string> forcedSprites = new Dictionary<string, string>();

    public event Action<FateAnimator, FateSequenceData> AnimationCompleted
    {
        add { completed.Add(value); }
        remove { completed.Remove(value); }
    }

    public event Action<FateAnimator, FateSequenceData, FateTriggerData> AnimationEventTriggered
    {
        add { triggered.Add(value); }
        remove { triggered.Remove(value); }
    }

    /// <summary>The animation file; null stands for a blank one. A new file shows its default sequence.</summary>
    public TextAsset jsonText
    {
        get { return json ?? (json = new TextAsset { name = gameObject.artName ?? gameObject.name }); }
        set
        {
            json = value;
            current = null;
        }
    }

    /// <summary>Read from jsonText on first use (Awake at the latest), again if jsonText changes.</summary>
    public FateSequenceMap sequencesByName
    {
        get
        {
            if (sequences == null || loadedFrom != jsonText)
            {
                Load();
            }
            return sequences;
        }
    }

    /// <summary>The sequence playing or last played; the default sequence before any play.</summary>
    public FateSequenceData currentSequence
    {
        get { return current ?? (current = sequencesByName[defaultName]); }
    }

    void Awake()
    {
        if (current == null)
        {
            currentLoopType = currentSequence.loopType;
        }
    }

    void Load()
    {
        loadedFrom = jsonText;
        sequences = new FateSequenceMap { source = loadedFrom.name };
        defaultName = "Default";
        if (string.IsNullOrWhiteSpace(loadedFrom.text))
        {
            sequences.blank = true;
            return;
        }
        JsonElement root = JsonDocument.Parse(loadedFrom.text).RootElement;
        foreach (JsonElement s in root.GetProperty("sequences").EnumerateArray())
        {
            FateSequenceData seq = new FateSequenceData
            {
                name = s.GetProperty("name").GetString(),
                duration = s.TryGetProperty("duration", out JsonElement d) ? d.GetSingle() : 0f,
                loopType = s.TryGetProperty("loop", out JsonElement l) ? Enum.Parse<FateLoopType>(l.GetString(), true) : FateLoopType.Once
            };
            if (s.TryGetProperty("triggers", out JsonElement ts))
            {
                foreach (JsonElement t in ts.EnumerateArray())
                {
                    seq.triggers.Add(new FateTriggerData { name = t.GetProperty("name").GetString(), time = t.GetProperty("time").GetSingle() });
                }
            }
            sequences.TryAdd(seq.name, seq);
            if (sequences.Count == 1)
            {
                defaultName = seq.name;
            }
        }
        if (root.TryGetProperty("default", out JsonElement def))
        {
            defaultName = def.GetString();
        }
    }

    /// <summary>Plays the current sequence again from its start.</summary>
    public void Play()
    {
        Play(currentSequence.name, 0f, currentLoopType);
    }

    /// <summary>Plays the sequence at index in the file's order (the default sequence of a blank file).</summary>
    public void Play(int index)
    {
        Play(sequencesByName.blank ? defaultName : sequencesByName.Keys.ElementAt(index));
    }

    public void Play(string name)
    {
        Play(name, 0f, sequencesByName[name].loopType);
    }

    public void Play(string name, int loopFrame)
    {
        Play(name, (float)loopFrame);
    }

    public void Play(string name, float loopFrame)
    {
        Play(name, loopFrame, sequencesByName[name].loopType);
    }

    public void Play(string name, FateLoopType loopType)
    {
        Play(name, 0f, loopType);
    }

    /// <summary>Starts name at loopFrame seconds. Replaces what was playing, with no completion event.</summary>
    public void Play(string name, float loopFrame, FateLoopType loopType)
    {
        SetSequence(name, loopFrame, false, loopType);
    }

    /// <summary>Shows name at time and holds there (not playing, no event); hold false plays on from there.</summary>
    public void SetSequence(string name, float time = 0f, bool hold = true)
    {
        SetSequence(name, time, hold, sequencesByName[name].loopType);
    }

    /// <summary>A time past the end wraps round for Loop and stops at the end for Once.</summary>
    public void SetSequence(string name, float time, bool hold, FateLoopType loopType)
    {
        current = sequencesByName[name];
        float d = current.duration;
        currentSequenceTime = loopType == FateLoopType.Loop && d > 0f ? ((time % d) + d) % d : Math.Clamp(time, 0f, d);
        currentLoopType = loopType;
        playing = !hold;
        playCount++;
    }

    /// <summary>Stops and goes back to the start of the current sequence; no event.</summary>
    public void Stop()
    {
        playing = false;
        currentSequenceTime = 0f;
        playCount++;
    }

    public void Pause()
    {
        playing = false;
    }

    public void Resume()
    {
        playing = true;
    }

    public bool IsPlaying()
    {
        return playing;
    }

    public void SetLayerShouldTint(string layer, bool shouldTint)
    {
        layerTint[layer] = shouldTint;
    }

    /// <summary>Shows sprite on the named layer in place of the sequence's own frames.</summary>
    public void SetForcedLayerSprite(string layer, string sprite)
    {
        forcedSprites[layer] = sprite;
    }

    public void ClearForcedLayerSprites()
    {
        forcedSprites.Clear();
    }

    void Update()
    {
        if (playing)
        {
            Advance(Time.deltaTime * timeScale);
        }
    }

    /// <summary>Moves the playhead by dt, firing each trigger passed (once per pass) and the completion of a Once
    /// sequence. Stops early when a handler plays, sets or stops a sequence.</summary>
    void Advance(float dt)
    {
        FateSequenceData seq = current ?? currentSequence;
        int count = playCount;
        float from = currentSequenceTime;
        float to = from + dt;
        while (true)
        {
            bool toEnd = to >= seq.duration;
            float end = toEnd ? seq.duration : to;
            currentSequenceTime = end;
            foreach (FateTriggerData t in seq.triggers.ToArray())
            {
                if (t.time >= from && (t.time < end || (toEnd && t.time <= end)))
                {
                    foreach (var handler in triggered.ToArray())
                    {
                        handler(this, seq, t);
                    }
                    if (count != playCount || !playing)
                    {
                        return;
                    }
                }
            }
            if (!toEnd)
            {
                return;
            }
            if (currentLoopType == FateLoopType.Once)
            {
                playing = false;
                foreach (var handler in completed.ToArray())
                {
                    handler(this, seq);
                }
                return;
            }
            if (seq.duration <= 0f)
            {
                currentSequenceTime = 0f;
                return;
            }
            to -= seq.duration;
            from = 0f;
        }
    }
}

public enum FateSpriteColorMode
{
    Inherit,
    OverrideColor
}

/// <summary>One layer of an animator (a child object); OverrideColor shows color instead of the animator's tint.</summary>
public class FateSprite : MonoBehaviour
{
    public FateSpriteColorMode colorMode;
    public Color color = Color.white;
}

namespace FateGames
{
    /// <summary>Keeps the namespace that the game's files name with <c>using</c> (a namespace needs a type to exist in
    /// a compiled library).</summary>
    internal static class NamespaceMarker
    {
    }
}
