/*
 * Fades in a "FlashLight" child sprite when a dragged tool hovers this target, and fades it out on
 * hover-out or drop.
 */
using UnityEngine;
using DG.Tweening;

public class CakeColliderTip : MonoBehaviour
{
    public int m_Id;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnToolHover(GameObject colObj)
    {
        // Fruit never lights target 0. Card and TopBuffer objects never light any target.
        if (colObj.name.IndexOf("Fruit") != -1 && m_Id == 0)
            return;

        if (colObj.name.IndexOf("Card") != -1 || colObj.name.IndexOf("TopBuffer") != -1)
            return;

        transform.Find("FlashLight").GetComponent<SpriteRenderer>().DOFade(1, 0.5f);
    }

    public void OnToolHoverOut()
    {
        // Kills a running fade-in so the fade-out is not overridden.
        transform.Find("FlashLight").GetComponent<SpriteRenderer>().DOKill();
        transform.Find("FlashLight").GetComponent<SpriteRenderer>().DOFade(0, 0.5f);
    }

    public void OnDrop()
    {
        transform.Find("FlashLight").GetComponent<SpriteRenderer>().DOKill();
        transform.Find("FlashLight").GetComponent<SpriteRenderer>().DOFade(0, 0.5f);
    }
}
