/*
 * Keeps objects as JSON text files in Unity's persistent data folder, one per file name,
 * serialised through JsonPlugin; saving overwrites any file of the same name, and every call
 * builds the path the same way.
 */
using System.IO;
using UnityEngine;

namespace DRIVE.PlayFab.Utils
{
    /// <summary>
    /// JSON files on the device, one per file name, in Application.persistentDataPath.
    /// </summary>
    public static class DeviceStorage
    {
        public static void SaveJsonToDisk(object data, string fileName)
        {
            // WriteAllText needs the folder to exist; creating one that already exists does
            // nothing.
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(GetFilePath(fileName), data.ToJson());
        }

        /// <summary>
        /// A missing file gives default.
        /// </summary>
        public static T GetJsonFromDisk<T>(string fileName)
        {
            if (!FileExists(fileName))
            {
                return default;
            }

            return File.ReadAllText(GetFilePath(fileName)).FromJson<T>();
        }

        public static void Delete(string fileName)
        {
            // Deleting a missing file does nothing.
            if (FileExists(fileName))
            {
                File.Delete(GetFilePath(fileName));
            }
        }

        public static bool FileExists(string fileName)
        {
            return File.Exists(GetFilePath(fileName));
        }

        private static string GetFilePath(string fileName)
        {
            return Path.Combine(Application.persistentDataPath, fileName);
        }
    }
}
