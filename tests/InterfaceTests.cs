/*
 * Drives the interface scripts through simulated frames. Sliding option and part panels are
 * measured from two extent objects, notification pop-ups are shown up to a cap and queued, and
 * input maps and UniversalInput turn action presses into held, pressed and axis answers. Panel
 * builds its object inactive so that private fields can be set before Awake runs on activation.
 * The notification and chat tests load the registered build scene and run a frame before looking
 * up its singletons.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class InterfaceTests : EngineTest
{
    static GameObject Extent(string name, float x)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.localPosition = new Vector3(x, 50, 0);
        return go;
    }

    /// <summary>A panel as the scene holds it: fields set before Awake, which measures the open and closed places.</summary>
    static T Panel<T>() where T : MonoBehaviour
    {
        var go = new GameObject(typeof(T).Name, typeof(RectTransform));
        // Stays inactive until the extents are set, because Awake reads them when the object is
        // activated.
        go.SetActive(false);
        go.transform.localPosition = new Vector3(100, 50, 0);
        var panel = go.AddComponent<T>();
        Engine.Set(panel, "leftExtent", Extent("left", -1000));
        Engine.Set(panel, "rightExtent", Extent("right", 1000));
        go.SetActive(true);
        return panel;
    }

    [Fact]
    public void OptionsPanelSlidesRightToCloseAndBackToOpen()
    {
        var panel = Panel<optionsMenuManager>();

        panel.toggleMenu(false);
        Engine.RunFrames(10);
        float halfway = panel.transform.localPosition.x;
        Engine.RunFrames(20);
        Assert.InRange(halfway, 101, 2099);
        // Closed is the open place shifted right by the extents' span: 100 + (1000 − (−1000)) =
        // 2100. The midway check proves it slides there rather than jumping.
        Assert.Equal(new Vector3(2100, 50, 0), panel.transform.localPosition);

        panel.toggleMenu(true);
        Engine.RunFrames(30);
        Assert.Equal(new Vector3(100, 50, 0), panel.transform.localPosition);
    }

    [Fact]
    public void PartsPanelSlidesLeftAndSnaps()
    {
        var panel = Panel<partMenuManager>();

        panel.toggleMenu(false);
        Engine.RunFrames(15);
        // Parts close the other way: 100 − 2000 = −1900.
        Assert.Equal(new Vector3(-1900, 50, 0), panel.transform.localPosition);

        panel.moveToOpen();
        // No frame has run, so moveToOpen sets the position immediately.
        Assert.Equal(new Vector3(100, 50, 0), panel.transform.localPosition);
        panel.moveToClosed();
        Engine.RunFrames(5);
        Assert.Equal(new Vector3(-1900, 50, 0), panel.transform.localPosition);
    }

    // The hangar's notification centre: five pop-ups on show, five more waiting.
    static NotificationCenter Center()
    {
        Scenes.Register();
        SceneManager.LoadScene("build");
        Engine.RunFrames(1);
        return Object.FindObjectOfType<NotificationCenter>();
    }

    static string[] Shown(NotificationCenter center) =>
        center.GetComponentsInChildren<NotificationPopup>().Select(p => p.text.text).ToArray();

    [Fact]
    public void NotificationsShowUpToTheCapAndQueueTheRest()
    {
        var center = Center();
        foreach (var text in "ABCDEFG") NotificationCenter.Notify(text.ToString());
        Engine.RunFrames(1);
        Assert.Equal(new[] { "A", "B", "C", "D", "E" }, Shown(center));

        // Each pop-up's animation ends after 4 s and lets the first queued one in.
        Engine.RunFrames(210);
        Assert.Equal(new[] { "F", "G" }, Shown(center));
    }

    [Fact]
    public void AFullQueueShowsTheNewOneAndDropsTheOldest()
    {
        var center = Center();
        foreach (var text in "ABCDEFGHIJK") NotificationCenter.Notify(text.ToString());
        Engine.RunFrames(1);
        // Eleven notes: A–E are shown and F–J fill the queue of five. K arrives with everything
        // full, so it is shown and A, the oldest on show, is dropped.
        Assert.Equal(new[] { "B", "C", "D", "E", "K" }, Shown(center));

        center.KillLatestNotification();
        Engine.RunFrames(1);
        // B leaves, and F, the first waiting note, takes the free slot at the end.
        Assert.Equal(new[] { "C", "D", "E", "K", "F" }, Shown(center));
    }

    [Fact]
    public void InputMapAnswersHeldPressedAndAxisQueries()
    {
        var map = new InputActionMap("player");
        var fire = map.AddAction("Fire");
        var look = map.AddAction("Look");
        map.Enable();

        fire.Press();
        look.Set(new Vector2(0.5f, -1));
        // Tuple order is held, pressed this frame, released this frame, axis, vector. A pressed
        // button reads 1 as an axis.
        Assert.Equal((true, true, false, 1f, new Vector2(0.5f, -1)), DuringFrame(() => (map.GetButton("Fire"), map.GetButtonDown("Fire"), map.GetButtonUp("Fire"), map.GetAxis("Fire"), map.GetVector2("Look"))));
        // Still held a frame later, but no longer pressed; up on the frame of the release only.
        Assert.Equal((true, false, false), DuringFrame(() => (map.GetButton("Fire"), map.GetButtonDown("Fire"), map.GetButtonUp("Fire"))));
        fire.Release();
        Assert.Equal((false, false, true), DuringFrame(() => (map.GetButton("Fire"), map.GetButtonDown("Fire"), map.GetButtonUp("Fire"))));
        // Two frames after the release, the button no longer reads as released.
        Assert.False(DuringFrame(() => map.GetButtonUp("Fire")));
        // Asking for an action the map does not have ends in a NullReferenceException.
        Assert.Throws<System.NullReferenceException>(() => map.GetButton("Jump"));
    }

    [Fact]
    public void UniversalInputFillsTheControlSlotsFromTheSceneActions()
    {
        UniversalInput ui = MenuScene.AddInput();
        var input = UniversalInput.currentInput;
        // The enum's order fixes which action fills each slot; for example, pilotForward reads
        // "shipf" and moveForward reads "Vertical".
        Assert.Equal("Horizontal Vertical Lmb chat TeamChat Rmb 1 2 3 4 activate spect dismount tab cancel shipf shipr shiptr shiptl shipa shipd shipBrake wheel SwapChan crewOrders MousePosition",
            string.Join(" ", System.Enum.GetValues<UniversalControl>().Select(c => input.inputCallbacks[(int)c].name)));

        input.iam.FindAction("shipf").Press();
        input.iam.FindAction("Vertical").Set(0.5f);
        input.iam.FindAction("MousePosition").Set(new Vector2(640, 360));
        // The asset's "New action", with its callback wired as PlayerInput's events do, takes a slot of its own.
        InputAction newAction = input.iam.AddAction("New action");
        newAction.performed += ui.OnNewaction;
        newAction.Enable();
        newAction.Press();
        // After one frame, the raw axis already reads 0.5 while the smoothed GetAxis reads only
        // 0.01.
        Assert.Equal((true, true, 0.5f, 0.01f, new Vector2(640, 360)), DuringFrame(() => (input.GetButton(UniversalControl.pilotForward),
            input.GetButtonDown(UniversalControl.pilotForward), input.GetAxisRaw(UniversalControl.moveForward), input.GetAxis(UniversalControl.moveForward), input.GetVector2(UniversalControl.mousePosition))));
        // Held a frame later but no longer pressed; a reset lets go of everything.
        Assert.Equal((true, false), DuringFrame(() => (input.GetButton(UniversalControl.pilotForward), input.GetButtonDown(UniversalControl.pilotForward))));
        input.ResetInput();
        // After ResetInput, a button still physically pressed reads as not held, and the raw axis
        // reads 0.
        Assert.Equal((false, 0f), DuringFrame(() => (input.GetButton(UniversalControl.pilotForward), input.GetAxisRaw(UniversalControl.moveForward))));
    }

    [Fact]
    public void TheChatActionOpensTheChatWhileBuildingButNotOnTheMainMenu()
    {
        Scenes.Register();
        SceneManager.LoadScene("build");
        // Two frames let the loaded scene start and UniversalInput and ChatManager set themselves
        // up.
        Engine.RunFrames(2);
        var chat = ChatManager.chatManager;
        var open = UniversalInput.currentInput.iam.FindAction("chat");
        open.Press();
        Engine.RunFrames(1);
        Assert.False(chat.chatting); // the main menu with global chat leaves the table unread

        // Releasing first lets the next Press count as a fresh press.
        open.Release();
        Object.FindObjectOfType<menu>().SetMenuMode((int)menu.MenuMode.building);
        open.Press();
        Engine.RunFrames(1);
        Assert.True(chat.chatting && chat.ipf.isFocused);
        // Nothing thrown during any of the frames is allowed.
        Assert.Empty(Engine.Exceptions);
    }
}
