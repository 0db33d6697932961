/*
 * Shows the share dialog with the shared media's URL; SetPlatformShow toggles its platform list
 * separately.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShareDialog : MonoBehaviour
{
    public GameObject mPlatformObj;
    public Text       mUrlText;

    public void SetPlatformShow(bool show)
    {
        mPlatformObj.SetActive(show);
    }

    public void Show(bool isConnectedDevice, string url)
    {
        mUrlText.text = url;
        this.gameObject.SetActive(true);
    }
}
