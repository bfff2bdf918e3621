// Stand-in for the maker's SDK native plug-ins: quitting and the store (purchase, restore), logging what was asked.
using System;
using System.Collections.Generic;
using UnityEngine;

public class PluginManager
{
    static readonly PluginManager s_Instance = new PluginManager();

    // Whether the store answers "paid". Unpaid unless a test sets it; the host's reset makes it unpaid again.
    public bool answerPaid;

    // The products bought while the store answered paid: what a restore gives back.
    readonly List<string> m_Bought = new List<string>();

    static PluginManager()
    {
        EngineHost.Resetting += () =>
        {
            s_Instance.answerPaid = false;
            s_Instance.m_Bought.Clear();
        };
    }

    public static PluginManager Instance
    {
        get { return s_Instance; }
    }

    public void QuitGame()
    {
        Debug.Log("[SDK] PluginManager.QuitGame()");
        Application.Quit();
    }

    // Answers at once with the product id and whether it was paid.
    public void Purchase(string productId, Action<string, bool> onResult)
    {
        bool paid = answerPaid;
        Debug.Log("[SDK] PluginManager.Purchase(\"" + productId + "\") -> " + (paid ? "paid" : "unpaid"));
        if (paid && !m_Bought.Contains(productId))
        {
            m_Bought.Add(productId);
        }
        if (onResult != null)
        {
            onResult(productId, paid);
        }
    }

    // Answers at once with the products to restore: none unless the store answers paid.
    public void RestorePurchases(Action<string[]> onRestored)
    {
        string[] restored = answerPaid ? m_Bought.ToArray() : new string[0];
        Debug.Log("[SDK] PluginManager.RestorePurchases() -> " + restored.Length + " product(s)");
        if (onRestored != null)
        {
            onRestored(restored);
        }
    }
}
