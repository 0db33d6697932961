// One test a job of DESIGN.md, through the scene that the example builds, typed as a user types.
using System.Diagnostics;
using System.Net;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// xUnit builds a new instance for each test, so each test gets its own data folder, while the
/// server and its store are static and shared. Parallel runs are turned off above because the stubs
/// keep platform, input, proxy and texture limits in static fields.
/// </summary>
public class JobTests
{
    /// <summary>
    /// One folder for the whole run: the server stores uploads here and serves files from it, as
    /// Job01 copies h.jpg in and Job08 reads up.jpg back.
    /// </summary>
    static string sStore = Directory.CreateTempSubdirectory().FullName;
    string mData = Directory.CreateTempSubdirectory().FullName;
    Host mHost;

    static JobTests()
    {
        // Port 0 lets the system choose a free port, and after StartAsync server.Urls reports the
        // one that was chosen.
        WebApplication server = ShareServer.Build(new string[] { "--urls", "http://127.0.0.1:0", "--store", sStore });
        server.StartAsync().Wait();
        // With the server as proxy, requests to share.example reach the local server without that
        // host being resolved.
        HttpClient.DefaultProxy = new WebProxy(server.Urls.First());
    }

    /// <summary>
    /// Job06 lowers this static to 256, and resetting it in each test keeps that limit out of later
    /// tests.
    /// </summary>
    public JobTests() { SystemInfo.maxTextureSize = 8192; }

    /// <summary>
    /// A test may call this again to restart on another platform. The new host reuses the same data
    /// folder, so files saved earlier stay there.
    /// </summary>
    void Start(RuntimePlatform platform, bool camera = false) { mHost = new Host(platform, mData, camera); }

    /// <summary>
    /// Commands run in order and only the screen after the last one is returned, so assertions see
    /// the final state. For example, "open …;click X" returns the screen after the click.
    /// </summary>
    string Do(string commands)
    {
        string screen = null;
        foreach (string command in commands.Split(';'))
        {
            screen = mHost.Do(command);
        }
        return screen;
    }

    /// <summary>
    /// ffmpeg must be on the PATH. lavfi makes a generated test pattern the input, -y overwrites an
    /// existing file, and the exit code is not checked.
    /// </summary>
    static void Ffmpeg(string input, string options, string file)
    {
        Process.Start("ffmpeg", "-nostdin -v error -y -f lavfi -i " + input + " " + options + " " + file).WaitForExit();
    }

    /// <summary>
    /// The height is half the width, using integer division: 400 gives 400x200, which is why a
    /// 300-wide photo shows as 300x150.
    /// </summary>
    string Photo(string name, int width)
    {
        string file = Path.Combine(mData, name);
        Ffmpeg("testsrc=size=" + width + "x" + width / 2, "-frames:v 1", file);
        return file;
    }

    /// <summary>
    /// Videos go to the media folder, not the data folder: 2 seconds of 320x160 at 25 frames per
    /// second, in H.264 unless another codec is given.
    /// </summary>
    string Video(string name, string codec = "libx264")
    {
        string file = CCGlobal.MEDIA_DIR + "/" + name;
        Ffmpeg("testsrc=size=320x160:rate=25", "-t 2 -pix_fmt yuv420p -c:v " + codec, file);
        return file;
    }

    /// <summary>
    /// The size is read back by decoding through the Texture2D stub. If decoding fails, the
    /// starting 2x2 bitmap is kept and the result is "2x2".
    /// </summary>
    static string Size(string jpeg)
    {
        Texture2D texture = new Texture2D(2, 2);
        texture.LoadImage(File.ReadAllBytes(jpeg));
        return texture.width + "x" + texture.height;
    }

    /// <summary>
    /// The http photo is served from the store through the proxy, and its 200x100 size shows that
    /// the downloaded bytes were decoded.
    /// </summary>
    [Fact]
    public void Job01_OpensLocalAndHttpPhotos()
    {
        Start(RuntimePlatform.WindowsPlayer);
        string screen = Do("open photo 1 " + Photo("a.jpg", 400) + " " + Photo("b.jpg", 300));
        Assert.Contains("Title: b.jpg\n      Index: 2/2", screen);
        Assert.Contains("ThreeDView showing 300x150", screen);
        File.Copy(Photo("h.jpg", 200), Path.Combine(sStore, "h.jpg"), true);
        screen = Do("click ShowPhotosView OnClickBack;open photo 0 http://share.example/files/h.jpg");
        Assert.Contains("ThreeDView showing 200x100", screen);
        Assert.DoesNotContain("SaveTexButton", screen);
    }

