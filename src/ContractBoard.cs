/*
 * Fills the board's contract displays with freshly seeded contracts tied to this board's grid
 * cell, and passes a taken contract either to an attached fortress or to the shared contract
 * system. The canvas is shown only while the ship manager on the root object reports quality level
 * 0.
 */
using UnityEngine;

public class ContractBoard : MonoBehaviour
{
    [SerializeField] private ContractWorldDisplay[] contractDisplays;
    [SerializeField] public Vector2Int cell = Vector2Int.zero;

    private shipManager sm;
    private int q = -1;

    [SerializeField] private GameObject canvas;
    
    public Fortress fort;
    
    // Start is called before the first frame update

    void Start()
    {
        // Contracts are rolled before the ship manager lookup, so the displays are filled even
        // when the component disables itself below.
        RollContracts();
        
        sm = transform.root.GetComponent<shipManager>();
        if (!sm)
        {
            // Disabling stops Update, which would otherwise read the missing ship manager every
            // frame.
            enabled = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // q starts at -1, so the first frame always applies the canvas state. After that, the
        // canvas is touched only when the level changes.
        if (q != sm.qualityLevel)
        {
            q = sm.qualityLevel;
            canvas.SetActive(q == 0);
        }
    }

    public void RollContracts()
    {
        if (!QuestManager.qm)
            return;

        int c = 0;
        foreach (ContractWorldDisplay display in contractDisplays)
        {
            Contracts.QuickContract rolledContract = new Contracts.QuickContract();
            rolledContract.seed = Random.Range(int.MinValue, int.MaxValue);

            rolledContract.difficulty = display.difficulty;
            rolledContract.contractType = (int)display.contractType;
            
            // The cell coordinates are narrowed to ushort, so only values from 0 to 65535 keep
            // their meaning.
            rolledContract.givenByX = (ushort)cell.x;
            rolledContract.givenByY = (ushort)cell.y;
            
            display.SetContract(rolledContract);

            c++;
        }
    }

    public void TakeContract(ContractWorldDisplay cwd)
    {
        // if connected to a fort, call fort function instead of using legacy code
        if (fort)
        {
            fort.TakeContract(cwd);
            return;
        }
        
        Contracts.QuickContract newContract;
        
        if (Contracts.TakeContract(cwd.contractData, transform, out newContract))
        {
            // Success returns a replacement record, which the display then shows in place of the
            // one just taken.
            cwd.SetContract(newContract);
        }
    }
    
    private bool ShipNearby(Transform t)
    {
        Vector3 p = t.position;
        // True only when t is strictly closer than 100 world units.
        return (transform.position - p).magnitude < 100;
    }
}
