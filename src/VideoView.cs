using UnityEngine;

public class VideoView : MonoBehaviour
{
    // Shows the video controls.
    public void Open()
    {
        this.gameObject.SetActive(true);
    }
}
