/*
 * Replays the home logo's "kick" animation with music and a hit sound on click, then disables
 * itself for 1.5 s so that clicks during the animation are ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;

public class LogoController : MonoBehaviour, IPointerClickHandler
{
    float m_StartScale;

	void Start ()
    {
        m_StartScale = transform.localScale.x;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        enabled = false;
        AudioManager.Instance.PlayMusic("Home/femalelogo0012");
        HomePageManager.Instance.logoAnimator.Play("kick");
        StartCoroutine(WaitClickFinish());
        AudioManager.Instance.PlaySoundEffect("Home/logohit");
    }

    public IEnumerator WaitClickFinish()
    {
        yield return new WaitForSeconds(1.5f);
        enabled = true;
    }
	
}
