// The host: plays Unity's part. It builds the scene as the Unity scene would, with the values that
// the inspector sets, runs the frames, takes typed commands and prints the screen.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The constructor clears PlayerLoop's static lists, so a second Host replaces the first one's
/// scene; Do and Show then work on whatever those lists hold.
/// </summary>
public class Host
{
    /// <summary>
    /// The same view that UIController.mShowPhotosView holds; the open and select commands drive it
    /// directly.
    /// </summary>
    public ShowPhotosView mShowPhotosView;

    /// <summary>
    /// camera decides whether the live stream label and WifiSelectView start active and whether a
    /// device gets connected; dataPath becomes persistentDataPath.
    /// </summary>
    public Host(RuntimePlatform platform, string dataPath, bool camera)
    {
        // Must come first: it empties the earlier scene and sets loading, so no Awake or OnEnable
        // runs while the fields below are still being wired.
        PlayerLoop.Reset();
        Application.platform = platform;
        // Set before Load, because UIController.Awake builds CCGlobal.MEDIA_DIR and THUMB_DIR from
        // it when Load sends it Awake.
        Application.persistentDataPath = dataPath;

        GameObject canvas = new GameObject("Canvas", null);
        UIController ui = canvas.AddComponent<UIController>();
        ui.mMainView = Add<MainView>("MainView", canvas, true);
        ui.mMainView.mPreviewView = Add<PreviewView>("PreviewView", ui.mMainView.gameObject, true);
        ui.mMainView.mPreviewView.mVideoStreamObj = AddText("VideoStream", ui.mMainView.mPreviewView.gameObject, "camera live stream", camera);
        ui.mMainView.mGalleryView = Add<GalleryView>("GalleryView", ui.mMainView.gameObject, true);
        ui.mMainView.mGalleryView.mSettingsObj = AddText("GallerySettings", ui.mMainView.mGalleryView.gameObject, "video_hardware", false);
        ui.mWifiSelectView = Add<WifiSelectView>("WifiSelectView", canvas, camera);
        ui.mThreeDView = Add<ThreeDView>("ThreeDView", canvas, false);

        ShowPhotosView view = Add<ShowPhotosView>("ShowPhotosView", canvas, false);
        view.gameObject.AddComponent<MediaPlayerCtrl>();
        view.gameObject.AddComponent<IjkMediaPlayerCtrl>();
        view.gameObject.AddComponent<Animation>();
        view.mUIObj = new GameObject("UI", view.gameObject);
        view.mTitle = Add<Text>("Title", view.mUIObj, true);
        view.mIndexText = Add<Text>("Index", view.mUIObj, true);
        view.mShowModeDropdown = Add<Dropdown>("ShowModeDropdown", view.mUIObj, true);
        // One option per ThreeDView.ShowModeType member, ten in all, labelled 0 to 9; Show prints
        // the label at the dropdown's value.
        for (int i = 0; i < 10; i++)
        {
            view.mShowModeDropdown.options.Add(new Dropdown.OptionData(i.ToString()));
        }
        view.mGravityToggle = Add<Toggle>("GravityToggle", view.mUIObj, true);
        view.mCamDevDirToggle = Add<Toggle>("CamDevDirToggle", view.mUIObj, true);
        view.mSaveButtonImage = Add<Image>("SaveTexButton", view.mUIObj, true);
        // The save button's object is the image's own object, so hiding one hides the other.
        view.mSaveTexButtonObj = view.mSaveButtonImage.gameObject;
        view.mShareSptire = new Sprite();
        view.mVideoToGalleryButtonObj = new GameObject("VideoToGalleryButton", view.mUIObj);
        view.mUploadMedia = new GameObject("UploadMediaButton", view.mUIObj);
        view.mVideoTransCoding = new GameObject("VideoTransCodingButton", view.mUIObj);
        view.mVideoView = Add<VideoView>("VideoView", view.gameObject, false);
        view.mImageView = Add<ImageView>("ImageView", view.gameObject, false);
        view.mShareDialog = Add<ShareDialog>("ShareDialog", view.gameObject, false);
        view.mShareDialog.mPlatformObj = AddText("SharePlatforms", view.mShareDialog.gameObject, "3D platforms", true);
        view.mShareDialog.mUrlText = Add<Text>("ShareMedia", view.mShareDialog.gameObject, true);
        ui.mShowPhotosView = mShowPhotosView = view;

        ui.mMidDialog = Add<MidDialog>("MidDialog", canvas, false);
        ui.mMidDialog.mMessage = Add<Text>("Message", ui.mMidDialog.gameObject, true);
        ui.mMidDialog.mOkButtonObj = AddText("OkButton", ui.mMidDialog.gameObject, "OK", true);
        ui.mMidDialog.mCancelButtonObj = AddText("CancelButton", ui.mMidDialog.gameObject, "Cancel", true);
        Toast toast = Add<Toast>("Toast", canvas, true);
        toast.mText = Add<Text>("ToastText", toast.gameObject, false);
        // No parent, so it is a root that Load refreshes on its own; its Awake sets the instance
        // that connectDevice below needs.
        Add<UNService>("UNService", null, true);
        // Refreshes each root, components first and then children, sending Awake and OnEnable to
        // every active object; inactive ones, such as ThreeDView and ShowPhotosView, get Awake
        // only when first activated.
        PlayerLoop.Load();

        // As the app's connect screen leaves it.
        CCGlobal.isOffLineMode = !camera;
        // UNService.getInstance is set only by the Awake that Load sent, so this has to follow
        // Load.
        CCGlobal.device = camera ? UNService.getInstance().connectDevice("camera-1") : null;
    }

