/*
 * Start preloads preloadList, then calls Init, then tells any current Loading screen that the page
 * is ready and waits for it before OnLoadingRemoved.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BasePageManager : BaseLoader
{
    public static Dictionary<string, object> sharedData = new Dictionary<string, object>();

    void Start()
    {
        StartCoroutine(StartPage());
    }

    IEnumerator StartPage()
    {
        yield return PreLoad();
        Init();
        if (Loading.current != null)
        {
            Loading.current.OnPageLoaded();
            // Loading.current turns null once that screen removes itself.
            while (Loading.current != null)
            {
                yield return null;
            }
        }
        OnLoadingRemoved();
    }

    protected virtual void Init()
    {
    }

    protected virtual void OnLoadingRemoved()
    {
    }
}
