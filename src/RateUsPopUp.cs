using UnityEngine;

public class RateUsPopUp : BasePopUp
{
    public string rateUrl;

    public void OnClickRate()
    {
        UnlockManager.instance.SetRateused();
        Application.OpenURL(rateUrl);
        Close();
    }
}
