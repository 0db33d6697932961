// Stand-in for the hardware video player plug-in. It plays H.264 only: for another codec, or a
// video that ffprobe cannot read, it reports OnVideoError on the next frame.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour, IMediaPlayerCtrlBase
{
    public enum MEDIAPLAYER_ERROR
    {
        MEDIA_ERROR_UNKNOWN     = 1,
        MEDIA_ERROR_IO          = -1004,
        MEDIA_ERROR_UNSUPPORTED = -1010
    }

    public delegate void VideoError(MEDIAPLAYER_ERROR errorCode, MEDIAPLAYER_ERROR errorCodeExtra);

    public VideoError OnVideoError;
    public string     mUrl = null;
    private MEDIAPLAYER_ERROR? mError = null;

    public void Init()
    {
        Debug.Log("MediaPlayerCtrl Init");
    }

    public void Load(string strFileName)
    {
        Debug.Log("MediaPlayerCtrl Load " + strFileName);
        mUrl = strFileName;
        string codec;
        if (!UNJni.Probe(strFileName).TryGetValue("codec_name", out codec))
        {
            mError = MEDIAPLAYER_ERROR.MEDIA_ERROR_IO;
        }
        else if (codec != "h264")
        {
            mError = MEDIAPLAYER_ERROR.MEDIA_ERROR_UNSUPPORTED;
        }
    }

    void Update()
    {
        if (mError != null && OnVideoError != null)
        {
            MEDIAPLAYER_ERROR extra = mError.Value;
            mError = null;
            OnVideoError(MEDIAPLAYER_ERROR.MEDIA_ERROR_UNKNOWN, extra);
        }
    }

    public void Stop()
    {
        Debug.Log("MediaPlayerCtrl Stop");
        mError = null;
    }

    public void UnLoad()
    {
        mUrl = null;
    }

    public void Pause()
    {
        Debug.Log("MediaPlayerCtrl Pause");
    }

    public void SetSeekBarValue(float value)
    {
    }
}
