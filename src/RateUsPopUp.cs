/*
 * Marks the rating as used, opens rateUrl, then closes.
 */
using UnityEngine;

public class RateUsPopUp : BasePopUp
{
    public string rateUrl;

    public void OnClickRate()
    {
        UnlockManager.instance.SetRateUsed();
        Application.OpenURL(rateUrl);
        Close();
    }
}
