/*
 * Drives a message box with optional OK and Cancel buttons, each shown only when it has an action.
 * Every Show cancels a pending timed Close, so an older timer cannot hide a newer message; the
 * timed Show sets its own Close after that.
 */
using UnityEngine;
using UnityEngine.UI;

public class MidDialog : MonoBehaviour
{
    public Text       mMessage;
    public GameObject mOkButtonObj;
    public GameObject mCancelButtonObj;
    private System.Action mOk     = null;
    private System.Action mCancel = null;

    public void Show(string message, System.Action ok)
    {
        Show(message, ok, null);
    }

    public void Show(string message, System.Action ok, System.Action cancel)
    {
        CancelInvoke("Close");
        mMessage.text = message;
        mOk           = ok;
        mCancel       = cancel;
        mOkButtonObj.SetActive(ok != null);
        mCancelButtonObj.SetActive(cancel != null);
        this.gameObject.SetActive(true);
    }

    // A message without buttons that closes itself after the given time.
    public void Show(string message, float seconds)
    {
        Show(message, null, null);
        Invoke("Close", seconds);
    }

    public void Close()
    {
        CancelInvoke("Close");
        this.gameObject.SetActive(false);
    }

    public void OnClickOk()
    {
        System.Action ok = mOk;
        Close();
        // ok is null when the dialog was shown without one; its button is then hidden.
        ok();
    }

    public void OnClickCancel()
    {
        System.Action cancel = mCancel;
        Close();
        cancel();
    }
}
