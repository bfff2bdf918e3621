// Stand-in for the maker's SDK analytics: reports that the game was entered (here it only logs it).
using UnityEngine;

public class GlobalManager
{
    static readonly GlobalManager s_Instance = new GlobalManager();

    public static GlobalManager Instance
    {
        get { return s_Instance; }
    }

    public void SendEnterGame()
    {
        Debug.Log("[SDK] GlobalManager.SendEnterGame()");
    }
}
