/*
 * Shows a message for two seconds. Each Show restarts the timer, so the last of several quick
 * messages stays its full time; Awake records the instance that getInstance returns.
 */
using UnityEngine;
using UnityEngine.UI;

public class Toast : MonoBehaviour
{
    public Text mText;
    private static Toast mInstance = null;

    void Awake()
    {
        mInstance = this;
    }

    public static Toast getInstance()
    {
        return mInstance;
    }

    public void Show(string message)
    {
        mText.text = message;
        mText.gameObject.SetActive(true);
        CancelInvoke("Hide");
        Invoke("Hide", 2.0f);
    }

    void Hide()
    {
        mText.gameObject.SetActive(false);
    }
}
