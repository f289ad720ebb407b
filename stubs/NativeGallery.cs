// Stand-in for the NativeGallery plugin (the phone's photo gallery): a saved image is written as a file
// under Application.persistentDataPath/Pictures/<album>/<file name>.
using System;
using System.IO;
using UnityEngine;

public static class NativeGallery
{
    public enum Permission { Denied = 0, Granted = 1, ShouldAsk = 2 }

    /// <summary>Called when the save ends: error is null on success, else the reason it failed.</summary>
    public delegate void MediaSaveCallback(string error);

    /// <summary>
    /// Encodes the texture (JPG for a .jpg/.jpeg name, else PNG) and writes it to
    /// persistentDataPath/Pictures/album/fileName, creating the folders. Permission is always granted.
    /// </summary>
    public static Permission SaveImageToGallery(Texture2D texture, string album, string fileName, MediaSaveCallback callback = null)
    {
        string error = null;
        try
        {
            string ext = Path.GetExtension(fileName).ToLowerInvariant();
            byte[] data = ext == ".jpg" || ext == ".jpeg" ? texture.EncodeToJPG() : texture.EncodeToPNG();
            string folder = Path.Combine(Application.persistentDataPath, "Pictures", album);
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, fileName);
            File.WriteAllBytes(path, data);
            Debug.Log("NativeGallery: saved " + path);
        }
        catch (Exception e)
        {
            error = e.Message;
            Debug.Log("NativeGallery: save failed: " + error);
        }
        if (callback != null)
            callback(error);
        return Permission.Granted;
    }
}
