// Stand-in for the maker's SDK module manager: enters the ad and promotion modules (here it only logs what was asked).
using UnityEngine;

public class ModuleManager
{
    static readonly ModuleManager s_Instance = new ModuleManager();

    public static ModuleManager Instance
    {
        get { return s_Instance; }
    }

    // show: whether the module shows itself on entering (the code passes false where it should stay hidden).
    public void EnterModule(string name, bool show = true)
    {
        Debug.Log("[SDK] ModuleManager.EnterModule(\"" + name + "\", " + show + ")");
    }
}
