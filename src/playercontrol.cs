using UnityEngine;
using UnityEngine.Networking;

// The player object's controller. It links the player's modules, carries the local player along
// with the platform (ship, station) it is on, uses what the player looks at, and on the server
// keeps the cells around the player's cell told that the player is near.
public class playercontrol : NetworkBehaviour
{
    // Shows the note of the part the player looks at and uses it when activate is pressed; a channel
    // started so lasts while the key is held. activePart is the part in use (a station mounted).
    public class Brain : MonoBehaviour
    {
        public GameObject activePart;
        public float reach = 3f;
        public int useMask = -1;
        playercontrol pc;
        Activatable held;

        void Awake()
        {
            pc = GetComponent<playercontrol>();
        }

        void Update()
        {
            if (!pc.isLocalPlayer)
                return;
            if (held && held.channelling && !UniversalInput.currentInput.GetButton(UniversalControl.activate))
                EndChannel();
            Transform eye = pc.camCon.transform;
            Activatable part = Physics.Raycast(new Ray(eye.position, eye.forward), out RaycastHit hit, reach, useMask) ? hit.collider.GetComponent<Activatable>() : null;
            // The crosshair's note is of what is looked at, unless a channel's own note is on show.
            if (!Activatable.localChannel)
            {
                if (part)
                    part.CrosshairEffects();
                else
                    CrosshairManager.crosshair.actText.text = string.Empty;
            }
            if (pc.movementOverride || pc.hpModule.dead || !UniversalInput.currentInput.GetButtonDown(UniversalControl.activate))
                return;
            if (part && part.TryActivate(pc) && part.channelling)
                held = part;
        }

        // Stops the channel the player holds on a part; only a local player's channels run here.
        public void EndChannel()
        {
            held = null;
            if (pc.isLocalPlayer && Activatable.localChannel)
                Activatable.localChannel.StopChannel();
        }
    }

    // The first-person arms.
    public class FirstPersonArms : MonoBehaviour
    {
        public Animator a;
    }

    public static playercontrol localPC;

    public commands cmds;
    public playerHP hpModule;
    public playerInventory inventory;
    public Brain brain;
    public FirstPersonArms fpam;
    public thirdPersonAnimationManager tpam;
    public cameraControl camCon;
    public Camera cam;
    public toolBase unarmedStrike;
    public toolBase activeTool;

    public shipManager homeShip;
    public shipManager originalHomeShip;
    public Transform activePlatform;
    public bool movementOverride;
    public bool ridingEnabled = true;
    public bool spectating;
    public bool stabilizeCamera;
    public bool freeLookOnControlStations;

    Vector3 platformPosition;
    Quaternion platformRotation = Quaternion.identity;
    Vector2Int nearCell;
    bool nearCellsSet;

    static int kCmdCmdGiveOwnership = -394734857;

    static playercontrol()
    {
        NetworkBehaviour.RegisterCommandDelegate(typeof(playercontrol), kCmdCmdGiveOwnership, InvokeCmdCmdGiveOwnership);
    }

    public Vector2Int currentCell => cmds.cell;

    void Awake()
    {
        cmds = GetComponent<commands>();
        hpModule = GetComponent<playerHP>();
        inventory = GetComponent<playerInventory>();
        brain = GetComponent<Brain>();
        cmds.pc = this;
    }

    void Start()
    {
        if (isLocalPlayer)
        {
            localPC = this;
            if (CellManager.cellManager)
                CellManager.cellManager.SetPlayer(camCon.transform);
        }
    }

    void Update()
    {
        // Near once the player is loaded in where it arrives (not while it waits at the origin for its
        // spawn) and the server can reach it alone (cells send it their contents); the new block first, so
        // the cells still near are not left (and despawned) on the way.
        if (isServer && CellManager.cellManager && cmds.onlyThisUser && cmds.completelyLoadedIn && (!nearCellsSet || nearCell != currentCell))
        {
            Vector2Int old = nearCell;
            bool moved = nearCellsSet;
            nearCell = currentCell;
            nearCellsSet = true;
            SetNearCells(nearCell, true);
            if (moved)
                SetNearCells(old, false);
        }
        if (isLocalPlayer)
            RelocateOnPlatform(true);
    }

    void OnDestroy()
    {
        if (nearCellsSet && CellManager.cellManager)
        {
            nearCellsSet = false;
            SetNearCells(nearCell, false);
        }
    }

    // The player is near the cells within two of its own (CellData spawns encounters from two cells off).
    void SetNearCells(Vector2Int cell, bool near)
    {
        for (int x = -2; x <= 2; x++)
        {
            for (int y = -2; y <= 2; y++)
            {
                Vector2Int c = cell + new Vector2Int(x, y);
                if (near)
                    CellManager.cellManager.RegisterPlayerNearbyCell(this, c);
                else if (!nearCellsSet || Mathf.Abs(c.x - nearCell.x) > 2 || Mathf.Abs(c.y - nearCell.y) > 2)
                    CellManager.cellManager.UnregisterPlayerNearbyCell(this, c);
            }
        }
    }

    // Remembers where the player is on its platform, so that RelocateOnPlatform puts it back there.
    public void GetPlatformRelativePosition()
    {
        if (!activePlatform)
            return;
        platformPosition = activePlatform.InverseTransformPoint(transform.position);
        platformRotation = Quaternion.Inverse(activePlatform.rotation) * transform.rotation;
    }

    public void RelocateOnPlatform(bool turnWithPlatform)
    {
        if (!activePlatform)
            return;
        transform.position = activePlatform.TransformPoint(platformPosition);
        if (turnWithPlatform)
            transform.rotation = activePlatform.rotation * platformRotation;
    }

    public void SnapToPosition(Vector3 position, Transform platform)
    {
        transform.position = position;
        activePlatform = platform;
        GetPlatformRelativePosition();
    }

    // The server gives this player's client authority over the ship it took the helm of.
    [Command]
    void CmdGiveOwnership(GameObject ship)
    {
        NetworkIdentity shipId = ship.GetComponent<NetworkIdentity>();
        if (shipId.clientAuthorityOwner != null)
            shipId.RemoveClientAuthority(shipId.clientAuthorityOwner);
        if (shipId.localPlayerAuthority)
            shipId.AssignClientAuthority(connectionToClient);
    }

    public void CallCmdGiveOwnership(GameObject ship)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdGiveOwnership called on server.");
            return;
        }
        if (isServer)
        {
            CmdGiveOwnership(ship);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdGiveOwnership);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        SendCommandInternal(writer, 0, "CmdGiveOwnership");
    }

    protected static void InvokeCmdCmdGiveOwnership(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
            Debug.LogError("Command CmdGiveOwnership called on client.");
        else
            ((playercontrol)obj).CmdGiveOwnership(reader.ReadGameObject());
    }
}
