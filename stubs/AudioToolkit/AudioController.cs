// Stand-in for the Audio Toolkit's AudioController, AudioCategory and AudioItem: plays nothing, but keeps the
// categories and items and hands out an AudioObject for each item played, which keeps its play time.
using System.Collections.Generic;
using UnityEngine;

public class AudioItem
{
    public string Name;
    public AudioClip Clip;
}

public class AudioCategory
{
    public string Name;
    public AudioItem[] AudioItems = new AudioItem[0];
}

public class AudioController : SingletonMonoBehaviour<AudioController>
{
    // The category the game names (GetCategory("Music")); its items come from AddToCategory here.
    public AudioCategory[] AudioCategories = new AudioCategory[] { new AudioCategory { Name = "Music" } };

    private AudioObject currentMusic;

    private AudioItem FindItem(string audioID)
    {
        foreach (AudioCategory category in AudioCategories)
        {
            foreach (AudioItem item in category.AudioItems)
            {
                if (item.Name == audioID) return item;
            }
        }
        return null;
    }

    private AudioObject PlayItem(string audioID)
    {
        // An unknown id plays nothing, as in the toolkit.
        AudioItem item = FindItem(audioID);
        if (item == null) return null;
        GameObject go = new GameObject("AudioObject " + audioID);
        go.transform.parent = transform;
        AudioObject audioObject = go.AddComponent<AudioObject>();
        audioObject.Begin(item);
        return audioObject;
    }

    public static AudioObject Play(string audioID)
    {
        return Instance.PlayItem(audioID);
    }

    public static bool Stop(string audioID)
    {
        bool stopped = false;
        foreach (AudioObject audioObject in Instance.GetComponentsInChildren<AudioObject>())
        {
            if (audioObject.audioID == audioID)
            {
                audioObject.Stop();
                stopped = true;
            }
        }
        return stopped;
    }

    public static AudioObject PlayMusic(string audioID)
    {
        AudioController controller = Instance;
        if (controller.currentMusic != null) controller.currentMusic.Stop();
        controller.currentMusic = controller.PlayItem(audioID);
        return controller.currentMusic;
    }

    public static bool StopMusic()
    {
        return StopMusic(0f);
    }

    public static bool StopMusic(float fadeOut)
    {
        AudioController controller = Instance;
        if (controller.currentMusic == null) return false;
        if (fadeOut > 0f) controller.currentMusic.FadeOut(fadeOut);
        else controller.currentMusic.Stop();
        controller.currentMusic = null;
        return true;
    }

    public static AudioCategory GetCategory(string name)
    {
        foreach (AudioCategory category in Instance.AudioCategories)
        {
            if (category.Name == name) return category;
        }
        return null;
    }

    public static AudioItem AddToCategory(AudioCategory category, AudioClip audioClip, string audioID)
    {
        AudioItem item = new AudioItem { Name = audioID, Clip = audioClip };
        List<AudioItem> items = new List<AudioItem>(category.AudioItems);
        items.Add(item);
        category.AudioItems = items.ToArray();
        return item;
    }

    public static bool RemoveAudioItem(string audioID)
    {
        foreach (AudioCategory category in Instance.AudioCategories)
        {
            List<AudioItem> items = new List<AudioItem>(category.AudioItems);
            if (items.RemoveAll(i => i.Name == audioID) > 0)
            {
                category.AudioItems = items.ToArray();
                return true;
            }
        }
        return false;
    }
}
