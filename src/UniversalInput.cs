using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.InputSystem;

/// <summary>
/// Fills the shared static currentInput from the PlayerInput on this object, so every caller reads
/// the same action table.
/// </summary>
public class UniversalInput : MonoBehaviour
{
    [SerializeField] private PlayerInput pi;
    
    /// <summary>
    /// Actions are stored by the integer value of UniversalControl, so the enum order has to match
    /// the slots filled in Awake and by the On callbacks below.
    /// </summary>
    public class CurrentInput {
        public InputActionMap iam;
        
        //simulate any action
        public InputAction[] inputCallbacks = new InputAction[66];

        [System.Obsolete]
        public bool GetButton(string inputName) => GetInputs.GetButton(iam, inputName);
        public bool GetButton(UniversalControl uc) => inputCallbacks[(int)uc].ReadValue<float>()>0.0f;
        [System.Obsolete]
        public bool GetButtonDown(string inputName) => GetInputs.GetButtonDown(iam, inputName);
        /// <summary>
        /// triggered alone also fires on a release for some interactions, so the nonzero value
        /// check keeps this to presses.
        /// </summary>
        public bool GetButtonDown(UniversalControl uc) => inputCallbacks[(int)uc].ReadValue<float>()!=0 && inputCallbacks[(int)uc].triggered;
        [System.Obsolete]
        public bool GetButtonUp(string inputName) => GetInputs.GetButtonUp(iam, inputName);
        [System.Obsolete]
        public float GetAxis(string inputName) => GetInputs.GetAxis(iam, inputName) * Time.unscaledDeltaTime;
        /// <summary>
        /// Value times Time.deltaTime, so it becomes 0 while the game is paused.
        /// </summary>
        public float GetAxis(UniversalControl uc) => inputCallbacks[(int)uc].ReadValue<float>() * Time.deltaTime;
        [System.Obsolete]
        public float GetAxisRaw(string inputName) => GetInputs.GetAxis(iam, inputName);
        public float GetAxisRaw(UniversalControl uc) => inputCallbacks[(int)uc].ReadValue<float>();
        [System.Obsolete]
        public Vector2 GetVector2(string inputName) => GetInputs.GetVector2(iam, inputName);
        public Vector2 GetVector2(UniversalControl uc) => inputCallbacks[(int)uc].ReadValue<Vector2>();
        /// <summary>
        /// Disabling and re-enabling the map clears held and triggered state.
        /// </summary>
        public void ResetInput() {
            iam.Disable();
            iam.Enable();
        }
        public void DisableInput() {
            iam.Disable();
        }
        public void EnableInput() {
            iam.Enable();
        }
    }
    /// <summary>
    /// Static, so a second UniversalInput in a scene overwrites iam and the slots of the first.
    /// </summary>
    public static CurrentInput currentInput = new CurrentInput();

    void Awake() {

        // Only the current map is kept for the name-based calls, while the slots below take
        // actions from every map in the asset.
        currentInput.iam = pi.currentActionMap;
        
        //find all the actions we defined in our Input Action Asset, store it in currentInput.inputCallbacks
        int i = 0;
        // Slots follow the order of actions in the asset; past the 66th they are dropped, but the
        // index still counts on.
        foreach(var a in pi.actions) {
            if(i < currentInput.inputCallbacks.Length) currentInput.inputCallbacks[i] = a;
            i++;
        }
    }

    //InputSystem Methods
    //auto-assigned by the Unity Input System;

    //Get CallbackContext from Horizontal action
    public void OnHorizontal(InputAction.CallbackContext context) { currentInput.inputCallbacks[0] = context.action;}
    
    /// <summary>
    /// Empty and separate from CurrentInput.ResetInput, so calling this one does not reset the map.
    /// </summary>
    public void ResetInput() {}
    
    //Get CallbackContext from Vertical action
    public void OnVertical(InputAction.CallbackContext context) { currentInput.inputCallbacks[1] = context.action;}
    
    //Get CallbackContext from LMB action
    public void OnLmb(InputAction.CallbackContext context) { currentInput.inputCallbacks[2] = context.action;}
    
    //Get CallbackContext from chat action
    public void OnChat(InputAction.CallbackContext context) { currentInput.inputCallbacks[3] = context.action;}
    
    //Get CallbackContext from team chat action
    public void OnTeamChat(InputAction.CallbackContext context) { currentInput.inputCallbacks[4] = context.action;}
    
    //Get CallbackContext from Submit action
    public void OnSubmit(InputAction.CallbackContext context) { currentInput.inputCallbacks[5] = context.action;}
    
