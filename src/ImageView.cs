/*
 * Loads one photo into a Texture2D and hands it to ThreeDView, keeping ownership until the next
 * load or DestroyTexture. OpenPhoto is a coroutine: for web URLs it waits on the request across
 * frames, and for local paths it reads the file at once.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Experimental.Networking;

public class ImageView : MonoBehaviour
{
    private Texture2D mTexture = null;

    // Loads a local path or an http URL and hands the photo to ThreeDView.
    public IEnumerator OpenPhoto(string url)
    {
        byte[] data = null;
        // The previous texture is destroyed first, so ThreeDView's copy of it stops showing until
        // the new photo arrives.
        DestroyTexture();
        if (url.ToLower().Contains("http://"))
        {
            UnityWebRequest www = UnityWebRequest.Get(url);
            yield return www.Send();
            if (www.isError)
            {
                Debug.LogError("OpenPhoto Error:" + www.error);
                www.Dispose();
                yield break;
            }
            data = www.downloadHandler.data;
            www.Dispose();
        }
        else
        {
            data = File.ReadAllBytes(url);
        }
        // The 2x2 size is a placeholder; LoadImage resizes the texture to the picture.
        mTexture = new Texture2D(2, 2);
        mTexture.LoadImage(data);
        UIController.GetInstance().mThreeDView.mTexture = mTexture;
    }

    public int GetTextureWidth()
    {
        return mTexture ? mTexture.width : 0;
    }

    public void DestroyTexture()
    {
        if (mTexture)
        {
            Destroy(mTexture);
        }
        mTexture = null;
    }
}
