// Stand-in for the Play store expansion-file downloader: the expansion folder is obb/ under the data folder and starts
// empty; FetchOBB stands for the store's download by writing a blank main expansion file there.
using System;
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
    const string MainFileName = "main.1.obb";

    public static bool RunningOnAndroid()
    {
        return Application.platform == RuntimePlatform.Android;
    }

    /// <summary>The expansion folder (with a trailing separator, as the game cuts the file name off after it).</summary>
    public static string GetExpansionFilePath()
    {
        string folder = Path.Combine(Path.GetFullPath(Application.persistentDataPath), "obb") + Path.DirectorySeparatorChar;
        Directory.CreateDirectory(folder);
        return folder;
    }

    /// <summary>The main expansion file's path, or null while there is none.</summary>
    public static string GetMainOBBPath(string expansionFilePath)
    {
        if (expansionFilePath == null)
        {
            return null;
        }
        string path = Path.Combine(expansionFilePath, MainFileName);
        return File.Exists(path) ? path : null;
    }

    public static void FetchOBB()
    {
        string path = Path.Combine(GetExpansionFilePath(), MainFileName);
        File.WriteAllBytes(path, new byte[0]);
        Console.WriteLine("store: downloaded " + MainFileName);
    }
}
