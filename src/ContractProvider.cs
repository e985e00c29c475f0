using UnityEngine;

/// <summary>
/// An outpost offering contracts, set up in the editor as slots of a type and difficulty. Each
/// slot is rolled at start with this cell as giver. A server-managed provider keeps the one true
/// list on the server: players fetch it and a taken contract is replaced (or, for a
/// hide-on-select slot, withdrawn) there.
/// </summary>
public class ContractProvider : MonoBehaviour
{
    [System.Serializable]
    public class AvailableContract
    {
        public Contracts.QuickContract contractData;
        public bool hideOnSelect;

        // A withdrawn slot keeps a contract of type -1, so the list can still travel whole.
        public bool IsAvailable()
        {
            return contractData != null && contractData.contractType > -1;
        }
    }

    public AvailableContract[] availableContracts;
    public bool serverManagedContracts;
    [System.NonSerialized] public CellData cd;
    [System.NonSerialized] public int savedToIndex;

    private void Awake()
    {
        cd = transform.root.GetComponent<CellData>();
        cd.RegisterContractProvider(this);
    }

    private void Start()
    {
        foreach (AvailableContract ac in availableContracts)
        {
            ac.contractData.seed = Random.Range(int.MinValue, int.MaxValue);
            ac.contractData.givenByX = cd.location.x;
            ac.contractData.givenByY = cd.location.y;
            ac.contractData.providerIndex = savedToIndex;
        }
    }

    public Contracts.QuickContract[] GetContracts(playerHP forPlayer)
    {
        Contracts.QuickContract[] contracts = new Contracts.QuickContract[availableContracts.Length];
        for (int i = 0; i < contracts.Length; i++)
            contracts[i] = availableContracts[i].contractData;
        return contracts;
    }

    public void SetContracts(Contracts.QuickContract[] contracts)
    {
        for (int i = 0; i < contracts.Length && i < availableContracts.Length; i++)
            availableContracts[i].contractData = contracts[i];
    }

    // What the site's consoles call (their onActivate): the HUD's contracts screen opens with one of
    // this outpost's menus. The faction menus of a server-managed provider fetch the server's list,
    // whose rows UpdateContracts rebuilds by their rule.
    public void OpenContracts() { Menu().OpenForProvider(this); }
    public void OpenFactory() { Menu().OpenFactionFactoryMenu(this); FetchContracts(); }
    public void OpenBunker() { Menu().OpenFactionBunkerMenu(this); FetchContracts(); }
    public void OpenListeningPost() { Menu().OpenListeningPostMenu(this); }
    public void OpenResupply() { Menu().OpenForResupply(this); }
    public void OpenRedeploy() { Menu().OpenForRedeploy(this); }

    HUDContractSelector Menu()
    {
        UI_HUDManager.HUDCanvas.huds = UI_HUDManager.HudState.contracts;
        return UI_HUDManager.HUDCanvas.contractContainer;
    }

    void FetchContracts()
    {
        if (serverManagedContracts)
            playercontrol.localPC.cmds.RequestProviderContracts(this);
    }

    /// <summary>Server: false when the contract is no longer on offer.</summary>
    public bool RemoveContract(Contracts.QuickContract taken)
    {
        foreach (AvailableContract ac in availableContracts)
        {
            Contracts.QuickContract q = ac.contractData;
            if (ac.IsAvailable() && q.seed == taken.seed && q.contractType == taken.contractType && q.difficulty == taken.difficulty)
            {
                // The taken contract itself is left as it was: on a host it is the one being built.
                ac.contractData = ac.hideOnSelect ? new Contracts.QuickContract { contractType = -1 } : Contracts.NextContract(q);
                return true;
            }
        }
        return false;
    }
}