    /// <summary>
    /// The active flag is set before the component is added, so when Load first refreshes it the
    /// component sees its final state; every call here runs while PlayerLoop.loading is true, so no
    /// message is sent yet.
    /// </summary>
    static T Add<T>(string name, GameObject parent, bool active) where T : Component, new()
    {
        GameObject g = new GameObject(name, parent);
        g.SetActive(active);
        return g.AddComponent<T>();
    }

    /// <summary>
    /// Returns the GameObject, not the Text, since the fields it fills are objects that scripts
    /// show and hide with SetActive.
    /// </summary>
    static GameObject AddText(string name, GameObject parent, string text, bool active)
    {
        Text label = Add<Text>(name, parent, active);
        label.text = text;
        return label.gameObject;
    }

    // Runs one command, then the frames until the scripts have nothing left to wait for (at least
    // 0.3 s, so that a tap's 0.25 s delay has passed), and returns the screen.
    public string Do(string line)
    {
        // Empty entries are dropped, so "open photo 0 a.jpg b.jpg" gives five words whatever the
        // spacing.
        string[] words = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        // An empty line becomes "" and falls to default, which throws the usage message that Main
        // prints.
        switch (words.Length == 0 ? "" : words[0])
        {
            case "open":
                // The URLs are the words from the fourth on; "open photo 1 a.jpg b.jpg" gives urls
                // [a.jpg, b.jpg] and index 1. With fewer than four words the size is negative or
                // urls[0] is missing, and the command ends with an error.
                string[] urls = new string[words.Length - 3];
                Array.Copy(words, 3, urls, 0, urls.Length);
                string[] names = Array.ConvertAll(urls, delegate (string url) { return Path.GetFileName(url); });
                mShowPhotosView.Open(words[1] == "video" ? ThreeDView.ThreeDType.TDT_SHOW_VIDEO : ThreeDView.ThreeDType.TDT_SHOW_PHOTO,
                                     names, urls, int.Parse(words[2]), urls[0].ToLower().StartsWith("http://"));
                break;
            case "click":
                // Searches every object made since Reset, active or not, and takes the first with
                // that name; an unknown name leaves target null and the command fails. The method
                // runs on the first component whose type has a public method of that name, so
                // "click MidDialog OnClickOk" calls MidDialog.OnClickOk; a name with several
                // overloads, such as MidDialog.Show, makes GetMethod throw.
                GameObject target = PlayerLoop.objects.Find(delegate (GameObject g) { return g.name == words[1]; });
                foreach (Component c in target.components)
                {
                    MethodInfo method = c.GetType().GetMethod(words[2]);
                    if (method != null)
                    {
                        // A fourth word is passed as one int argument, otherwise none; an
                        // exception inside the method arrives wrapped in
                        // TargetInvocationException, which Main unwraps.
                        method.Invoke(c, words.Length > 3 ? new object[] { int.Parse(words[3]) } : null);
                        break;
                    }
                }
                break;
            case "select":
                // The handler is called with the value read back from the dropdown.
                mShowPhotosView.mShowModeDropdown.value = int.Parse(words[1]);
                mShowPhotosView.OnShowModeChange(mShowPhotosView.mShowModeDropdown.value);
                break;
            case "tap":
                // Any second word, as in "tap ui", makes the press count as over a control; press
                // and release are at the same point.
                Press(new Vector3(100, 100, 0), words.Length > 1);
                break;
            case "doubletap":
                // Two presses back to back, four frames in all, well inside the 0.25 s that a
                // single tap waits.
                Press(new Vector3(100, 100, 0), false);
                Press(new Vector3(100, 100, 0), false);
                break;
            case "drag":
                // Released 300 pixels right of where it was pressed.
                Press(new Vector3(400, 100, 0), false);
                break;
            case "wait":
                // Parsed with the invariant culture so "0.5" works under any locale; the settle
                // below still follows.
                PlayerLoop.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            default:
                throw new ArgumentException("commands: open photo|video INDEX URL..., click OBJECT METHOD [INT], select OPTION, tap [ui], doubletap, drag, wait SECONDS");
        }
        // Runs after every command, wait included. idle counts only coroutines, not pending
        // Invokes, so a toast or timed dialog can still be on the returned screen; the loop gives
        // up after 6000 runs of at least 0.02 s each, two minutes or more.
        PlayerLoop.Run(0.3f);
        for (int i = 0; i < 6000 && !PlayerLoop.idle; i++)
        {
            PlayerLoop.Run(0.02f);
        }
        return Show();
    }

