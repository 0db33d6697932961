/*
 * Shows one item from a list of photos or videos in a shared 3D view and handles its saving,
 * sharing, transcoding and upload. Open stores parallel name and URL arrays plus a start index,
 * and activating the object runs OnEnable, which syncs the show-mode dropdown, sets save-button
 * visibility and loads the photo or starts a video player. The player sits in a static field
 * chosen by platform, URL and the "video_hardware" preference, and hardware errors reopen the file
 * in software. Capture results pass through ThreeDView.mLastFileSavePath to the share dialog or
 * upload coroutines, which report through UIController's mid dialog.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine.EventSystems;

public class ShowPhotosView : MonoBehaviour
{
    /// <summary>
    /// Position shared by mNames and mUrls; SetCurrnetIndex wraps it by mUrls.Length and then
    /// indexes mNames with it, so the two arrays need the same length.
    /// </summary>
    public int mCurrnetIndex = 0;
    public Text mIndexText;
    public Text mTitle;
    public Dropdown mShowModeDropdown;
    public GameObject mUIObj;
    public Toggle mGravityToggle;
    public Toggle mCamDevDirToggle;

    public GameObject mSaveTexButtonObj;
    public GameObject mVideoToGalleryButtonObj;
    public GameObject mUploadMedia;
    public GameObject mVideoTransCoding;

    /// <summary>
    /// Multiplier on the native video frame width before capture or transcoding, e.g. a 3840-wide
    /// frame at 0.5 gives 1920, which is then capped at SystemInfo.maxTextureSize.
    /// </summary>
    [Range(0.5f, 2.0f)] public float     transCodeScale         = 1.0f;
    /// <summary>
    /// Pointer position of the last press that began off the UI; Update compares it with the
    /// release position to tell a tap from a drag.
    /// </summary>
    private                Vector3       mMouseButtonDownPos    = Vector3.zero;
    public                 ShareDialog   mShareDialog;
    /// <summary>
    /// Display names matched to mUrls by index: the same position gives the title and the file or
    /// URL to open.
    /// </summary>
    private                string[]      mNames;
    public                 string[]      mUrls;
    public                 ThreeDView.ThreeDType     mThreeDType;
    public                 VideoView     mVideoView;
    /// <summary>
    /// Static, so the player picked by OpenVideo is the one that OnDisable, OnVideoError, saving
    /// and transcoding later pause, stop or unload.
    /// </summary>
    public static IMediaPlayerCtrlBase   mMediaPlayerCtrl        = null;
    public static bool                   IsPlayingStreamingFile  = false;
    public                 ImageView     mImageView;
    public                 Sprite        mShareSptire;
    public                 Image         mSaveButtonImage;
    static                 bool isFirstSave = true;
    private static         byte[]        arrByte                 = new byte[32];


    /// <summary>
    /// On mobile the save button gets the share sprite; elsewhere the dropdown option whose text
    /// parses to 8 is removed so it cannot be picked.
    /// </summary>
    void Awake()
    {    
        if (Application.isMobilePlatform)
        {
            mSaveButtonImage.sprite = mShareSptire;
        }
        else
        {
            // Every option text must parse as an int, or int.Parse throws; the loop breaks right
            // after RemoveAt because the removal shifts the remaining indices.
            for (int i = 0; i < mShowModeDropdown.options.Count; i++)
            {
                if (int.Parse(mShowModeDropdown.options[i].text) == 8)
                {
                    mShowModeDropdown.options.RemoveAt(i);
                    break;
                }
            }
        }
        // Hardware MediaPlayerCtrl failures go to OnVideoError, which replays the same path on the
        // software player.
        this.GetComponent<MediaPlayerCtrl>().OnVideoError = OnVideoError;
    }


    /// <summary>
    /// Entry point from outside; the fields are stored before the object is activated because
    /// OnEnable reads all of them.
    /// </summary>
    public void Open(ThreeDView.ThreeDType threedType, string[] names, string[] urls, int index, bool isStreamingFile)
    {
        mNames                 = names;
        mUrls                  = urls;
        mThreeDType            = threedType;
        IsPlayingStreamingFile = isStreamingFile;
        // SetCurrnetIndex reads mUrls and mNames, so both arrays must already be assigned.
        SetCurrnetIndex(index);
        // Activation triggers OnEnable, which loads the item at the index just set.
        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// Maps a mode number to the dropdown position whose option text holds that number; positions
    /// and modes differ once Awake removes an option. With no match the value is unchanged; with
    /// duplicates the last match wins.
    /// </summary>
    private void SetShowModeDropdownValue(ThreeDView.ShowModeType showModeType)
    {
        for (int i = 0; i < mShowModeDropdown.options.Count; i++)
        {
            if (int.Parse(mShowModeDropdown.options[i].text) == (int)showModeType)
            {
                mShowModeDropdown.value = i;
            }
        }
    }

    /// <summary>
    /// Runs every time the view is shown: hides child views, syncs dropdown and toggles with
    /// ThreeDView, settles the save button, then opens the current photo or video.
    /// </summary>
    void OnEnable()
    {
        Debug.Log("ShowPhotosView OnEnable()");
        Screen.orientation = ScreenOrientation.AutoRotation;
        mVideoView.gameObject.SetActive(false);
        mImageView.gameObject.SetActive(false);
        mShareDialog.gameObject.SetActive(false);
        mShowModeDropdown.Hide();
        SetShowModeDropdownValue(UIController.GetInstance().mThreeDView.mShowModeType);
        UIController.GetInstance().mThreeDView.SetGravityAndCamDirToggle(mGravityToggle, mCamDevDirToggle);
        //截图功能
        if (mShowModeDropdown.value == 1)
        {
            // On mobile both branches give the same result (shown for photos, hidden otherwise);
            // the position only matters on desktop, where position 1 hides the button and any
            // other position shows it.
            if (!Application.isMobilePlatform)
            {
                mSaveTexButtonObj.SetActive(false);
            }
            else
            {
                if (mThreeDType == ThreeDView.ThreeDType.TDT_SHOW_PHOTO)
                {
                    mSaveTexButtonObj.SetActive(true);
                }
                else
                {
                    mSaveTexButtonObj.SetActive(false);
                }
            }
        }
        else
        {
            // 截图功能
            if (!Application.isMobilePlatform)
            {
                mSaveTexButtonObj.SetActive(true);
            }
            else
            {
                if (mThreeDType == ThreeDView.ThreeDType.TDT_SHOW_PHOTO)
                {
                    mSaveTexButtonObj.SetActive(true);
                }
                else
                {
                    mSaveTexButtonObj.SetActive(false);
                }
            }
        }

        if (Application.isMobilePlatform)
        {
            // Dropdown position 9 for a mobile video re-shows the button the base rule hid.
            if (mThreeDType == ThreeDView.ThreeDType.TDT_SHOW_VIDEO && mShowModeDropdown.value == 9)
            {
                mSaveTexButtonObj.SetActive(true);
                Debug.LogError("mSaveTexButtonObj.SetActive(true)");
            }
        }

        if (mThreeDType == ThreeDView.ThreeDType.TDT_SHOW_PHOTO)
        {
            UIController.GetInstance().mThreeDView.Open(mThreeDType, true);
           
            // The photo loads as a coroutine on this component, so deactivating the view stops a
            // load still in progress.
            StartCoroutine(mImageView.OpenPhoto(mUrls[mCurrnetIndex]));
            mVideoToGalleryButtonObj.SetActive(false);
        }
        else
        {
            OpenVideo(false);
        }

        if (mUrls[mCurrnetIndex].ToLower().Contains("http://"))
        {
            mSaveTexButtonObj.SetActive(false);     // 在线播放不支持截图全景
        }
        else
        {
            Debug.LogError(mUrls[mCurrnetIndex]);
            Debug.LogError(ThreeDView.mLastFileSavePath);
        }
    }


    /// <summary>
    /// Chooses the player and starts the current URL: forceSoftware takes IjkMediaPlayerCtrl
    /// directly, otherwise GetMediaPlayerCtrl decides by platform, URL and preference.
    /// </summary>
    public void OpenVideo(bool forceSoftware)
    {

        if (Application.isMobilePlatform)
        {
            if (IsPlayingStreamingFile)
            {
                mVideoToGalleryButtonObj.SetActive(false);
            }
            else
            {
                mVideoToGalleryButtonObj.SetActive(false);
            }
        }
        else
        {
            mVideoToGalleryButtonObj.SetActive(false);
        }
        string path = mUrls[mCurrnetIndex];
       
        if (forceSoftware)
        {
            mMediaPlayerCtrl = this.GetComponent<IjkMediaPlayerCtrl>();
        }
        else
        {
            mMediaPlayerCtrl = GetMediaPlayerCtrl(path);
        }
        // Order is open the 3D and video views, then Init, then Load; callers that retry
        // (OnVideoError, CheckToTranseCode) Stop and UnLoad the previous player first.
        UIController.GetInstance().mThreeDView.Open(mThreeDType, false);
        mVideoView.Open();
        mMediaPlayerCtrl.Init();
       
        mMediaPlayerCtrl.Load(path);
    }


    /// <summary>
    /// Reverses OnEnable; the implicit bool checks on Unity objects skip ones that are missing or
    /// already destroyed.
    /// </summary>
    void OnDisable()
    {
        if (UIController.GetInstance().mThreeDView)
        {
            UIController.GetInstance().mThreeDView.Close();
        }
        if (mImageView)
        {
            mImageView.DestroyTexture();
        }

        // Relies on OpenVideo having assigned mMediaPlayerCtrl during this listing's OnEnable.
        if (mThreeDType == ThreeDView.ThreeDType.TDT_SHOW_VIDEO)
        {
            mMediaPlayerCtrl.Stop();
            mMediaPlayerCtrl.UnLoad();
        }
    }

    /// <summary>
    /// Tap detection: a release within 10 pixels of the press (squared distance under 100)
    /// schedules OpenUIObj after 0.25 s; a second release while that call is pending cancels it, so
    /// a quick double tap leaves the overlay unchanged.
    /// </summary>
    void Update()
    {
        if (Input.GetMouseButtonDown(0)
            && !EventSystem.current.IsPointerOverGameObject()
            && !EventSystem.current.IsPointerOverGameObject(0))
        {
            mMouseButtonDownPos = Input.mousePosition;

        }else if (Input.GetMouseButtonUp(0))
        {
            if (IsInvoking("OpenUIObj"))
            {
                CancelInvoke("OpenUIObj");
            }
            else if (!EventSystem.current.IsPointerOverGameObject())
            {
                if ((Input.mousePosition - mMouseButtonDownPos).sqrMagnitude < 100.0f)
                {
                    Invoke("OpenUIObj", 0.25f);
                }
            }

            // Reset after each release; a later release whose press began over UI then measures
            // against the screen origin.
            mMouseButtonDownPos = Vector3.zero;
        }
    }

    /// <summary>
    /// Toggles the overlay; showing it also collapses the dropdown list and plays the Animation
    /// component's default clip.
    /// </summary>
    void OpenUIObj()
    {
        if (mUIObj.activeSelf)
        {
            mUIObj.SetActive(false);
        }
        else
        {
            mUIObj.SetActive(true);
            mShowModeDropdown.Hide();
            this.GetComponent<Animation>().Play();
        }
    }

    public void OnClickBack()
    {
        UIController.GetInstance().OpenMainView();
    }

    /// <summary>
    /// Any index past the end becomes 0 and any negative index becomes the last, e.g. with 5 URLs,
    /// 5 becomes 0 and -1 becomes 4; the counter is 1-based over mNames.Length, so index 4 shows
    /// "5/5".
    /// </summary>
    private void SetCurrnetIndex(int index)
    {
        mCurrnetIndex = index;
        if (mCurrnetIndex > mUrls.Length - 1)
        {
            mCurrnetIndex = 0;
        }
        if (mCurrnetIndex < 0)
        {
            mCurrnetIndex = mUrls.Length - 1;
        }
        mTitle.text     = mNames[mCurrnetIndex];
        mIndexText.text = string.Format("{0:D}/{1:D}", mCurrnetIndex+1, mNames.Length);
    }

    /// <summary>
    /// Increments the field itself, then SetCurrnetIndex wraps it; only mImageView is reloaded, the
    /// video player is not touched.
    /// </summary>
    public void OpenNextPhoto()
    {
        SetCurrnetIndex(++mCurrnetIndex);
        StartCoroutine(mImageView.OpenPhoto(mUrls[mCurrnetIndex]));
    }

    /// <summary>
    /// Mirror of OpenNextPhoto: decrementing from 0 gives -1, which wraps to the last item.
    /// </summary>
    public void OpenLastPhoto()
    {
        SetCurrnetIndex(--mCurrnetIndex);
        StartCoroutine(mImageView.OpenPhoto(mUrls[mCurrnetIndex]));
    }

    /// <summary>
    /// v is the dropdown position and the mode is parsed from that option's text. Mode 0 writes
    /// nothing to ThreeDView: it moves the dropdown back to ThreeDView's current mode, and setting
    /// Dropdown.value raises this handler again if the position changes.
    /// </summary>
    public void OnShowModeChange(int v)
    {
        mSaveTexButtonObj.SetActive(mThreeDType == ThreeDView.ThreeDType.TDT_SHOW_PHOTO);

        if (int.Parse(mShowModeDropdown.options[v].text) == 0)
        {
            SetShowModeDropdownValue(UIController.GetInstance().mThreeDView.mShowModeType);
            UIController.GetInstance().mThreeDView.SetGravityAndCamDirToggle(mGravityToggle, mCamDevDirToggle);
        }
        else
        {

            if (int.Parse(mShowModeDropdown.options[v].text) == 1)
            {
                if (!Application.isMobilePlatform)
                {
                    mSaveTexButtonObj.SetActive(false);
                }

            }
            // Mode 8 also hides the overlay UI along with the save button.
            if (int.Parse(mShowModeDropdown.options[v].text) == 8)
            {
                mSaveTexButtonObj.SetActive(false);
                mUIObj.SetActive(false);
            }

            if (Application.isMobilePlatform)
            {
                if (mThreeDType == ThreeDView.ThreeDType.TDT_SHOW_VIDEO && int.Parse(mShowModeDropdown.options[v].text) == 9)
                {
                    mSaveTexButtonObj.SetActive(true);
                }
            }
            
            if (mUrls[mCurrnetIndex].ToLower().Contains("http://"))
            {
                mSaveTexButtonObj.SetActive(false);     // 在线播放不支持截图全景
            }

			// The parsed text is cast straight to ShowModeType, so option texts must equal the
			// enum's numeric values.
			UIController.GetInstance().mThreeDView.mShowModeType = (ThreeDView.ShowModeType)(int.Parse(mShowModeDropdown.options[v].text));
			UIController.GetInstance().mThreeDView.SetGravityAndCamDirToggle(mGravityToggle, mCamDevDirToggle);
        }
    }

    // Post Video
    private static IEnumerator PostVideo(string videoPath)
    {
        // Static so it can run on UIController's coroutine host and keep going after this view is
        // disabled. Uploads the video and, when present, a .bmp thumbnail as a multipart form; on
        // status 0 the returned URL is appended to url.txt in MAIN_DIR and the dialog offers to
        // open it.
        string fileName = null;
        string thumbPath = null;
        string thumbFileName = null;
        string uploadURL = "http://share.example/api/pano/upload_video";
        WWWForm form = new WWWForm();

        // Any path without ".mp4" ends the coroutine before the form is built, and no result
        // dialog is shown.
        if (string.IsNullOrEmpty(videoPath) || videoPath.Length <= 0 || !videoPath.Contains(".mp4"))
        {
            Debug.LogError("videoPath invaild");
            yield break;
        }
        fileName = new FileInfo(videoPath).Name;
        Debug.LogError("Video Path:" + videoPath + " Name:" + fileName);

        // Thumbnail name is the video file name without extension plus .bmp, e.g. clip.mp4 maps to
        // THUMB_DIR/clip.bmp.
        thumbPath = CCGlobal.THUMB_DIR + Path.DirectorySeparatorChar + CCGlobal.getFileNameNoEx(new FileInfo(videoPath).Name) + ".bmp";
        if (!File.Exists(thumbPath))
        {
            Debug.LogError("thumbPath invaild");
        }
        else
        {
            thumbFileName = new FileInfo(thumbPath).Name;
            Debug.LogError("Thumb Path:" + thumbPath + " Name:" + thumbFileName);
        }
     
        // Reads the whole video into memory; OnClickUploadMedia checks the file size before
        // starting this.
        form.AddBinaryData("file", File.ReadAllBytes(videoPath), fileName);
        if (File.Exists(thumbPath))
        {
            form.AddBinaryData("pic", File.ReadAllBytes(thumbPath), thumbFileName);
        }
        else
        {
            // Without a thumbnail the "pic" field carries a text placeholder instead of file data.
            form.AddField("pic", "thumb not exist");
        }
        form.AddField("title",    "image");
        form.AddField("desc",     "picture");
        form.AddField("location", "home");

        Debug.LogError("UnityWebRequest!");
        UnityEngine.Experimental.Networking.UnityWebRequest www = UnityEngine.Experimental.Networking.UnityWebRequest.Post(uploadURL, form);
        yield return www.Send();

        if (www.error != null)
        {
            Debug.LogError("Video Send Error:" + www.error);
            UIController.GetInstance().mMidDialog.Close();
            UIController.GetInstance().mMidDialog.Show("上传失败: " + www.error, delegate () { });
        }
        else
        {
            Debug.LogError("Video Form upload complete!");
            Debug.LogError("Response: " + www.downloadHandler.text);
            PostResponse response = PostResponse.CreateFromJSON(www.downloadHandler.text);
            if (response != null && response.status == 0)
            {
                Debug.LogError("content: " + response.content);
                Debug.LogError("pic: " + response.pic);
                Debug.LogError("url: " + response.url);
                File.AppendAllText(CCGlobal.MAIN_DIR + Path.DirectorySeparatorChar +  "url.txt", "\n" + response.url);
                UIController.GetInstance().mMidDialog.Close();
                UIController.GetInstance().mMidDialog.Show("上传成功: " + response.url + "\n已经保存到 */X1-DV/url.txt 确认是否跳转？",
                                                       delegate ()
                                                       {
                                                           Application.OpenURL(response.url);
                                                           Debug.LogError("OpenURL");
                                                       },
                                                       delegate () { });
            }
            else
            {
                UIController.GetInstance().mMidDialog.Close();
                UIController.GetInstance().mMidDialog.Show("上传失败: " + www.downloadHandler.text, delegate () { });
            }
        }

        // Releases the request, then unloads unused assets and forces a collection to reclaim the
        // file bytes read into the form.
        www.Dispose();
        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        Debug.LogError("Video complete!");
    }

    /// <summary>
    /// 初始化调用协程方式是不行的 所以需要一个代理 重点是将代理放在UIController进行调用
    /// </summary>
    // Post Image
   private IEnumerator PrePostImage()
    {

        // Captures with isOnly true, so PreSaveTexture waits for the capture and opens no share
        // dialog, then uploads the file ThreeDView.mLastFileSavePath points to; yield return
        // StartCoroutine keeps the two steps in order.
        string path = Application.persistentDataPath;
        yield return StartCoroutine(PreSaveTexture(path, true));

        Debug.LogError(ThreeDView.mLastFileSavePath);

        yield return StartCoroutine(PostImage(ThreeDView.mLastFileSavePath));
    }



    // Post Image
    private static IEnumerator PostImage(string imagePath)
    {
        // Waits 2 seconds and shows the uploading dialog; the imagePath argument is then replaced
        // by ThreeDView.mLastFileSavePath, and a path without ".jpg" ends the coroutine.
        string fileName = null;
        string uploadURL = "http://share.example/api/pano/upload";

        WWWForm form = new WWWForm();

        yield return new WaitForSeconds(2.0f);

        UIController.GetInstance().mMidDialog.Show("资源上传中!", 180);

        imagePath = ThreeDView.mLastFileSavePath;
        if (string.IsNullOrEmpty(imagePath) || imagePath.Length <= 0 || !imagePath.Contains(".jpg"))
        {
            Debug.LogError("imagePath invaild");
            yield break;
        }
        fileName = new FileInfo(imagePath).Name;
        Debug.LogError("Image Path:" + imagePath + " Name:" + fileName);

        form.AddBinaryData("file[]", File.ReadAllBytes(imagePath), fileName);
        form.AddField("title", "image");
        form.AddField("desc", "picture");
        form.AddField("location", "home");

        UnityEngine.Experimental.Networking.UnityWebRequest www = UnityEngine.Experimental.Networking.UnityWebRequest.Post(uploadURL, form);
        yield return www.Send();

        if (www.isError)
        {
            Debug.LogError("Image Send Error:" + www.error);

            UIController.GetInstance().mMidDialog.Close();
            UIController.GetInstance().mMidDialog.Show("上传失败: " + www.error, delegate () { });
        }
        else
        {
            Debug.LogError("Image Form upload complete!");
            Debug.LogError("Response: " + www.downloadHandler.text);
            // Same result handling as PostVideo: status 0 appends the URL to url.txt and offers to
            // open it, anything else shows the body.
            PostResponse response = PostResponse.CreateFromJSON(www.downloadHandler.text);
            if (response != null && response.status == 0)
            {
                Debug.LogError("content: " + response.content);
                Debug.LogError("pic: " + response.pic);
                Debug.LogError("url: " + response.url);
                File.AppendAllText(CCGlobal.MAIN_DIR + Path.DirectorySeparatorChar + "url.txt", "\n" + response.url);
                UIController.GetInstance().mMidDialog.Close();
                UIController.GetInstance().mMidDialog.Show("上传成功: " + response.url + "\n已经保存到 */X1-DV/url.txt 确认是否跳转？",
                                                       delegate ()
                                                       {
                                                           Application.OpenURL(response.url);
                                                           Debug.LogError("OpenURL");
                                                       },
                                                       delegate () { });
            }
            else
            {
                UIController.GetInstance().mMidDialog.Close();
                UIController.GetInstance().mMidDialog.Show("上传失败: " + www.downloadHandler.text, delegate () { });
            }
        }
        www.Dispose();

    }

    /// <summary>
    /// Uploads start only in offline mode; while connected to a camera a dialog explains and
    /// nothing starts. Both coroutines run on UIController, so they outlive this view.
    /// </summary>
    public void OnClickUploadMedia()
    {
        if(!CCGlobal.isOffLineMode)
        {
            UIController.GetInstance().mMidDialog.Show("连接相机时无法上传资源到服务器, 请重启App并进入离线模式上传!", delegate () { });
            return;
        }

        if (mThreeDType == ThreeDView.ThreeDType.TDT_SHOW_PHOTO)
        {
            UIController.GetInstance().StartCoroutine(PrePostImage());
        }
        else if(mThreeDType == ThreeDView.ThreeDType.TDT_SHOW_VIDEO)
        {
            // check video length
            string videoName = mNames[mCurrnetIndex];
            // The size check reads the file under MEDIA_DIR by display name, while PostVideo reads
            // mUrls at the same index; FileInfo.Length throws if that file does not exist.
            FileInfo info = new FileInfo(CCGlobal.MEDIA_DIR + "/" + videoName);
            Debug.Log(videoName + ": " + info.Length);
            // 1024 * 1024 * 50 = 52,428,800 bytes; anything larger is refused with a toast before
            // any upload starts.
            if (info.Length > 1024 * 1024 * 50) // 50M
            {
                Toast.getInstance().Show("Vedio size is bigger than 50Mb is too big to upload!");
                return;
            }
            UIController.GetInstance().StartCoroutine(PostVideo(mUrls[mCurrnetIndex]));
            // PostVideo closes this dialog before showing its own result.
            UIController.GetInstance().mMidDialog.Show("资源上传中!", 300);
        }
    }

    /// <summary>
    /// The toast and share platforms follow dropdown position 9. While connected, a dialog offers
    /// to disconnect and continue in OnMidDialogOkDisconnect; offline, a video is paused and
    /// rewound and PreSaveTexture runs with isOnly false, ending in the share dialog on mobile.
    /// </summary>
    public void OnClickSaveButton()
    {
        string path = string.Empty;
        if (isFirstSave)
        {
            Debug.LogError("isFirstSave!");
            arrByte = System.Text.Encoding.UTF8.GetBytes(StringRes.GetStringByName("select_path"));
            isFirstSave = false;
        }
        path = Application.persistentDataPath;

        if (mShowModeDropdown.value == 9)
        {
            Toast.getInstance().Show(StringRes.GetStringByName("share_3d_media"));
            mShareDialog.SetPlatformShow(true);
        }
        else
        {
            Toast.getInstance().Show(StringRes.GetStringByName("share_2d_media"));
            mShareDialog.SetPlatformShow(false);
        }
        
        if (!CCGlobal.isOffLineMode)
        {
            string message = string.Empty;
            if (CCGlobal.lan == "zh")
            {
                message = "连接相机时无法分享，是否断开与相机的连接，再分享？";
            }
            else
            {
                message = "Media can not be shared when connected to camera.  Do you want to disconnect from camera?";
            }
            UIController.GetInstance().mMidDialog.Show(message, OnMidDialogOkDisconnect, delegate () { });
        }
        else
        {         
           if (mThreeDType == ThreeDView.ThreeDType.TDT_SHOW_VIDEO)
           {
                mMediaPlayerCtrl.Pause();
                mMediaPlayerCtrl.SetSeekBarValue(0.0f);
           }
           StartCoroutine(PreSaveTexture(path));
        }
    }

    /// <summary>
    /// Switches the app to offline mode before saving: the preview stream and device are stopped
    /// only when a device is set, then Wi-Fi closes, the device is cleared and the service is shut
    /// down.
    /// </summary>
    private  void OnMidDialogOkDisconnect()
    {
        string path = Application.persistentDataPath;
        if (CCGlobal.device != null)
        {
            UIController.GetInstance().mMainView.mPreviewView.stopVideoStream();
            UNService.getInstance().disConnectDevice(CCGlobal.device.getSid());
        }

        UIController.GetInstance().mWifiSelectView.CloseWifi();
        CCGlobal.device = null;
        // Set before the save starts, so SaveTexture later passes false as the connected flag to
        // the share dialog.
        CCGlobal.isOffLineMode = true;
        UNService.getInstance().enabled = false;
        UNService.getInstance().deInitService();


        if (mThreeDType == ThreeDView.ThreeDType.TDT_SHOW_VIDEO)
        {
            mMediaPlayerCtrl.Pause();
            mMediaPlayerCtrl.SetSeekBarValue(0.0f);
        }
        StartCoroutine(PreSaveTexture(path, false));
    }

    /// <summary>
    /// Waits for ThreeDView's capture of the current item, then on mobile opens the share dialog
    /// for the current URL.
    /// </summary>
    IEnumerator SaveTexture(ThreeDView.ThreeDType type, string name, string path, int width, float frameRate)
    {
        yield return StartCoroutine(UIController.GetInstance().mThreeDView.SaveTexture(mThreeDType, mNames[mCurrnetIndex], path, width, frameRate));
        // The share dialog opens only when mLastFileSavePath is non-null after the capture.
        if (ThreeDView.mLastFileSavePath != null)
        {
            if (Application.isMobilePlatform)
            {
                bool isConnectedDevice = false;
                if (!CCGlobal.isOffLineMode)
                {
                    isConnectedDevice = true;
                }
                mShareDialog.Show(isConnectedDevice, mUrls[mCurrnetIndex]);
            }
        }
    }

    /// <summary>
    /// Same capture without any dialog, used on the upload path where PrePostImage continues with
    /// the saved file.
    /// </summary>
    IEnumerator SaveTextureOnly(ThreeDView.ThreeDType type, string name, string path, int width, float frameRate)
    {
        yield return StartCoroutine(UIController.GetInstance().mThreeDView.SaveTexture(mThreeDType, mNames[mCurrnetIndex], path, width, frameRate));
    }

    public void OnClickVideoSaveButton()
    {
        Debug.Log("OnClickVideoSaveButton");
        // Hands the current video, located under MEDIA_DIR by its display name, to
        // ThreeDView.SaveToGallery.
        UIController.GetInstance().mThreeDView.SaveToGallery(CCGlobal.MEDIA_DIR + "/" + mNames[mCurrnetIndex], true, false);
    }

    public void OnClickTransCodingButton()
    {
        // The enumerator comes from UIController's mShowPhotosView, but StartCoroutine here runs
        // it on this component, so deactivating this object stops it.
        StartCoroutine(UIController.GetInstance().mShowPhotosView.CheckToTranseCode());
    }

    /// <summary>
    /// Transcodes only videos. With hardware decoding preferred (unset counts as 1), the player is
    /// swapped for the software one first; then MEDIA_DIR is ensured, playback paused and rewound,
    /// and the native frame info gives ThreeDView.TranseCode its width and frame rate.
    /// </summary>
    public IEnumerator CheckToTranseCode()
    {
        if(mThreeDType != ThreeDView.ThreeDType.TDT_SHOW_VIDEO)
        {
            Debug.LogError("Do not need TranseCode!");
            yield break;
        }
        if (mThreeDType == ThreeDView.ThreeDType.TDT_SHOW_VIDEO)
        {
            int videoHardware = PlayerPrefs.GetInt("video_hardware", 1);
            Debug.LogError("video_hardware: " + videoHardware);
            if (videoHardware == 1)
            {
                // Stop and UnLoad release the current player before OpenVideo(true) replaces the
                // static field with IjkMediaPlayerCtrl.
                mMediaPlayerCtrl.Stop();
                mMediaPlayerCtrl.UnLoad();
                OpenVideo(true);
                // Three seconds for the software player to load before its pause, rewind and frame
                // info read below.
                yield return new WaitForSeconds(3.0f);
            }

        }

        string path = CCGlobal.MEDIA_DIR; 
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }

        Debug.LogWarning("Thread Path:" + path);

        mMediaPlayerCtrl.Pause();
        mMediaPlayerCtrl.SetSeekBarValue(0.0f);

        int width = 2048;
        float frameRate = 30.0f;
        // Copies a FrameInfo from the native pointer field by field, so the struct's field order
        // must match the native layout.
        FrameInfo info = (FrameInfo)Marshal.PtrToStructure(UNJni.UnityGetUnityFrameInfo(), typeof(FrameInfo));
        width = (int)(info.width * transCodeScale);
        // Total frames over duration, e.g. frameRate 900 and totalTime 30 give 30.0; a totalTime
        // of 0 gives infinity or NaN in float division rather than an exception.
        frameRate = info.frameRate / info.totalTime;
        Debug.LogWarning( frameRate);

        Debug.LogError("width: " + width + " maxTextureSize: " + SystemInfo.maxTextureSize);
        
        // Clamp to the GPU's largest texture side, e.g. a 7680 width at scale 1.0 on a device
        // reporting 4096 becomes 4096.
        if (width > SystemInfo.maxTextureSize)   // Anti-Devices support the size
        {
            width = SystemInfo.maxTextureSize;
        }

        // A zero width, e.g. from a frame width of 0, ends without transcoding.
        if (width == 0)
        {
            yield break;
        }
        yield return StartCoroutine(UIController.GetInstance().mThreeDView.TranseCode(mThreeDType, mNames[mCurrnetIndex], path, width, frameRate));
    }

    /// <summary>
    /// Shared capture path for sharing and uploading. Videos are refused while hardware decoding is
    /// preferred, with a dialog offering OnClickMidDialogOkRestart; otherwise it waits, pauses and
    /// rewinds, and sizes the capture from the photo texture or the scaled video frame, clamped to
    /// maxTextureSize.
    /// </summary>
    IEnumerator PreSaveTexture(string path, bool isOnly = false)
    {
        if (mThreeDType == ThreeDView.ThreeDType.TDT_SHOW_VIDEO)
        {
            // An unset preference counts as hardware decoding only where the hardware player plays:
            // GetMediaPlayerCtrl reads it with a default of 1 for local files off the desktop.
            int videoHardware = PlayerPrefs.GetInt("video_hardware", mMediaPlayerCtrl is MediaPlayerCtrl ? 1 : 0);
            Debug.LogError("video_hardware: " + videoHardware);
            if (videoHardware == 1)
            {
                UIController.GetInstance().mMidDialog.Show(StringRes.GetStringByName("video_hardware"), OnClickMidDialogOkRestart);
                yield break;
            }
            // Fixed 2.5 s pause before the folder check, pause and frame info read.
            yield return new WaitForSeconds(2.5f);
        }
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }

        Debug.LogWarning("Thread Path:" + path);

        if (mThreeDType == ThreeDView.ThreeDType.TDT_SHOW_VIDEO)
        {
            mMediaPlayerCtrl.Pause();
            mMediaPlayerCtrl.SetSeekBarValue(0.0f);
        }

        int width = 2048;
        float frameRate = 30.0f;
        // Photos use the loaded texture's own width; transCodeScale only applies to video.
        if (mThreeDType == ThreeDView.ThreeDType.TDT_SHOW_PHOTO)
        {
            width = mImageView.GetTextureWidth();
        }
        else if (mThreeDType == ThreeDView.ThreeDType.TDT_SHOW_VIDEO)
        {
            FrameInfo info = (FrameInfo)Marshal.PtrToStructure(UNJni.UnityGetUnityFrameInfo(), typeof(FrameInfo));
            width = (int)(info.width * transCodeScale);
            frameRate = info.frameRate / info.totalTime;
            Debug.LogWarning(frameRate);
        }

        Debug.LogError("width: " + width + " maxTextureSize: " + SystemInfo.maxTextureSize);
        if (width > SystemInfo.maxTextureSize)   // Anti-Devices support the size
        {
            width = SystemInfo.maxTextureSize;
        }

        // Zero width, e.g. no photo texture loaded, ends without capturing.
        if (width == 0)
        {
            yield break;
        }

        // isOnly true waits for SaveTextureOnly so PrePostImage can upload right after; false
        // starts SaveTexture without waiting, so this coroutine ends while the capture continues.
        if (isOnly)
        {
            yield return StartCoroutine(SaveTextureOnly(mThreeDType, mNames[mCurrnetIndex], path, width, frameRate));
        }
        else
        {
            StartCoroutine(SaveTexture(mThreeDType, mNames[mCurrnetIndex], path, width, frameRate));
        }
    }

    public void OnClickVideoHardwareInfoBuffon()
    {
        // Shows the same hardware-decoding explanation as PreSaveTexture, with the restart action
        // and an empty second action.
        UIController.GetInstance().mMidDialog.Show(StringRes.GetStringByName("video_hardware"), OnClickMidDialogOkRestart, delegate () { });
    }

    /// <summary>
    /// Leaves the viewer for the main view, which disables this one, then runs the gallery's
    /// top-right button action.
    /// </summary>
    void OnClickMidDialogOkRestart()
    {
        OnClickBack();
        UIController.GetInstance().mMainView.mGalleryView.OnClickFileTopRightButton();
    }


    private IMediaPlayerCtrlBase GetMediaPlayerCtrl(string url)
    {
        Debug.LogFormat("url : {0}",url);

        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
        {
            return GetComponent<IjkMediaPlayerCtrl>();
        }

        if (url.ToLower().Contains("http://"))
        {
            //--在线视频请使用软解--
            return GetComponent<IjkMediaPlayerCtrl>();
        }
        
        //.ts, .mov .mp4 （H264）格式本地视频
        //--本地视频-- MediaPlayerCtrl 播放H264格式，  IjkMediaPlayerCtrl 播放 .mov / Avi / H265 格式
        if (PlayerPrefs.GetInt("video_hardware", 1) == 0)
        {
            return GetComponent<IjkMediaPlayerCtrl>();
        }

       return GetComponent<MediaPlayerCtrl>();

    }

    /// <summary>
    /// Stops and unloads whichever player is current and reopens the same URL with forceSoftware,
    /// so playback continues on IjkMediaPlayerCtrl.
    /// </summary>
    private void OnVideoError(MediaPlayerCtrl.MEDIAPLAYER_ERROR errorCode, MediaPlayerCtrl.MEDIAPLAYER_ERROR errorCodeExtra)
    {
        Debug.LogError("Hardware video error:" + errorCode + " " + errorCodeExtra);
        mMediaPlayerCtrl.Stop();
        mMediaPlayerCtrl.UnLoad();
        OpenVideo(true);
    }

    /// <summary>
    /// Filled by Marshal.PtrToStructure in declared field order, so adding, removing or reordering
    /// fields changes what is read.
    /// </summary>
    public struct FrameInfo
    {
        public int width;
        public int height;
        public int frameRate;
        /// <summary>
        /// Divisor for frameRate in CheckToTranseCode and PreSaveTexture.
        /// </summary>
        public float totalTime;
    }
}
