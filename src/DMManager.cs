using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

// The multiplayer lobby's menu: joining a server, launching the match, and leaving for the hangar. It stays
// through the network session, hidden in battle and shown again back in the lobby.
public class DMManager : MonoBehaviour
{
    public static DMManager mainMenu;

    public GameObject allUIObjects;
    public string IPTarget = "";
    public string hangarScene = "build";

    void Awake()
    {
        if (mainMenu && mainMenu != this)
        {
            Destroy(gameObject);
            return;
        }
        mainMenu = this;
        DontDestroyOnLoad(gameObject);
        SceneManager.activeSceneChanged += SceneChanged;
    }

    void OnDestroy()
    {
        if (mainMenu != this) return;
        mainMenu = null;
        SceneManager.activeSceneChanged -= SceneChanged;
    }

    void SceneChanged(Scene from, Scene to)
    {
        if (DMTeamManager.DMTM && to.name == DMTeamManager.DMTM.lobbyScene)
        {
            gameObject.SetActive(true);
            allUIObjects.SetActive(true);
        }
    }

    public void submitIP(string ip)
    {
        IPTarget = ip;
    }

    public void connect2IP(bool host)
    {
        NetworkManager.singleton.networkAddress = IPTarget;
        if (host)
            NetworkManager.singleton.StartHost();
        else
            NetworkManager.singleton.StartClient();
    }

    public void launchDM()
    {
        if (NetworkServer.active)
            NetworkManager.singleton.ServerChangeScene(DMTeamManager.DMTM.battleScene);
    }

    // Ends the session: the network stops, and the lobby's menu and players go with it.
    public void toHangar()
    {
        if (NetworkServer.active)
            NetworkManager.singleton.StopHost();
        else
            NetworkManager.singleton.StopClient();
        if (DMTeamManager.DMTM) Destroy(DMTeamManager.DMTM.gameObject);
        Destroy(gameObject);
        SceneManager.LoadScene(hangarScene);
    }

    // Once the local player is in the battle the lobby menu is put away.
    public void configureForBattle()
    {
        allUIObjects.SetActive(false);
        gameObject.SetActive(false);
    }
}
