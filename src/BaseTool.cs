/*
 * At Start, a locked tool checks the purchase its iapShopType names: levels for Full_Level,
 * contents otherwise. It unlocks itself if that was bought; otherwise the lock icon just mirrors
 * isLocked.
 */
using UnityEngine;
using UnityEngine.EventSystems;

// A tool that a purchase unlocks; locked, a tap opens the shop.
public class BaseTool : MonoBehaviour, IPointerClickHandler
{
    public IapPopUp.IapShopType iapShopType;
    public bool isLocked;
    public GameObject lockIcon;

    void Start()
    {
        bool bought = iapShopType == IapPopUp.IapShopType.Full_Level ? UnlockManager.instance.IsLevelsUnlocked() : UnlockManager.instance.IsContentsUnlocked();
        if (isLocked && bought)
        {
            Unlock();
        }
        else if (lockIcon != null)
        {
            lockIcon.SetActive(isLocked);
        }
    }

    public void Unlock()
    {
        isLocked = false;
        if (lockIcon != null)
        {
            lockIcon.SetActive(false);
        }
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if (isLocked)
        {
            // The shop grows out of this tool's position.
            BasePopUp.Show<IapPopUp>("IapPopUp", transform);
        }
    }
}
