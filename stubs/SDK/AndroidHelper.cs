// Stand-in for the maker's SDK Android bridge: the store plug-in's Java object (reached only on Android, never here).
using UnityEngine;

public static class AndroidHelper
{
    public static JavaObject getIapManagerAndroidObject()
    {
        Debug.Log("[SDK] AndroidHelper.getIapManagerAndroidObject()");
        return new JavaObject();
    }

    // The Java object's static fields: none here, so each reads as its default.
    public sealed class JavaObject
    {
        public T GetStatic<T>(string field)
        {
            Debug.Log("[SDK] AndroidHelper.JavaObject.GetStatic(\"" + field + "\")");
            return default(T);
        }
    }
}
