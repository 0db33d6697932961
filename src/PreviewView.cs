/*
 * Hides the live camera stream label when the stream stops.
 */
using UnityEngine;

public class PreviewView : MonoBehaviour
{
    public GameObject mVideoStreamObj;

    public void stopVideoStream()
    {
        Debug.Log("PreviewView stopVideoStream()");
        mVideoStreamObj.SetActive(false);
    }
}