    //Get CallbackContext from RMB action
    public void OnRmb(InputAction.CallbackContext context) { currentInput.inputCallbacks[6] = context.action;}
    
    //Get CallbackContext from pickcube action
    public void OnPickcube(InputAction.CallbackContext context) { currentInput.inputCallbacks[7] = context.action;}
    
    //Get CallbackContext from 1 action
    public void On_1(InputAction.CallbackContext context) { currentInput.inputCallbacks[8] = context.action;}
    
    //Get CallbackContext from 2 action
    public void On_2(InputAction.CallbackContext context) { currentInput.inputCallbacks[9] = context.action;}
    
    //Get CallbackContext from 3 action
    public void On_3(InputAction.CallbackContext context) { currentInput.inputCallbacks[10] = context.action;}
    
    //Get CallbackContext from 4 action
    public void On_4(InputAction.CallbackContext context) { currentInput.inputCallbacks[11] = context.action;}
    
    //Get CallbackContext from cycle action
    public void OnCycle(InputAction.CallbackContext context) { currentInput.inputCallbacks[12] = context.action;}
    
    //Get CallbackContext from rotPart action
    public void OnRotPart(InputAction.CallbackContext context) { currentInput.inputCallbacks[13] = context.action;}
    
    //Get CallbackContext from activate action
    public void OnActivate(InputAction.CallbackContext context) { currentInput.inputCallbacks[14] = context.action;}
    
    //Get CallbackContext from jump action
    public void OnJump(InputAction.CallbackContext context) { currentInput.inputCallbacks[59] = context.action;}
    
    //Get CallbackContext from spect action
    public void OnSpect(InputAction.CallbackContext context) { currentInput.inputCallbacks[15] = context.action;}
    
    //Get CallbackContext from undoZ action
    public void OnUndoZ(InputAction.CallbackContext context) { currentInput.inputCallbacks[16] = context.action;}
    
    //Get CallbackContext from SendChat action
    public void OnSendChat(InputAction.CallbackContext context) { currentInput.inputCallbacks[17] = context.action;}
    
    //Get CallbackContext from redoY action
    public void OnRedoY(InputAction.CallbackContext context) { currentInput.inputCallbacks[18] = context.action;}
    
    //Get CallbackContext from dismount action
    public void OnDismount(InputAction.CallbackContext context) { currentInput.inputCallbacks[19] = context.action;}
    
    //Get CallbackContext from reload action
    public void OnReload(InputAction.CallbackContext context) { currentInput.inputCallbacks[20] = context.action;}
    
    //Get CallbackContext from shiftD action
    public void OnShiftD(InputAction.CallbackContext context) { currentInput.inputCallbacks[21] = context.action;}
    
    //Get CallbackContext from shiftU action
    public void OnShiftU(InputAction.CallbackContext context) { currentInput.inputCallbacks[22] = context.action;}
    
    //Get CallbackContext from shiftB action
    public void OnShiftB(InputAction.CallbackContext context) { currentInput.inputCallbacks[23] = context.action;}
    
    //Get CallbackContext from shiftF action
    public void OnShiftF(InputAction.CallbackContext context) { currentInput.inputCallbacks[24] = context.action;}
    
    //Get CallbackContext from shiftR action
    public void OnShiftR(InputAction.CallbackContext context) { currentInput.inputCallbacks[25] = context.action;}
    
    //Get CallbackContext from shiftL action
    public void OnShiftL(InputAction.CallbackContext context) { currentInput.inputCallbacks[26] = context.action;}
    
    //Get CallbackContext from tab action
    public void OnTab(InputAction.CallbackContext context) { currentInput.inputCallbacks[27] = context.action;}
    
    //Get CallbackContext from ascDesc action
    public void OnAscDesc(InputAction.CallbackContext context) { currentInput.inputCallbacks[28] = context.action;}
    
    //Get CallbackContext from mouseX action
    public void OnMouseX(InputAction.CallbackContext context) { currentInput.inputCallbacks[29] = context.action;}
    
    //Get CallbackContext from rightStickX action
    public void OnRightStickX(InputAction.CallbackContext context) { currentInput.inputCallbacks[30] = context.action;}

    //Get CallbackContext from mouseY action
    public void OnMouseY(InputAction.CallbackContext context) { currentInput.inputCallbacks[31] = context.action;}
    
    //Get CallbackContext from rightStickY action
    public void OnRightStickY(InputAction.CallbackContext context) { currentInput.inputCallbacks[32] = context.action;}
    
