/*
 * Reads a share server JSON reply into its status, content, pic and url fields.
 */
using UnityEngine;

[System.Serializable]
public class PostResponse
{
    public int    status;
    public string content;
    public string pic;
    public string url;

    public static PostResponse CreateFromJSON(string jsonString)
    {
        return JsonUtility.FromJson<PostResponse>(jsonString);
    }
}
