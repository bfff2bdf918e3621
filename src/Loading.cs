using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class Loading : MonoBehaviour
{
    public static Loading current;
    public static string prevSceneName = string.Empty;

    public bool isLaunchLoading;
    public float nextDelay = 0.5f;

    string m_SceneName;
    GameObject m_Screen;

    // coverAtOnce: the loading screen covers the page at once, or only once the delay is over.
    public static Loading Create(string sceneName, float delay, bool coverAtOnce = true)
    {
        GameObject go = new GameObject("Loading");
        DontDestroyOnLoad(go);
        GameObject screen = new GameObject("Screen");
        screen.transform.SetParent(go.transform);
        screen.SetActive(coverAtOnce);
        Loading loading = go.AddComponent<Loading>();
        loading.m_SceneName = sceneName;
        loading.m_Screen = screen;
        current = loading;
        loading.StartCoroutine(loading.LoadScene(delay));
        return loading;
    }

    IEnumerator LoadScene(float delay)
    {
        yield return new WaitForSeconds(delay);
        m_Screen.SetActive(true);
        prevSceneName = SceneManager.GetActiveScene().name;
        SceneManager.LoadScene(m_SceneName);
    }

    // The new page has preloaded: the screen goes away nextDelay seconds later.
    public void OnPageLoaded()
    {
        StartCoroutine(Remove());
    }

    IEnumerator Remove()
    {
        yield return new WaitForSeconds(nextDelay);
        current = null;
        Destroy(gameObject);
    }
}
