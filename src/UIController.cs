/*
 * Gives scripts the UI controller and its views through GetInstance, set in Awake, which also
 * creates the media and thumbnail folders under persistentDataPath. OpenMainView swaps the photo
 * viewer for the main screen.
 */
using System.IO;
using UnityEngine;

public class UIController : MonoBehaviour
{
    public ThreeDView     mThreeDView;
    public MidDialog      mMidDialog;
    public MainView       mMainView;
    public WifiSelectView mWifiSelectView;
    public ShowPhotosView mShowPhotosView;
    private static UIController mInstance = null;

    void Awake()
    {
        mInstance = this;
        Directory.CreateDirectory(CCGlobal.MEDIA_DIR);
        Directory.CreateDirectory(CCGlobal.THUMB_DIR);
    }

    public static UIController GetInstance()
    {
        return mInstance;
    }

    public void OpenMainView()
    {
        mShowPhotosView.gameObject.SetActive(false);
        mMainView.gameObject.SetActive(true);
    }
}
