using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

// The multiplayer lobby's menu: joining a server, launching the match, and leaving for the hangar.
public class DMManager : MonoBehaviour
{
    public static DMManager mainMenu;

    public GameObject allUIObjects;
    public string IPTarget = "";
    public string hangarScene = "build";

    void Awake()
    {
        mainMenu = this;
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

    public void toHangar()
    {
        if (NetworkServer.active)
            NetworkManager.singleton.StopHost();
        else
            NetworkManager.singleton.StopClient();
        SceneManager.LoadScene(hangarScene);
    }

    // The lobby menu hides once the local player is in the battle.
    public void configureForBattle()
    {
        allUIObjects.SetActive(false);
    }
}
