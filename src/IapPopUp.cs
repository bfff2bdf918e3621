/*
 * The shop popup: OnClickBuy maps a button index to an UnlockManager product id and asks
 * UnlockManager to buy it. Instance names the open shop, which other screens check before taking
 * touch input.
 */
using UnityEngine;

public class IapPopUp : BasePopUp
{
    public enum IapShopType
    {
        Full_Content,
        Full_Level
    }

    public static IapPopUp Instance;

    void Awake()
    {
        Instance = this;
    }

    // product: 0 full version, 1 all content, 2 all levels, 3 no ads.
    public void OnClickBuy(int product)
    {
        string[] productIds = { UnlockManager.full_version, UnlockManager.all_content, UnlockManager.all_level, UnlockManager.no_ads };
        UnlockManager.instance.Purchase(productIds[product]);
    }

    public void OnClickRestore()
    {
        UnlockManager.instance.RestorePurchases();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
