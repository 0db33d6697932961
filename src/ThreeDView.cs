using System.Collections;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public class ThreeDView : MonoBehaviour
{
    public enum ThreeDType
    {
        TDT_SHOW_PHOTO,
        TDT_SHOW_VIDEO
    }

    // The show mode dropdown's labels are parsed into this type.
    public enum ShowModeType
    {
        SMT_0,
        SMT_1,
        SMT_2,
        SMT_3,
        SMT_4,
        SMT_5,
        SMT_6,
        SMT_7,
        SMT_HIDE_UI,    // hides the controls; not offered on desktop
        SMT_3D          // its media is shared as 3D
    }

    public ShowModeType  mShowModeType     = ShowModeType.SMT_0;
    public bool          mIsGravity        = false;
    public bool          mIsCamDevDir      = false;
    public Texture       mTexture          = null;
    public static string mLastFileSavePath = null;

    public void Open(ThreeDType type, bool isPhoto)
    {
        Debug.Log("ThreeDView Open " + type);
        this.gameObject.SetActive(true);
    }

    public void Close()
    {
        this.gameObject.SetActive(false);
    }

    public void SetGravityAndCamDirToggle(Toggle gravityToggle, Toggle camDevDirToggle)
    {
        gravityToggle.isOn   = mIsGravity;
        camDevDirToggle.isOn = mIsCamDevDir;
    }

    // Renders the photo, or the video's frame at the software player's position, as a panorama of
    // width x width/2 into path/<name without extension>.jpg.
    public IEnumerator SaveTexture(ThreeDType type, string name, string path, int width, float frameRate)
    {
        mLastFileSavePath = null;
        Texture source = mTexture;
        if (type == ThreeDType.TDT_SHOW_VIDEO)
        {
            Texture2D frame = new Texture2D(2, 2);
            if (!frame.LoadImage(UNJni.UnityGetUnityFrame()))
            {
                yield break;
            }
            source = frame;
        }
        RenderTexture renderTexture = new RenderTexture(width, width / 2, 24);
        Graphics.Blit(source, renderTexture);
        RenderTexture.active = renderTexture;
        Texture2D texture = new Texture2D(width, width / 2);
        texture.ReadPixels(new Rect(0, 0, width, width / 2), 0, 0);
        texture.Apply();
        RenderTexture.active = null;

        string file = path + "/" + CCGlobal.getFileNameNoEx(name) + ".jpg";
        File.WriteAllBytes(file, texture.EncodeToJPG());
        Destroy(texture);
        Destroy(renderTexture);
        if (source != mTexture)
        {
            Destroy(source);
        }
        mLastFileSavePath = file;
        Debug.Log("SaveTexture: " + file);
    }

    // Writes the video that the software player has loaded, scaled to width, at frameRate into
    // path/<name without extension>_<width>.mp4.
    public IEnumerator TranseCode(ThreeDType type, string name, string path, int width, float frameRate)
    {
        string file = path + "/" + CCGlobal.getFileNameNoEx(name) + "_" + width + ".mp4";
        bool done = false;
        Thread thread = new Thread(delegate () { done = UNJni.UnityTranseCode(file, width, frameRate); });
        thread.Start();
        while (thread.IsAlive)
        {
            yield return null;
        }
        Toast.getInstance().Show(done ? "TranseCode done: " + file : "TranseCode failed!");
    }

    public void SaveToGallery(string path, bool isVideo, bool isShare)
    {
        UNJni.UnitySaveToGallery(path);
        Toast.getInstance().Show("Saved to the gallery: " + Path.GetFileName(path));
    }
}
