using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Steamworks;
using UnityEngine;

/// <summary>
/// Brings the save in at the menu's first start: the Steam Cloud copy when there is one, else the
/// local file, else fresh data.
/// </summary>
public class SteamSync : MonoBehaviour
{
    public static bool syncEnded;

    public void CloudSync()
    {
        syncEnded = false;
        byte[] saveBytes = null;

        if (SteamRemoteStorage.FileExists(Global.saveFile))
        {
            saveBytes = new byte[SteamRemoteStorage.GetFileSize(Global.saveFile)];
            SteamRemoteStorage.FileRead(Global.saveFile, saveBytes, saveBytes.Length);
        }
        else if (File.Exists(Global.saveFilePath))
        {
            saveBytes = File.ReadAllBytes(Global.saveFilePath);
        }

        SaveData data = Global.freshSaveData;
        if (saveBytes != null)
        {
            try
            {
                data = (SaveData)new BinaryFormatter().Deserialize(new MemoryStream(saveBytes));
                Debug.Log("SaveFile read");
            }
            catch (System.Exception e)
            {
                Debug.LogWarning("SaveFile reading error: " + e.Message);
            }
        }

        SaveLoad.LoadChanges(data);
        syncEnded = true;
    }
}