    //Get CallbackContext from crouch action
    public void OnCrouch(InputAction.CallbackContext context) { currentInput.inputCallbacks[33] = context.action;}
    
    //Get CallbackContext from cancel action
    public void OnCancel(InputAction.CallbackContext context) { currentInput.inputCallbacks[34] = context.action;}
    
    //Get CallbackContext from shipf action
    public void OnShipf(InputAction.CallbackContext context) { currentInput.inputCallbacks[35] = context.action;}
    
    //Get CallbackContext from shipr action
    public void OnShipr(InputAction.CallbackContext context) { currentInput.inputCallbacks[36] = context.action;}
    
    //Get CallbackContext from shiptr action
    public void OnShiptr(InputAction.CallbackContext context) { currentInput.inputCallbacks[37] = context.action;}
    
    //Get CallbackContext from shiptl action
    public void OnShiptl(InputAction.CallbackContext context) { currentInput.inputCallbacks[38] = context.action;}
    
    //Get CallbackContext from shipa action
    public void OnShipa(InputAction.CallbackContext context) { currentInput.inputCallbacks[39] = context.action;}
    
    //Get CallbackContext from shipd action
    public void OnShipd(InputAction.CallbackContext context) { currentInput.inputCallbacks[40] = context.action;}
    
    //Get CallbackContext from shipBrake action
    public void OnShipBrake(InputAction.CallbackContext context) { currentInput.inputCallbacks[41] = context.action;}
    
    //Get CallbackContext from wheel action
    public void OnWheel(InputAction.CallbackContext context) { currentInput.inputCallbacks[42] = context.action;}
    
    //Get CallbackContext from uneq action
    public void OnUneq(InputAction.CallbackContext context) { currentInput.inputCallbacks[43] = context.action;}
    
    //Get CallbackContext from eq1 action
    public void OnEq1(InputAction.CallbackContext context) { currentInput.inputCallbacks[44] = context.action;}
    
    //Get CallbackContext from eq2 action
    public void OnEq2(InputAction.CallbackContext context) { currentInput.inputCallbacks[45] = context.action;}
    
    //Get CallbackContext from NewAction action
    public void OnNewaction(InputAction.CallbackContext context) { currentInput.inputCallbacks[61] = context.action;}
    
    //Get CallbackContext from eq3 action
    public void OnEq3(InputAction.CallbackContext context) { currentInput.inputCallbacks[46] = context.action;}
    
    //Get CallbackContext from Ladder action
    public void OnLadder(InputAction.CallbackContext context) { currentInput.inputCallbacks[47] = context.action;}
    
    //Get CallbackContext from Place action
    public void OnPlace(InputAction.CallbackContext context) { currentInput.inputCallbacks[48] = context.action;}
    
    //Get CallbackContext from Delete action
    public void OnDelete(InputAction.CallbackContext context) { currentInput.inputCallbacks[49] = context.action;}
    
    //Get CallbackContext from SpawnEAI action
    public void OnSpawnEAI(InputAction.CallbackContext context) { currentInput.inputCallbacks[50] = context.action;}
    
    //Get CallbackContext from SpawnFCopy action
    public void OnSpawnFCopy(InputAction.CallbackContext context) { currentInput.inputCallbacks[51] = context.action;}
    
    //Get CallbackContext from SpawnECopy action
    public void OnSpawnECopy(InputAction.CallbackContext context) { currentInput.inputCallbacks[52] = context.action;}
    
    //Get CallbackContext from SpawnShip action
    public void OnSpawnShip(InputAction.CallbackContext context) { currentInput.inputCallbacks[53] = context.action;}
    
    //Get CallbackContext from SwapChan action
    public void OnSwapChan(InputAction.CallbackContext context) { currentInput.inputCallbacks[54] = context.action;}
    
    //Get CallbackContext from DropItem action
    public void OnDropItem(InputAction.CallbackContext context) { currentInput.inputCallbacks[55] = context.action;}
    
    //Get CallbackContext from TertiaryAtk action
    public void OnTertiaryAtk(InputAction.CallbackContext context) { currentInput.inputCallbacks[56] = context.action;}
    
    //Get CallbackContext from crewOrders action
    public void OnCrewOrders(InputAction.CallbackContext context) { currentInput.inputCallbacks[57] = context.action;}
    
    //Get CallbackContext from zoomAdjust action
    public void OnZoomAdjust(InputAction.CallbackContext context) { currentInput.inputCallbacks[58] = context.action;}
    
    //Get CallbackContext from MousePosition action
    public void OnMousePosition(InputAction.CallbackContext context) { currentInput.inputCallbacks[60] = context.action;}
    
}
