/*
 * A single object, made on first use, whose methods read and write PlayerPrefs keys, each setter
 * saving at once. currentLv lives in memory, kept at 1 or more, and reaches PlayerPrefs only
 * through SaveCurrentLv or ResetMapLevel. Purchase and RestorePurchases hand product IDs to
 * PluginManager, whose callback marks each product bought and sends OnUnlockContents or
 * OnUnlockLevels to the open pages and popups.
 */
using UnityEngine;
using System;

// The map progress and the purchases, both kept in PlayerPrefs.
public class UnlockManager
{
    public static string full_version = string.Empty;
    public static string all_content = string.Empty;
    public static string all_level = string.Empty;
    public static string no_ads = string.Empty;

    public static readonly string[] LEVEL_NAME_LIST = { "ClassRoom", "MakeCake", "Level3", "PartyDecoa", "Spa" };
    public const int LEVEL_MAKECAKE = 1;
    public const string MAP_PAGE = "MapPage";

    static UnlockManager s_Instance;
    /// <summary>
    /// Stays 1 until Init reads the saved value.
    /// </summary>
    static int s_CurrentLv = 1;

    public static UnlockManager instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new UnlockManager();
            }
            return s_Instance;
        }
    }

    public static int currentLv
    {
        get { return s_CurrentLv; }
        // 0 or a negative value becomes 1.
        set { s_CurrentLv = Math.Max(1, value); }
    }

    public void Init()
    {
        // Must run before currentLv shows the saved level; with no saved key it stays 1.
        currentLv = PlayerPrefs.GetInt("CurrentLv", 1);
    }

    #region map progress
    public int GetUnlockMapLevel()
    {
        return PlayerPrefs.GetInt("UnlockMapLevel", 1);
    }

    public void SetMapLevel(int level)
    {
        PlayerPrefs.SetInt("UnlockMapLevel", level);
        PlayerPrefs.Save();
    }

    public void ResetMapLevel()
    {
        currentLv = 1;
        // Written without a Save call of its own; the Save inside SaveCurrentLv writes both keys.
        PlayerPrefs.SetInt("UnlockMapLevel", 1);
        SaveCurrentLv();
    }

    public void SaveCurrentLv()
    {
        PlayerPrefs.SetInt("CurrentLv", currentLv);
        PlayerPrefs.Save();
    }

    public void SaveLvCompleteCount()
    {
        // Read, add one and write back, so each call counts one more finished level.
        PlayerPrefs.SetInt("LvCompleteCount", GetLvCompleteCount() + 1);
        PlayerPrefs.Save();
    }

    public int GetLvCompleteCount()
    {
        return PlayerPrefs.GetInt("LvCompleteCount", 0);
    }

    public bool GetRateUsed()
    {
        return PlayerPrefs.GetInt("RateUsed", 0) == 1;
    }

    public void SetRateUsed()
    {
        PlayerPrefs.SetInt("RateUsed", 1);
        PlayerPrefs.Save();
    }

    public bool IsFirstEnterLevel1()
    {
        return PlayerPrefs.GetInt("FristEnterLevel1", 0) == 0;
    }

    public void SetFirstEnterLevel1(int value)
    {
        PlayerPrefs.SetInt("FristEnterLevel1", value);
        PlayerPrefs.Save();
    }

    // 1: finished, its scene on the map not yet seen; 2: seen.
    public void SetLevelFinished(int level)
    {
        // Only a level still at 0 moves to 1, so a level already seen (2) is not marked unseen
        // again.
        if (PlayerPrefs.GetInt("FinishLevel" + level, 0) == 0)
        {
            PlayerPrefs.SetInt("FinishLevel" + level, 1);
            PlayerPrefs.Save();
        }
    }

    public bool IsFirstFinishLevel4()
    {
        // Answers true once: the first check after level 4 is finished moves it to 2, and later
        // checks return false.
        if (PlayerPrefs.GetInt("FinishLevel4", 0) != 1)
        {
            return false;
        }
        PlayerPrefs.SetInt("FinishLevel4", 2);
        PlayerPrefs.Save();
        return true;
    }

    public bool IsFinishLevel5()
    {
        // Both 1 (not yet seen) and 2 (seen) count as finished.
        return PlayerPrefs.GetInt("FinishLevel5", 0) > 0;
    }
    #endregion

    #region purchases
    bool IsPurchased(string productId)
    {
        // A product counts as bought when its key "iap_" + productId holds 1.
        return PlayerPrefs.GetInt("iap_" + productId, 0) == 1;
    }

    public bool IsContentsUnlocked()
    {
        return IsPurchased(full_version) || IsPurchased(all_content);
    }

    public bool IsLevelsUnlocked()
    {
        return IsPurchased(full_version) || IsPurchased(all_level);
    }

    public void Purchase(string productId)
    {
        PluginManager.Instance.Purchase(productId, OnPurchased);
    }

    public void RestorePurchases()
    {
        PluginManager.Instance.RestorePurchases(productIds =>
        {
            foreach (string productId in productIds)
            {
                // Each restored product goes through the same path as a paid one, so the open
                // screens are told as well.
                OnPurchased(productId, true);
            }
        });
    }

    void OnPurchased(string productId, bool paid)
    {
        if (!paid)
        {
            return;
        }
        PlayerPrefs.SetInt("iap_" + productId, 1);
        PlayerPrefs.Save();
        // The full version unlocks both, so both messages go out for it.
        if (productId == full_version || productId == all_content)
        {
            Announce("OnUnlockContents");
        }
        if (productId == full_version || productId == all_level)
        {
            Announce("OnUnlockLevels");
        }
    }

    // Tells the open page and popups.
    static void Announce(string message)
    {
        // FindObjectsOfType finds only active objects, so pages and popups that are hidden at the
        // time are not told.
        foreach (GamePageManager page in UnityEngine.Object.FindObjectsOfType<GamePageManager>())
        {
            page.SendMessage(message);
        }
        foreach (BasePopUp popUp in UnityEngine.Object.FindObjectsOfType<BasePopUp>())
        {
            popUp.SendMessage(message);
        }
    }
    #endregion
}
