// Stand-in for the 2D Toolkit sprite animator. The animation data is art and is not in the project: a library
// answers any clip name with a blank clip (no frames), and a blank clip completes on the next frame.
using System;
using UnityEngine;

public class tk2dSpriteAnimationClip
{
    public string name = "";
}

/// <summary>A library of clips; a name it lacks is added as a blank clip.</summary>
public class tk2dSpriteAnimation : UnityEngine.Object
{
    public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

    public tk2dSpriteAnimationClip GetClipByName(string clipName)
    {
        tk2dSpriteAnimationClip clip = Array.Find(clips, c => c.name == clipName);
        if (clip == null)
        {
            clip = new tk2dSpriteAnimationClip { name = clipName };
            Array.Resize(ref clips, clips.Length + 1);
            clips[clips.Length - 1] = clip;
        }
        return clip;
    }
}

public class tk2dSpriteAnimator : MonoBehaviour
{
    tk2dSpriteAnimation library;
    public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;
    /// <summary>Raised by a frame that carries an event; blank clips have no frames, so it stays silent.</summary>
    public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int> AnimationEventTriggered;

    tk2dSpriteAnimationClip clip;
    bool playing;
    int startFrame;

    public tk2dSpriteAnimation Library
    {
        get { return library ?? (library = new tk2dSpriteAnimation { name = name }); }
        set { library = value; }
    }

    public tk2dSpriteAnimationClip GetClipByName(string clipName)
    {
        return Library.GetClipByName(clipName);
    }

    /// <summary>Plays the last clip again, or the library's first (default) clip.</summary>
    public void Play()
    {
        Play(clip ?? (Library.clips.Length > 0 ? Library.clips[0] : GetClipByName("")));
    }

    public void Play(string clipName)
    {
        Play(GetClipByName(clipName));
    }

    public void Play(tk2dSpriteAnimationClip newClip)
    {
        clip = newClip;
        playing = true;
        startFrame = Time.frameCount;
    }

    /// <summary>Plays from a time into the clip at the given fps (a blank clip has no length, so both go unused).</summary>
    public void Play(tk2dSpriteAnimationClip newClip, float clipStartTime, float overrideFps)
    {
        Play(newClip);
    }

    public void PlayFromFrame(int frame)
    {
        Play();
    }

    public void PlayFromFrame(string clipName, int frame)
    {
        Play(clipName);
    }

    public void Stop()
    {
        playing = false;
    }

    public bool IsPlaying(string clipName)
    {
        return playing && clip.name == clipName;
    }

    /// <summary>A blank clip runs out on the frame after it started.</summary>
    void Update()
    {
        if (playing && Time.frameCount > startFrame)
        {
            playing = false;
            AnimationCompleted?.Invoke(this, clip);
        }
    }
}
