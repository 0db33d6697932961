/*
 * Holds app-wide static settings: the language that StringRes picks its texts by, the offline flag
 * and connected device that the host sets after building the scene, and the data folders, all
 * under Application.persistentDataPath.
 */
using System.IO;
using UnityEngine;

public class CCGlobal
{
    public static string  lan           = "zh";
    public static bool    isOffLineMode = true;
    public static UNDevice device       = null;

    public static string MAIN_DIR
    {
        // Rebuilt on each read, so it follows whatever persistentDataPath the host sets before
        // UIController.Awake creates the media and thumb folders.
        get { return Application.persistentDataPath + "/X1-DV"; }
    }

    public static string MEDIA_DIR
    {
        get { return MAIN_DIR + "/media"; }
    }

    public static string THUMB_DIR
    {
        get { return MAIN_DIR + "/thumb"; }
    }

    public static string getFileNameNoEx(string fileName)
    {
        return Path.GetFileNameWithoutExtension(fileName);
    }
}