    /// <summary>
    /// From 3/3, "next" wraps to 1/3 and shows the first photo's 400x200 texture.
    /// </summary>
    [Fact]
    public void Job02_BrowsesWrappingAtBothEnds()
    {
        Start(RuntimePlatform.WindowsPlayer);
        Do("open photo 0 " + Photo("a.jpg", 400) + " " + Photo("b.jpg", 300) + " " + Photo("c.jpg", 200));
        Assert.Contains("Title: c.jpg\n      Index: 3/3", Do("click ShowPhotosView OpenLastPhoto"));
        string screen = Do("click ShowPhotosView OpenNextPhoto");
        Assert.Contains("Title: a.jpg\n      Index: 1/3", screen);
        Assert.Contains("ThreeDView showing 400x200", screen);
    }

    /// <summary>
    /// With gravity turned on, choosing option 0 leaves the dropdown showing 9 and the gravity
    /// toggle checked. On Windows no option reads "8", but selecting 8 still gives the 3D mode and
    /// the save button.
    /// </summary>
    [Fact]
    public void Job03_ShowModeFollowsTheDropdownAndOptionZeroResyncs()
    {
        Start(RuntimePlatform.WindowsPlayer);
        Do("open photo 0 " + Photo("a.jpg", 400));
        ThreeDView threeDView = UIController.GetInstance().mThreeDView;
        Assert.DoesNotContain(mHost.mShowPhotosView.mShowModeDropdown.options, delegate (UnityEngine.UI.Dropdown.OptionData o) { return o.text == "8"; });
        Assert.DoesNotContain("SaveTexButton", Do("select 1"));
        Assert.Equal(ThreeDView.ShowModeType.SMT_1, threeDView.mShowModeType);
        Assert.Contains("SaveTexButton", Do("select 8"));
        Assert.Equal(ThreeDView.ShowModeType.SMT_3D, threeDView.mShowModeType);
        threeDView.mIsGravity = true;
        string screen = Do("select 0");
        Assert.Contains("ShowModeDropdown = 9\n      GravityToggle [x]", screen);
    }

    /// <summary>
    /// The four leading spaces match the UI node at its depth in the printed tree, so its absence
    /// means the controls are hidden.
    /// </summary>
    [Fact]
    public void Job03_OnThePhoneModeEightHidesTheControlsAndNineAllowsAVideoSnapshot()
    {
        Start(RuntimePlatform.Android);
        Assert.DoesNotContain("SaveTexButton", Do("open video 0 " + Video("v.mp4")));
        Assert.Contains("SaveTexButton", Do("select 9"));
        Assert.DoesNotContain("    UI", Do("select 8"));
    }

    /// <summary>
    /// The first tap hides the controls. A double tap, a drag and a tap on a control leave them
    /// hidden, and only the next plain tap shows them again.
    /// </summary>
    [Fact]
    public void Job04_TapTogglesTheControlsButNotADoubleTapADragOrATapOnAControl()
    {
        Start(RuntimePlatform.WindowsPlayer);
        Do("open photo 0 " + Photo("a.jpg", 400));
        Assert.DoesNotContain("    UI", Do("tap"));
        Assert.DoesNotContain("    UI", Do("doubletap;drag;tap ui"));
        Assert.Contains("    UI", Do("tap"));
    }

    /// <summary>
    /// A width of 0 means the texture was destroyed, because the Texture stub reports 0 once
    /// OnDestroy has cleared its bitmap.
    /// </summary>
    [Fact]
    public void Job05_BackClosesTheViewerAndFreesThePhoto()
    {
        Start(RuntimePlatform.WindowsPlayer);
        Do("open photo 0 " + Photo("a.jpg", 400));
        Assert.Equal("Canvas\n  MainView\n    PreviewView\n    GalleryView\n  Toast\nUNService\n", Do("click ShowPhotosView OnClickBack"));
        Assert.Equal(0, mHost.mShowPhotosView.mImageView.GetTextureWidth());
    }

