/*
 * Holds the preview and gallery views of the main screen.
 */
using UnityEngine;

public class MainView : MonoBehaviour
{
    public PreviewView mPreviewView;
    public GalleryView mGalleryView;
}
