/*
 * LoadFile returns null for a missing file, SaveFile creates the folder and overwrites, and
 * DelFile ignores a missing file.
 */
using UnityEngine;
using System.IO;

// Files kept under Application.persistentDataPath.
public static class FileUtil
{
    /// <summary>
    /// fileName may include subfolders, but SaveFile creates only the top folder.
    /// </summary>
    static string PathOf(string fileName)
    {
        return Path.Combine(Application.persistentDataPath, fileName);
    }

    public static byte[] LoadFile(string fileName)
    {
        return File.Exists(PathOf(fileName)) ? File.ReadAllBytes(PathOf(fileName)) : null;
    }

    public static void SaveFile(string fileName, byte[] data)
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllBytes(PathOf(fileName), data);
    }

    public static void DelFile(string fileName)
    {
        if (File.Exists(PathOf(fileName)))
        {
            File.Delete(PathOf(fileName));
        }
    }
}
