/*
 * Keeps one persistent local player object that holds the chosen ship save. When instantSiege is
 * set, it joins the best-scoring server after the next scene change. The newest instance wins,
 * because Awake destroys any older one.
 */
using System.Collections;
using System.Collections.Generic;
using Steamworks;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class localPlayer : MonoBehaviour {
    public static localPlayer localBottle;

    public SaveData3 shipFile;
    public bool instantSiege;

    void Awake () {
		if (localBottle != null) {
			Destroy (localBottle.gameObject);
		}
        DontDestroyOnLoad(this.gameObject);

        localBottle = this;

        SceneManager.activeSceneChanged += SceneChanged;
    }

    public void SceneChanged(Scene a, Scene b) {
        if (instantSiege) {
            StartCoroutine(DelayedSiege());
            // Cleared so that only the first scene change afterwards starts a join.
            instantSiege = false;
        }
    }

    private IEnumerator DelayedSiege() {
        // Waits one physics step after the scene change before reading the server list.
        yield return new WaitForFixedUpdate();

        string serverIP = "203.0.113.10";
        float bestScore = float.NegativeInfinity;

        foreach (ServerBrowser.steamServer steamServer in ServerBrowser.sb.steamServers) {
            // Servers with a different version are skipped, and if none match, the default address
            // is used.
            if (steamServer.version != DMTeamManager.DMTM.version) continue;
            // Favours servers near 8 players with low ping: the score is (9 - |players - 8|) * 10,
            // at least 1, divided by ping. For example, 6 players at ping 50 give 70 / 50 = 1.4.
            float playerLFGScore = (-Mathf.Abs(steamServer.server.m_nPlayers - 8) + 9f) * 10f;
            playerLFGScore = Mathf.Max(playerLFGScore, 1);
            playerLFGScore /= steamServer.server.m_nPing;


            if (playerLFGScore > bestScore) {
                serverIP = steamServer.ip;
                bestScore = playerLFGScore;
            }
        }
        DMManager.mainMenu.IPTarget = serverIP;
        DMManager.mainMenu.connect2IP(false);
    }

    public void OnDestroy() {
        SceneManager.activeSceneChanged -= SceneChanged;
        // The old instance's OnDestroy runs after a newer Awake has already set the static, so
        // this check leaves the newer instance in place.
        if (localBottle == this) {
            localBottle = null;
        }
    }
}
