/*
 * Finds music as .ogg files one folder level below a music root and loads them by file name into
 * the clips table. There are three ways to load: load hands each file to audioHelper through a
 * one-frame-delayed coroutine and adds the count to pinAPI.audioFilesToLoad; load_OGGX loads from
 * Unity Resources at once; load_all_music first shows a count and then lets
 * LoadAudio_OGG_Coroutine load one clip per frame, counting down on screen and finally increasing
 * pinAPI.audioLoadProgress.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;
using UnityEngine;

public static class audioMusicFiles
{
    /// <summary>
    /// Keys are file names without extension, so two folders holding a clip with the same name
    /// leave only the clip that loaded last.
    /// </summary>
    public static Hashtable clips = new Hashtable();
    public static List<string> directoryNames;
    public static int totalMusicFiles;
    public static pinballController game;
    public static int fileNameCount;

    public static bool music_exists(string k)
    {
        return (clips.ContainsKey(k));
    }

    public static void load()
    {
        string path;
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            path = "/game/code/assets/sound/music/";
        }
        else
        {
            path = "C:/GameEngine_Pinball_TCM/assets/sound/music/";
        }
        // Only subfolders are scanned; files placed directly in the music root are ignored.
        directoryNames = new List<string>(Directory.GetDirectories(path));

        int totalMusicFiles = 0;
        for (int i = 0; i < directoryNames.Count; i++)
        {
            List<string> fileNames = new List<string>(Directory.GetFiles(Path.GetFullPath(directoryNames[i])));
            for (int j = 0; j < fileNames.Count; j++)
            {
                // This is a substring test, not an extension test: "a.ogg.meta" is skipped because
                // it contains ".meta", but any name containing ".ogg" passes.
                if (
                    Path.GetFileName(fileNames[j]).Contains(".ogg")
                    && !Path.GetFileName(fileNames[j]).Contains(".meta")
                    && !Path.GetFileName(fileNames[j]).Contains(".xml")
                )
                {
                    totalMusicFiles += 1;
                    // Each file gets its own coroutine, so the loads start on later frames instead
                    // of blocking this call.
                    CoroutineController.Start(co_load(Path.GetFileNameWithoutExtension(fileNames[j]), fileNames[j], audioHelper.typeMusic));
                }
            }
        }
        Debug.Log("____________________________________Music directories: "
            + directoryNames.Count + "    Music files: " + totalMusicFiles);
        pinAPI.audioFilesToLoad += totalMusicFiles;
    }

    public static IEnumerator co_load(string key, string filename, int type)
    {
        // Waits one frame before the load, so load returns before any file is read.
        yield return null;
        audioHelper.LoadAudio_ogg(key, filename, type);
    }

    public static void load_OGGX()
    {
        string assetLocation = "music";
        string[] subDirectories = Directory.GetDirectories(Application.dataPath + "/Resources/" + assetLocation, "*", SearchOption.TopDirectoryOnly);

        int count = 0;
        foreach (string subDirectory in subDirectories)
        {
            string[] fileNames = Directory.GetFiles(subDirectory, "*.ogg", SearchOption.TopDirectoryOnly);
            foreach (string filePath in fileNames)
            {
                // Resources.Load takes a path relative to the Resources folder without an
                // extension, for example "music/<folder>/<clip>".
                string clipName = Path.GetFileNameWithoutExtension(filePath);

                // Load the AudioClip
                AudioClip clip = Resources.Load<AudioClip>(assetLocation + "/" + Path.GetFileName(subDirectory) + "/" + clipName);

                if (clip != null)
                {
                    clips[clipName] = clip;
                    Debug.Log("Loaded OGG: " + clipName);
                    count += 1;
                }
                else
                {
                    Debug.LogError("Failed to load audio clip: " + clipName);
                }
            }
        }

        Debug.Log("Loaded " + count + " audio clips from the 'music' folder.");
    }

    public static void load_all_music(pinballController gameIt)
    {
        game = gameIt;

        string assetLocation = "music";
        string[] subDirectories = Directory.GetDirectories(Application.dataPath + "/Resources/" + assetLocation, "*", SearchOption.TopDirectoryOnly);
        int activityCounter = subDirectories.Length;

        foreach (string subDirectory in subDirectories)
        {
            string[] fileNames = Directory.GetFiles(subDirectory, "*.ogg", SearchOption.TopDirectoryOnly);
            // The total is added to the static counter, which LoadAudio_OGG_Coroutine then counts
            // down.
            fileNameCount += fileNames.Length;
        }

        // update the count based on the initial directory list
        game.display.update_text("music_count", fileNameCount.ToString());

        Debug.Log("------------------------------| Music directories: " + activityCounter + " | Music files: " + fileNameCount);

        // The count is on screen before any clip loads; the coroutine rescans the same folders to
        // do the loading.
        CoroutineController.Start(LoadAudio_OGG_Coroutine());
    }

    public static IEnumerator LoadAudio_OGG_Coroutine()
    {
        string assetLocation = "music";

        string[] subDirectories = Directory.GetDirectories(Application.dataPath + "/Resources/" + assetLocation, "*", SearchOption.TopDirectoryOnly);

        foreach (string subDirectory in subDirectories)
        {
            string[] fileNames = Directory.GetFiles(subDirectory, "*.ogg", SearchOption.TopDirectoryOnly);
            foreach (string filePath in fileNames)
            {
                string clipName = Path.GetFileNameWithoutExtension(filePath);

                // Load the AudioClip
                AudioClip clip = Resources.Load<AudioClip>(assetLocation + "/" + Path.GetFileName(subDirectory) + "/" + clipName);

                if (clip != null)
                {
                    clips[clipName] = clip;
                    fileNameCount -= 1;
                    game.display.update_text("music_count", fileNameCount.ToString());
                    // Yields one frame per loaded clip, so loading is spread across frames and the
                    // display can update between clips.
                    yield return null;
                }
                else
                {
                    // A failed clip does not lower fileNameCount, so the on-screen count stays
                    // above zero.
                    Debug.LogError("Failed to load music clip: " + clipName);
                }
            }
        }
        Debug.Log("MUSIC FILES - loaded");
        // This runs once, after every folder has been scanned, whether or not every clip loaded.
        pinAPI.audioLoadProgress += 1;
    }
}
