// Stand-in for the software player's native bridge: the frame info, the frame at the player's
// position, transcoding and the phone's gallery, done with Debian's ffprobe and ffmpeg on the video
// that IjkMediaPlayerCtrl has loaded. The gallery is persistentDataPath/DCIM.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

public class UNJni
{
    private static string mUrl = null;
    private static float mPosition = 0.0f;
    private static ShowPhotosView.FrameInfo mInfo;
    private static IntPtr mInfoPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(ShowPhotosView.FrameInfo)));

    // {width, height, frame count, length in seconds} of the loaded video; zeros when none.
    public static IntPtr UnityGetUnityFrameInfo()
    {
        Marshal.StructureToPtr(mInfo, mInfoPtr, false);
        return mInfoPtr;
    }

    // The frame at the player's position, as PNG bytes; null when there is none.
    public static byte[] UnityGetUnityFrame()
    {
        return mUrl == null ? null : Run("ffmpeg", "-nostdin", "-v", "error", "-ss", mPosition.ToString(CultureInfo.InvariantCulture), "-i", mUrl,
                                         "-frames:v", "1", "-f", "image2pipe", "-c:v", "png", "-");
    }

    public static bool UnityTranseCode(string path, int width, float frameRate)
    {
        return mUrl != null && Run("ffmpeg", "-nostdin", "-v", "error", "-y", "-i", mUrl, "-vf", "scale=" + width + ":-2",
                                   "-r", frameRate.ToString(CultureInfo.InvariantCulture), "-c:v", "libx264", "-pix_fmt", "yuv420p", path) != null;
    }

    public static void UnitySaveToGallery(string path)
    {
        string gallery = UnityEngine.Application.persistentDataPath + "/DCIM";
        Directory.CreateDirectory(gallery);
        File.Copy(path, gallery + "/" + Path.GetFileName(path), true);
    }

    public static void Open(string url)
    {
        mUrl = url;
        mPosition = 0.0f;
        mInfo = new ShowPhotosView.FrameInfo();
        Dictionary<string, string> values = url == null ? new Dictionary<string, string>() : Probe(url);
        if (values.ContainsKey("width"))
        {
            mInfo.width = int.Parse(values["width"]);
            mInfo.height = int.Parse(values["height"]);
            mInfo.totalTime = float.Parse(values["duration"], CultureInfo.InvariantCulture);
            string[] rate = values["avg_frame_rate"].Split('/');
            mInfo.frameRate = (int)Math.Round(mInfo.totalTime * double.Parse(rate[0]) / double.Parse(rate[1]));
        }
    }

    public static void Seek(float value)
    {
        mPosition = value * mInfo.totalTime;
    }

    // codec_name, width, height, avg_frame_rate and duration of the video stream; empty when unreadable.
    public static Dictionary<string, string> Probe(string url)
    {
        Dictionary<string, string> values = new Dictionary<string, string>();
        byte[] output = Run("ffprobe", "-v", "error", "-select_streams", "v:0", "-show_entries",
                            "stream=codec_name,width,height,avg_frame_rate:format=duration", "-of", "default=nw=1", url);
        foreach (string line in Encoding.UTF8.GetString(output ?? new byte[0]).Split('\n'))
        {
            int i = line.IndexOf('=');
            if (i > 0)
            {
                values[line.Substring(0, i)] = line.Substring(i + 1).Trim();
            }
        }
        return values;
    }

    private static byte[] Run(string file, params string[] arguments)
    {
        ProcessStartInfo info = new ProcessStartInfo(file);
        foreach (string argument in arguments)
        {
            info.ArgumentList.Add(argument);
        }
        info.RedirectStandardOutput = true;
        using (Process process = Process.Start(info))
        {
            MemoryStream output = new MemoryStream();
            process.StandardOutput.BaseStream.CopyTo(output);
            process.WaitForExit();
            return process.ExitCode == 0 ? output.ToArray() : null;
        }
    }
}
