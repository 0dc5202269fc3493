/*
 * Writes a SaveData object to disk with BinaryFormatter, can mirror the written bytes to Steam
 * Remote Storage, and makes that object the current save in Global. LoadChanges reads no file: it
 * only installs an object already in memory as Global.currentSaveData and raises gameLoaded. Both
 * paths raise their event only after they succeed.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Steamworks;
using UnityEngine.SceneManagement;

public static class SaveLoad
{
    public static SaveFileEvents gameLoaded;
    public static SaveFileEvents gameSaved;


    #region Save
    public static bool Save(SaveData data, string path)
    {
        // This overload always uploads the new file to the Steam cloud.
        return Save(data, path, true);
    }

    public static bool Save(SaveData data, string path, bool upload)
    {
        // The given object becomes the current save and is stamped with the running build's
        // version before it is serialized, so the written file carries that version too.
        Global.currentSaveData = data;
        Global.currentSaveData.version = Application.version;

        FileStream saveFile;

        // An existing file is truncated instead of appended to, so no old bytes remain past the
        // new end.
        if (!File.Exists(path))
        {
            Debug.Log("Saving new file on path: " + path);
            saveFile = File.Create(path);
        }
        else
        {
            Debug.Log("Saving on existing file on path: " + path);
            saveFile = File.Open(path, FileMode.Truncate);
        }

        BinaryFormatter bf = new BinaryFormatter();

        try
        {
            bf.Serialize(saveFile, data);
            saveFile.Close();

            Debug.Log("SaveFile written");

            // Upload to cloud
            if (SteamManager.Initialized)
            {
                if (SteamAPI.Init())
                {
                    if (upload)
                    {
                        // The bytes are read back from disk after the stream is closed, so the
                        // cloud gets exactly what was written.
                        byte[] saveBytes = File.ReadAllBytes(path);

                        // The cloud copy is stored under the local file's name (Global.saveFile
                        // for the save file) with the same bytes as the local file.
                        if (SteamRemoteStorage.FileWrite(Path.GetFileName(path), saveBytes, saveBytes.Length))
                        {
                            Debug.Log("SaveFile upload successful");
                        }
                        else
                        {
                            Debug.LogWarning("SaveFile upload error");
                        }
                    }
                }
            }

            // A failed upload is only logged and a skipped one is silent; the save still fires
            // gameSaved and returns true.
            if (gameSaved != null)
            {
                gameSaved.Invoke();
            }

            return true;
        }
        catch (System.Runtime.Serialization.SerializationException e)
        {
            // Only serialization failures are caught here. The stream is closed so the file is not
            // held open, but the file may already be truncated or only partly written.
            saveFile.Close();

            Debug.LogWarning("SaveFile writting error: " + e.Message);

            return false;
        }
    }

    #endregion

    #region Load

    public static bool LoadChanges()
    {
        // Re-applies the current save, which in effect raises gameLoaded again for listeners.
        return LoadChanges(Global.currentSaveData);
    }

    public static bool LoadChanges(SaveData data)
    {
        try
        {
            Global.currentSaveData = data;
            Debug.Log("Load Success");
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("Load Fail: " + e.Message);

            return false;
        }

        // Listeners fire only after the assignment succeeds. With no subscribers the method still
        // returns true.
        if (gameLoaded != null)
        {
            gameLoaded.Invoke();
        }

        return true;
    }

    #endregion
}
