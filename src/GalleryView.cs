using UnityEngine;

public class GalleryView : MonoBehaviour
{
    public GameObject mSettingsObj;

    // Opens the gallery's settings panel.
    public void OnClickFileTopRightButton()
    {
        mSettingsObj.SetActive(true);
    }
}
