// Stand-in for the camera service plug-in's device.
public class UNDevice
{
    private string mSid;

    public UNDevice(string sid)
    {
        mSid = sid;
    }

    public string getSid()
    {
        return mSid;
    }
}
