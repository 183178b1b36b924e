/*
 * Loads profile and QR images by URL (http or file://) into UI images, showing loadingSprite until
 * the image has arrived and keeping every loaded sprite by URL. reload skips the kept sprite.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WebImageCache : MonoBehaviour
{
    /// <summary>
    /// Created on first use of Instance. The test `!instance` is Unity's destroyed-object check, so
    /// a destroyed cache is rebuilt with an empty dictionary and no loadingSprite.
    /// </summary>
    static WebImageCache instance;
    public static WebImageCache Instance
    {
        get
        {
            if (!instance)
            {
                var cacheObject = new GameObject("_WebImageCache");
                DontDestroyOnLoad(cacheObject);
                instance = cacheObject.AddComponent<WebImageCache>();
            }
            return instance;
        }
    }

    public Sprite loadingSprite;
    Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

    /// <summary>
    /// A kept sprite is shown at once only when url is non-empty and reload is false. Otherwise
    /// target shows loadingSprite and, unless url is empty, a download starts on the shared
    /// instance. Example: GetSprite(u, ref img, true) ignores sprites[u] and fetches again.
    /// </summary>
    public static void GetSprite(string url, ref Image target, bool reload = false)
    {
        Sprite sprite;
        if (!string.IsNullOrEmpty(url) && !reload && Instance.sprites.TryGetValue(url, out sprite))
        {
            target.sprite = sprite;
            return;
        }

        target.sprite = Instance.loadingSprite;
        if (!string.IsNullOrEmpty(url))
        {
            Instance.StartCoroutine(Instance.Load(url, target));
        }
    }

    IEnumerator Load(string url, Image target)
    {
        WWW www = new WWW(url);
        yield return www;

        // On an error nothing is kept, and target keeps showing loadingSprite.
        if (string.IsNullOrEmpty(www.error))
        {
            // The 2x2 size is only a placeholder; LoadImageIntoTexture resizes the texture to the
            // image.
            Texture2D tex = new Texture2D(2, 2);
            www.LoadImageIntoTexture(tex);
            Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            // Replaces any sprite already kept for url, so a reload also refreshes the cache.
            sprites[url] = sprite;
            // The Image may have been destroyed while the download was waiting.
            if (target)
            {
                target.sprite = sprite;
            }
        }
    }
}