    /// <summary>
    /// On the phone with a texture limit of 256, the 400x200 PNG is saved at 256x128, keeping its
    /// 2:1 ratio. Saving from a missing file creates no JPEG.
    /// </summary>
    [Fact]
    public void Job06_SavesASnapshotOfThePanorama()
    {
        Start(RuntimePlatform.WindowsPlayer);
        Do("open photo 0 " + Photo("a.jpg", 400) + ";click ShowPhotosView OnClickSaveButton");
        Assert.Equal("400x200", Size(mData + "/a.jpg"));
        Start(RuntimePlatform.Android);
        SystemInfo.maxTextureSize = 256;
        string screen = Do("open photo 0 " + Photo("p.png", 400) + ";select 9;click ShowPhotosView OnClickSaveButton");
        Assert.Contains("ShareDialog\n      SharePlatforms", screen);
        Assert.Contains("ToastText: " + StringRes.GetStringByName("share_3d_media"), screen);
        Assert.Equal("256x128", Size(mData + "/p.jpg"));
        Do("click ShowPhotosView OnClickBack;open photo 0 " + mData + "/missing.jpg;click ShowPhotosView OnClickSaveButton");
        Assert.False(File.Exists(mData + "/missing.jpg"));
    }

    /// <summary>
    /// Cancel keeps the camera stream and online mode. OK disconnects, clears both device
    /// references, disables the service and then saves a.png as a 400x200 a.jpg.
    /// </summary>
    [Fact]
    public void Job07_SavingWhileConnectedAsksToDisconnectFirst()
    {
        Start(RuntimePlatform.WindowsPlayer, true);
        string screen = Do("open photo 0 " + Photo("a.png", 400) + ";click ShowPhotosView OnClickSaveButton;click MidDialog OnClickCancel");
        Assert.Contains("VideoStream", screen);
        Assert.False(CCGlobal.isOffLineMode);
        Assert.Contains("Message: 连接相机时无法分享", Do("click ShowPhotosView OnClickSaveButton"));
        screen = Do("click MidDialog OnClickOk");
        Assert.DoesNotContain("VideoStream", screen);
        Assert.DoesNotContain("WifiSelectView", screen);
        Assert.True(CCGlobal.isOffLineMode && CCGlobal.device == null && UNService.getInstance().mDevice == null);
        Assert.False(UNService.getInstance().enabled);
        Assert.Equal("400x200", Size(mData + "/a.jpg"));
    }

    /// <summary>
    /// After an upload the share URL ends the url file, and the store holds the PNG converted to a
    /// 400x200 JPEG. With a camera connected, the upload is refused.
    /// </summary>
    [Fact]
    public void Job08_UploadsAPhotoOnlyOffline()
    {
        Start(RuntimePlatform.WindowsPlayer);
        string screen = Do("open photo 0 " + Photo("up.png", 400) + ";click ShowPhotosView OnClickUploadMedia");
        Assert.Contains("Message: 上传成功: http://share.example/files/up.jpg", screen);
        Assert.EndsWith("\nhttp://share.example/files/up.jpg", File.ReadAllText(CCGlobal.MAIN_DIR + "/url.txt"));
        Assert.Equal("400x200", Size(sStore + "/up.jpg"));
        Start(RuntimePlatform.WindowsPlayer, true);
        Assert.Contains("Message: 连接相机时无法上传", Do("open photo 0 " + Photo("up.png", 400) + ";click ShowPhotosView OnClickUploadMedia"));
    }

    /// <summary>
    /// The thumbnail is found by the video's name with a .bmp extension and is uploaded beside it.
    /// The big file is 50*1024*1024+1 = 52428801 bytes, one byte past 50 MiB, and it never reaches
    /// the store.
    /// </summary>
    [Fact]
    public void Job09_UploadsAVideoWithItsThumbnailUnlessTooBig()
    {
        Start(RuntimePlatform.WindowsPlayer);
        File.Copy(Photo("t.jpg", 64), CCGlobal.THUMB_DIR + "/upv.bmp");
        string screen = Do("open video 0 " + Video("upv.mp4") + ";click ShowPhotosView OnClickUploadMedia");
        Assert.Contains("Message: 上传成功: http://share.example/files/upv.mp4", screen);
        Assert.True(File.Exists(sStore + "/upv.mp4") && File.Exists(sStore + "/upv.bmp"));
        using (FileStream big = File.Create(CCGlobal.MEDIA_DIR + "/big.mp4"))
        {
            big.SetLength(50 * 1024 * 1024 + 1);
        }
        Assert.Contains("ToastText: Vedio size is bigger", Do("open video 0 " + CCGlobal.MEDIA_DIR + "/big.mp4;click ShowPhotosView OnClickUploadMedia"));
        Assert.False(File.Exists(sStore + "/big.mp4"));
    }

