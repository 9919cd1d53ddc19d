// Stand-in for the Prime31 Etcetera Android plug-in: the gallery is a folder under the data folder, the web view prints its URL.
using System;
using System.IO;
using UnityEngine;

namespace Prime31
{
    public static class EtceteraAndroid
    {
        /// <summary>Copies the image into Gallery/TITLE/ under persistentDataPath.</summary>
        public static void saveImageToGallery(string pathToPhoto, string title)
        {
            string folder = Path.Combine(Application.persistentDataPath, "Gallery", title);
            Directory.CreateDirectory(folder);
            string target = Path.Combine(folder, Path.GetFileName(pathToPhoto));
            File.Copy(pathToPhoto, target, true);
            Console.WriteLine("gallery: saved " + target);
        }

        public static void showCustomWebView(string url, bool disableTitle, bool disableBackButton)
        {
            Console.WriteLine("web view: " + url);
        }
    }
}
