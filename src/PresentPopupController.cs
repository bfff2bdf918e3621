using UnityEngine;

// The level's reward; closing it leads back to the map.
public class PresentPopupController : BasePopUp
{
    protected override void OnShow()
    {
        base.OnShow();
        AudioManager.Instance.PlaySoundEffect(AudioManager.UI_EFFECT_PATH + "shiny");
    }

    protected override void OnClose()
    {
        base.OnClose();
        Loading.Create(UnlockManager.MAP_PAGE, 0f);
    }
}
