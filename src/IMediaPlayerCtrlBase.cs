/// <summary>
/// Implemented by MediaPlayerCtrl and IjkMediaPlayerCtrl, so callers drive either player alike.
/// </summary>
public interface IMediaPlayerCtrlBase
{
    void Init();
    void Load(string strFileName);
    void Stop();
    void UnLoad();
    void Pause();
    void SetSeekBarValue(float value);
}