    // A press at (100, 100) and a release at the given point, in two frames.
    static void Press(Vector3 release, bool overControl)
    {
        // Holds for both frames, then is cleared so later frames do not see a pointer over a
        // control.
        EventSystem.current.pointerOverGameObject = overControl;
        Input.Set(true, false, new Vector3(100, 100, 0));
        // Frame clears the down and up flags at its end, so each is seen by exactly one frame's
        // Update.
        PlayerLoop.Frame();
        Input.Set(false, true, release);
        PlayerLoop.Frame();
        EventSystem.current.pointerOverGameObject = false;
    }

    // Each active object, indented under its parent, with its text or state.
    public string Show()
    {
        StringBuilder screen = new StringBuilder();
        foreach (GameObject g in PlayerLoop.objects)
        {
            // Walks up while each level is active; p ends null only when the whole chain is
            // active. A root counts depth 1 and gets no indent, so Canvas/ShowPhotosView/UI/Title,
            // all active, gets depth 4 and six spaces; if ShowPhotosView is inactive the walk
            // stops there and Title is left out.
            int depth = 0;
            GameObject p = g;
            for (; p != null && p.activeSelf; p = p.parent)
            {
                depth++;
            }
            if (p == null)
            {
                screen.Append(' ', depth * 2 - 2).Append(g.name);
                foreach (Component c in g.components)
                {
                    // Each component can add to the line, so an object with several, such as
                    // ShowPhotosView with its ThreeDView part, shows all of them.
                    screen.Append(c is Text ? ": " + ((Text)c).text : c is Toggle ? (((Toggle)c).isOn ? " [x]" : " [ ]") : "");
                    if (c is Dropdown)
                    {
                        screen.Append(" = " + ((Dropdown)c).options[((Dropdown)c).value].text);
                    }
                    // The implicit bool test skips a texture that has been destroyed, as ImageView
                    // does before loading the next photo.
                    if (c is ThreeDView && ((ThreeDView)c).mTexture)
                    {
                        screen.Append(" showing " + ((ThreeDView)c).mTexture.width + "x" + ((ThreeDView)c).mTexture.height);
                    }
                }
                screen.AppendLine();
            }
        }
        return screen.ToString();
    }

    public static void Main(string[] args)
    {
        RuntimePlatform platform = RuntimePlatform.WindowsPlayer;
        string data = "data";
        bool camera = false;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--platform")
            {
                // args[++i] takes the next argument as the value; with none left it throws before
                // any scene is built. Enum.Parse needs a RuntimePlatform member name, case and
                // all.
                platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), args[++i]);
            }
            else if (args[i] == "--data")
            {
                // Made absolute below, so a relative folder is resolved against the working
                // directory.
                data = args[++i];
            }
            else if (args[i] == "--camera")
            {
                camera = true;
            }
        }
        Host host = new Host(platform, Path.GetFullPath(data), camera);
        // The first screen is printed before any command is read.
        Console.Write(host.Show());
        string line;
        // Reads until the input ends.
        while ((line = Console.ReadLine()) != null)
        {
            try
            {
                Console.Write(host.Do(line));
            }
            catch (Exception e)
            {
                // One level is unwrapped so errors from click's reflection call show the script's
                // own message; the catch keeps the loop reading.
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
        }
    }
}
