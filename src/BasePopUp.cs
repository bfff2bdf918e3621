using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using DG.Tweening;

public class BasePopUp : BaseLoader
{
    const float CLOSE_TIME = 0.3f;

    public UnityEvent onCloseEvent = new UnityEvent();

    // Instantiates the popup's prefab from Resources and grows it from the given object.
    public static T Show<T>(string prefabName, Transform from = null) where T : BasePopUp
    {
        GameObject go = Instantiate(Resources.Load<GameObject>(prefabName));
        BasePopUp popUp = go.GetComponent<BasePopUp>();
        popUp.StartCoroutine(popUp.PlayShow(from));
        return go.GetComponent<T>();
    }

    IEnumerator PlayShow(Transform from)
    {
        Vector3 position = transform.position;
        Vector3 scale = transform.localScale;
        if (from != null)
        {
            transform.position = from.position;
        }
        transform.localScale = Vector3.zero;
        transform.DOMove(position, 0.3f);
        yield return transform.DOScale(scale, 0.3f).SetEase(Ease.OutBack).WaitForCompletion();
        OnShow();
    }

    void Start()
    {
        OnStart();
    }

    protected virtual void OnStart()
    {
    }

    protected virtual void OnShow()
    {
    }

    // The popup shrinks away and is destroyed once it is gone (what the popup still plays meanwhile goes on).
    public virtual void Close()
    {
        OnClose();
        onCloseEvent.Invoke();
        transform.DOScale(Vector3.zero, CLOSE_TIME).SetEase(Ease.InBack);
        Destroy(gameObject, CLOSE_TIME);
    }

    protected virtual void OnClose()
    {
    }

    protected virtual void OnDestroy()
    {
    }

    protected virtual void OnUnlockContents()
    {
    }
}
