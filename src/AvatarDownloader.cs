/*
 * Downloads a texture from a URL and passes it to a callback, using one temporary GameObject per
 * request. Download creates the object and stores the URL and callback. Unity then calls Start,
 * which keeps the object across scene loads and runs a coroutine that waits for room, fetches the
 * texture, calls back and destroys the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AvatarDownloader : MonoBehaviour
{
    private static readonly LinkedList<AvatarDownloader> AvatarDownloaders = new LinkedList<AvatarDownloader>();

    public static readonly int MaxAvatarDownloaderCount = 5;

    private Action<Texture2D> _callback;
    private string _url;

    public static void Download(string url, Action<Texture2D> callback)
    {
        if (callback == null)
            return;

        if (string.IsNullOrEmpty(url))
        {
            callback(null);
            return;
        }

        GameObject newObject = new GameObject("AvatarDownloader");
        AvatarDownloader currentAvatarDownloader = newObject.AddComponent<AvatarDownloader>();
        currentAvatarDownloader._url = url;
        currentAvatarDownloader._callback = callback;
    }

    void Start()
    {
        DontDestroyOnLoad(gameObject);
        StartCoroutine(DownloadAvatar());
    }

    private IEnumerator DownloadAvatar()
    {
        // Polls once a second while the shared list holds more than the limit. The list is static,
        // so it counts downloads across every instance.
        while (AvatarDownloaders.Count > MaxAvatarDownloaderCount)
        {
            yield return new WaitForSeconds(1.0f);
        }
        AvatarDownloaders.AddLast(this);

        WWW www = new WWW(_url);
        yield return www;

        AvatarDownloaders.Remove(this);
        _callback(www.texture);
        Destroy(gameObject);
    }
}
