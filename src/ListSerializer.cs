/*
 * Saves any serializable object as indented JSON in the persistent data folder. It also merges
 * every player list file with a given extension from that folder into one list.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class ListSerializer {

    public static PlayerList GetLists(string extension) {
        string[] tempStringArray = System.IO.Directory.GetFiles(Application.persistentDataPath, "*." + extension);
        PlayerList allList = new PlayerList();
        foreach (string path in tempStringArray) {
            bool success = false;

            // A file that fails to read or parse is logged and skipped, so the other files still
            // load.
            try {
                PlayerList temp = JsonUtility.FromJson<PlayerList>(File.ReadAllText(path));
                // Users keep their file order, and duplicates across files are not removed.
                allList.users.AddRange(temp.users);
                success = true;
            } catch {

            }
            if (!success) Debug.Log("Failed to load list at " + path);
        }

        return allList;
    }

    public static void SaveList<T>(T obj, string extension, string fileName) {
        string json = JsonUtility.ToJson(obj, true);

        // The file is created and closed first, and WriteAllText then replaces its contents.
        File.Create(Application.persistentDataPath + "/" + fileName + "." + extension).Close();
        File.WriteAllText(Application.persistentDataPath + "/" + fileName + "." + extension, json);
    }
}

[System.Serializable]
public class PlayerList {
    [System.Serializable]
    public struct UserRecord {
        public string recordedUnderAlias;
        public ulong steamID;
    }
    public List<UserRecord> users = new List<UserRecord>();
}
