/*
 * A yes/no popup: CreateAlert instantiates it, the caller passes the text and callback to Show,
 * and either button closes it before calling back with the answer.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ConfirmPopUpController : BasePopUp
{
    public static ConfirmPopUpController instance;

    public Text txtInfo;
    Action<bool> m_Callback;

    public static ConfirmPopUpController CreateAlert()
    {
        return Show<ConfirmPopUpController>("ConfirmPopUp");
    }

    void Awake()
    {
        instance = this;
    }

    public void Show(string text, Action<bool> callback)
    {
        txtInfo.text = text;
        m_Callback = callback;
    }

    public void OnClickYes()
    {
        Answer(true);
    }

    public void OnClickNo()
    {
        Answer(false);
    }

    void Answer(bool yes)
    {
        Close();
        if (m_Callback != null)
        {
            m_Callback(yes);
        }
    }

    /// <summary>
    /// Clears instance only if no newer popup has replaced it.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (instance == this)
        {
            instance = null;
        }
    }
}
