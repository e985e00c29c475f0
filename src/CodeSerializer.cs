/*
 * Logs the path and the lowercase hex MD5 hash of every file directly inside a given folder.
 * Subfolders are not scanned.
 */
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

public class CodeSerializer : MonoBehaviour {

    // Use this for initialization
    void Start () {
        CreateVerificationTemplate();
    }

    public static void VerifyFiles(string path) {
        // One hasher serves all files, since ComputeHash reinitializes it after each call.
        using (var md5 = System.Security.Cryptography.MD5.Create()) {
            Debug.Log(path);
            foreach (string f in Directory.GetFiles(path)) {
                using (var stream = System.IO.File.OpenRead(f)) {
                    // BitConverter gives dash-separated uppercase pairs such as "AB-01", which
                    // become "ab01" once the dashes are removed and the text is lowercased.
                    var s = $"{System.BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLowerInvariant()}";
                    Debug.Log(f);
                    Debug.Log(s);
                }
            }
        }
    }

    [System.Serializable]
    class VerificationResult {
        public List<FileVerificationPair> key = new List<FileVerificationPair>();
    }

    [System.Serializable]
    class FileVerificationPair {
        string key;
        string value;

        public FileVerificationPair(string key, string value) {
            this.key = key;
            this.value = value;
        }
    }

    public static void CreateVerificationTemplate() {
    }

}
