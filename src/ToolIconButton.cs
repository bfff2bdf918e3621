/*
 * A locked icon leaves clicks to BaseTool's handling; once it is unlocked, a click invokes onClick
 * instead, and Unlock(true) also plays the shiny UI sound.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ToolIconButton : BaseTool
{
    public UnityEvent onClick = new UnityEvent();   // the icon's action once it is unlocked

    // showEffect: the unlock sparkles.
    public void Unlock(bool showEffect)
    {
        Unlock();
        if (showEffect)
        {
            AudioManager.Instance.PlaySoundEffect(AudioManager.UI_EFFECT_PATH + "shiny");
        }
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        if (isLocked)
        {
            base.OnPointerClick(eventData);
        }
        else
        {
            onClick.Invoke();
        }
    }
}
