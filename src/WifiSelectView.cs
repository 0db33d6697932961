/*
 * Closes the Wi-Fi selection screen by deactivating its object.
 */
using UnityEngine;

public class WifiSelectView : MonoBehaviour
{
    public void CloseWifi()
    {
        this.gameObject.SetActive(false);
    }
}
