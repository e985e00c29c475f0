// Slots of UniversalInput.currentInput.inputCallbacks: each value is the slot that its On
// callback in UniversalInput writes.
public enum UniversalControl
{
    moveHorizontal = 0,
    moveForward = 1,
    leftClick = 2,
    openChat = 3,
    openTeamChat = 4,
    rightClick = 6,
    group1 = 8,
    group2 = 9,
    group3 = 10,
    group4 = 11,
    activate = 14,
    spectate = 15,
    dismount = 19,
    tab = 27,
    cancel = 34,
    pilotForward = 35,
    pilotReverse = 36,
    pilotTurnRight = 37,
    pilotTurnLeft = 38,
    pilotAscend = 39,
    pilotDescend = 40,
    pilotBrake = 41,
    mouseWheel = 42,
    swapChatChannel = 54,
    crewOrders = 57,
    mousePosition = 60
}
