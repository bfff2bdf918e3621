// Stand-in for the maker's SDK Android bridge: the store plug-in's Java object (reached only on Android, never here).
using UnityEngine;

public static class AndroidHelper
{
    public static AndroidJavaObject getIapManagerAndroidObject()
    {
        Debug.Log("[SDK] AndroidHelper.getIapManagerAndroidObject()");
        return new AndroidJavaObject();
    }
}
