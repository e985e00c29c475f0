/*
 * Keeps one instance across scene loads and gives other code entry points to open the demo intro
 * menu or the Steam store overlay.
 */
using Steamworks;
using UnityEngine;

public class DemoManager : MonoBehaviour {
    private menu m;
    public static DemoManager DMM;
    private const uint storeAppId = 0; // set to the store's app id

    void Awake() {
        Debug.Log("demo manager started");
    }

    // Start is called before the first frame update
    void Start()
    {
        // A later copy destroys itself, so the first instance and its cached menu stay in use.
        if (DMM) {
            Destroy(this.gameObject);
            return;
        }

        DMM = this;
        DontDestroyOnLoad(this.gameObject);

        // Requires garage.garageObj to exist when Start runs, because ShowIntro uses the menu
        // cached here.
        m = garage.garageObj.GetComponent<garage>().menus.GetComponent<menu>();
    }

    public void ShowIntro() {
        m.OpenDemoIntro();
    }

    public void OpenStorePage() {
        SteamFriends.ActivateGameOverlayToStore((AppId_t)storeAppId, EOverlayToStoreFlag.k_EOverlayToStoreFlag_None);
    }
}
