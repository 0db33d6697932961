/*
 * Looks up a UI text by name, taking the Chinese entry when CCGlobal.lan is "zh" and the English
 * one for any other value. A name missing from the table throws KeyNotFoundException.
 */
using System.Collections.Generic;

public class StringRes
{
    // Each name has its text in Chinese, then in English.
    private static Dictionary<string, string[]> mStrings = new Dictionary<string, string[]>()
    {
        { "select_path",    new string[] { "请选择保存路径", "Please select where to save" } },
        { "share_3d_media", new string[] { "分享3D全景", "Sharing the 3D panorama" } },
        { "share_2d_media", new string[] { "分享2D全景", "Sharing the 2D panorama" } },
        { "video_hardware", new string[] { "截图需要软件解码，请在相册设置中关闭硬件解码", "Snapshots need software decoding: turn hardware decoding off in the gallery settings" } },
    };

    public static string GetStringByName(string name)
    {
        return mStrings[name][CCGlobal.lan == "zh" ? 0 : 1];
    }
}
