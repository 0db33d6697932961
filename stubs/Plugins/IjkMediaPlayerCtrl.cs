// Stand-in for the software video player plug-in. It hands the video to the stand-in of its native
// bridge, UNJni, which reads it with Debian's ffprobe and ffmpeg.
using UnityEngine;

public class IjkMediaPlayerCtrl : MonoBehaviour, IMediaPlayerCtrlBase
{
    public void Init()
    {
        Debug.Log("IjkMediaPlayerCtrl Init");
    }

    public void Load(string strFileName)
    {
        Debug.Log("IjkMediaPlayerCtrl Load " + strFileName);
        UNJni.Open(strFileName);
    }

    public void Stop()
    {
        Debug.Log("IjkMediaPlayerCtrl Stop");
    }

    public void UnLoad()
    {
        UNJni.Open(null);
    }

    public void Pause()
    {
        Debug.Log("IjkMediaPlayerCtrl Pause");
    }

    public void SetSeekBarValue(float value)
    {
        UNJni.Seek(value);
    }
}
