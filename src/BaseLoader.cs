using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

// The small base that page managers, views and popups share: the pictures loaded from StreamingAssets/,
// kept by their path (e.g. "MapPage/Bg.jpg"), and the preload of the paths that the inspector lists.
public class BaseLoader : MonoBehaviour
{
    public static Dictionary<string, Texture2D> loadedTexture2D = new Dictionary<string, Texture2D>();
    public static Dictionary<string, Sprite> loadedSprite = new Dictionary<string, Sprite>();

    public List<string> preloadList = new List<string>();
    public Action OnPreloaded;

    public void StartPreLoad()
    {
        StartCoroutine(PreLoad());
    }

    protected IEnumerator PreLoad()
    {
        foreach (string path in preloadList)
        {
            LoadSprite(path);
            yield return null;
        }
        PreLoadComplete();
        if (OnPreloaded != null)
        {
            OnPreloaded();
        }
    }

    protected virtual void PreLoadComplete()
    {
    }

    public static Sprite LoadSprite(string path)
    {
        Sprite sprite;
        // A page may destroy a picture it was given (the party's swept rubbish): the next visit loads it anew.
        if (!loadedSprite.TryGetValue(path, out sprite) || sprite == null)
        {
            Texture2D tex = new Texture2D(2, 2);
            tex.name = path;
            tex.LoadImage(File.ReadAllBytes(Path.Combine(Application.streamingAssetsPath, path)));
            sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f);
            loadedTexture2D[path] = tex;
            loadedSprite[path] = sprite;
        }
        return sprite;
    }

    public IEnumerator LoadSpriteAndReplace(string path, SpriteRenderer target, Action<Sprite> callback = null)
    {
        yield return null;
        target.sprite = LoadSprite(path);
        if (callback != null)
        {
            callback(target.sprite);
        }
    }
}
