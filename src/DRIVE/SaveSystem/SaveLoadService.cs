/*
 * Stores objects as files named after a key under Unity's persistent data path. It writes either
 * indented Newtonsoft JSON or JsonPlugin's compressed text. The save methods check their input,
 * create the folder and log failures without throwing. The load methods return the caller's
 * default for a blank key or a missing file. Both pairs build the same path from a key, so a plain
 * save and a compressed save under one key overwrite each other's file.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using DRIVE.PlayFab.Utils;
namespace DRIVE.SaveSystem
{
    public sealed class SaveLoadService : ISaveLoadService
    {
        private const string FileFormat = ".json";
        private static string customPathInEditor = "Assets/Saves";

        public void Save<TData>(TData data, string key)
        {
            if (string.IsNullOrWhiteSpace(key) || data == null)
            {
                // The key is tested first, so when both the key and the data are invalid only the
                // key problem is reported.
                Debug.LogError($"Save operation failed: {(string.IsNullOrWhiteSpace(key) ? "Key is null or whitespace." : "Data is null.")}");
                return;
            }

            try
            {
                string filePath = GetFilePath(key);
                // GetDirectoryName returns null only for a root path; the exception thrown then is
                // caught below and logged like any write failure.
                Directory.CreateDirectory(Path.GetDirectoryName(filePath) ?? throw new InvalidOperationException());
                // WriteAllText replaces any existing file, so each save fully overwrites the
                // previous one for that key.
                File.WriteAllText(filePath, JsonConvert.SerializeObject(data, Formatting.Indented));
                Debug.Log("Saved in " + filePath);
            }
            catch (Exception ex)
            {
                Debug.LogError($"Error when saving data: {ex.Message}");
            }
        }

        public TData Load<TData>(string key, TData defaultValue = default)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                Debug.LogError("Load operation failed: Key is null or whitespace.");
                return defaultValue;
            }

            string filePath = GetFilePath(key);
            // A missing file is not logged; it is treated as the normal first-run case.
            if (!File.Exists(filePath))
            {
                return defaultValue;
            }

            // This call is outside any try block, so read or parse errors reach the caller instead
            // of falling back to the default.
            return JsonConvert.DeserializeObject<TData>(File.ReadAllText(filePath));
        }
        
        public void SaveCompressed<TData>(TData data, string key)
        {
            if (string.IsNullOrWhiteSpace(key) || data == null)
            {
                UnityEngine.Debug.LogError($"Save operation failed: {(string.IsNullOrWhiteSpace(key) ? "Key is null or whitespace." : "Data is null.")}");
                return;
            }

            try
            {
                string filePath = GetFilePath(key);
                Directory.CreateDirectory(Path.GetDirectoryName(filePath) ?? throw new InvalidOperationException());
                // Writes to the same path as Save: the key "career" ends up at
                // persistentDataPath/career.json either way.
                File.WriteAllText(filePath, JsonPlugin.ToJsonCompress(data));
                UnityEngine.Debug.Log("Saved in " + filePath);
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError($"Error when saving data: {ex.Message}");
            }
        }

        public TData LoadCompressed<TData>(string key, TData defaultValue = default)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                UnityEngine.Debug.LogError("Load operation failed: Key is null or whitespace.");
                return defaultValue;
            }

            string filePath = GetFilePath(key);
            if (!File.Exists(filePath))
            {
                return defaultValue;
            }

            // As in Load, decompression or parse errors propagate to the caller.
            return JsonPlugin.FromJsonDecompress<TData>(File.ReadAllText(filePath));
        }
        
        private static string GetFilePath(string key)
        {
            // A key may contain folders: "saves/slot1" becomes
            // persistentDataPath/saves/slot1.json, which is why both save methods create the
            // directory first.
            return Path.Combine(Application.persistentDataPath, key + FileFormat);
        }
    }
}