    /// <summary>
    /// Windows uses the Ijk player and Android the hardware player, whose url is cleared on back.
    /// Writing video_hardware=0 to the preferences file then makes Android pick Ijk.
    /// </summary>
    [Fact]
    public void Job10_PlaysInThePlayerThatThePlatformAndThePreferenceChoose()
    {
        Start(RuntimePlatform.WindowsPlayer);
        Assert.Contains("    VideoView", Do("open video 0 " + Video("v.mp4")));
        Assert.IsType<IjkMediaPlayerCtrl>(ShowPhotosView.mMediaPlayerCtrl);
        Start(RuntimePlatform.Android);
        Do("open video 0 " + Video("v.mp4"));
        MediaPlayerCtrl player = Assert.IsType<MediaPlayerCtrl>(ShowPhotosView.mMediaPlayerCtrl);
        Do("click ShowPhotosView OnClickBack");
        Assert.Null(player.mUrl);
        File.WriteAllText(mData + "/playerprefs.txt", "video_hardware=0\n");
        Do("open video 0 " + Video("v.mp4"));
        Assert.IsType<IjkMediaPlayerCtrl>(ShowPhotosView.mMediaPlayerCtrl);
    }

    /// <summary>
    /// An H.265 video in an mkv file ends up in the Ijk player on Android.
    /// </summary>
    [Fact]
    public void Job11_AHardwareErrorFallsBackToTheSoftwarePlayer()
    {
        Start(RuntimePlatform.Android);
        Do("open video 0 " + Video("v.mkv", "libx265"));
        Assert.IsType<IjkMediaPlayerCtrl>(ShowPhotosView.mMediaPlayerCtrl);
    }

    /// <summary>
    /// On Windows with scale 0.5, the 320x160 first frame is saved at 160x80. With
    /// video_hardware=1, the same click shows the hardware message instead.
    /// </summary>
    [Fact]
    public void Job12_SavesTheFirstFrameScaledUnlessHardwareDecodingIsSelected()
    {
        Start(RuntimePlatform.Android);
        Assert.Contains("Message: " + StringRes.GetStringByName("video_hardware"), Do("open video 0 " + Video("v.mp4") + ";click ShowPhotosView OnClickSaveButton"));
        Start(RuntimePlatform.WindowsPlayer);
        mHost.mShowPhotosView.transCodeScale = 0.5f;
        Do("open video 0 " + Video("v.mp4") + ";click ShowPhotosView OnClickSaveButton");
        Assert.Equal("160x80", Size(mData + "/v.jpg"));
        File.WriteAllText(mData + "/playerprefs.txt", "video_hardware=1\n");
        Assert.Contains("Message: " + StringRes.GetStringByName("video_hardware"), Do("click ShowPhotosView OnClickSaveButton"));
    }

    /// <summary>
    /// A scale of 0.5 gives a width of 320*0.5 = 160, which also names the output v_160.mp4, and
    /// the 25/1 frame rate is kept.
    /// </summary>
    [Fact]
    public void Job13_TranscodesAtTheScaledWidthAndTheFrameRate()
    {
        Start(RuntimePlatform.WindowsPlayer);
        mHost.mShowPhotosView.transCodeScale = 0.5f;
        Do("open video 0 " + Video("v.mp4") + ";click ShowPhotosView OnClickTransCodingButton");
        Dictionary<string, string> probe = UNJni.Probe(CCGlobal.MEDIA_DIR + "/v_160.mp4");
        Assert.Equal("160", probe["width"]);
        Assert.Equal("25/1", probe["avg_frame_rate"]);
    }

    /// <summary>
    /// On Android the video is copied into the DCIM folder under the data folder.
    /// </summary>
    [Fact]
    public void Job14_SavesTheVideoToTheGallery()
    {
        Start(RuntimePlatform.Android);
        Do("open video 0 " + Video("v.mp4") + ";click ShowPhotosView OnClickVideoSaveButton");
        Assert.True(File.Exists(mData + "/DCIM/v.mp4"));
    }

    /// <summary>
    /// Confirming the hardware-info dialog opens the gallery settings and closes the viewer.
    /// </summary>
    [Fact]
    public void Job15_HardwareInfoLeadsToTheGallerySettings()
    {
        Start(RuntimePlatform.WindowsPlayer);
        Do("open photo 0 " + Photo("a.jpg", 400) + ";click ShowPhotosView OnClickVideoHardwareInfoBuffon");
        string screen = Do("click MidDialog OnClickOk");
        Assert.Contains("GalleryView\n      GallerySettings", screen);
        Assert.DoesNotContain("ShowPhotosView", screen);
    }
}
