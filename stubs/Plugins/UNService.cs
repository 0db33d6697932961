// Stand-in for the camera service plug-in: it keeps the connected camera and prints what it does.
using UnityEngine;

public class UNService : MonoBehaviour
{
    public UNDevice mDevice = null;
    private static UNService mInstance = null;

    void Awake()
    {
        mInstance = this;
    }

    public static UNService getInstance()
    {
        return mInstance;
    }

    public UNDevice connectDevice(string sid)
    {
        Debug.Log("UNService connectDevice " + sid);
        mDevice = new UNDevice(sid);
        return mDevice;
    }

    public void disConnectDevice(string sid)
    {
        Debug.Log("UNService disConnectDevice " + sid);
        if (mDevice != null && mDevice.getSid() == sid)
        {
            mDevice = null;
        }
    }

    public void deInitService()
    {
        Debug.Log("UNService deInitService");
    }
}
