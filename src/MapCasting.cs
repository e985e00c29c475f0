/*
 * Drives the in-game map panel. Each frame it turns the mouse position over the map rect into a
 * world point, raycasts down to find a hovered object whose note is shown, sends pings on clicks,
 * zooms with the wheel, and moves the map camera after the local player while keeping the view
 * inside the map. Start sizes and places the camera from the map's width and the current cell. The
 * hovered cell is tracked in cursorLocation, and UpdateCellInfo rebuilds the name, owner flag and
 * influence text only when that cell changes.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MapCasting : MonoBehaviour
{
    [SerializeField] private RectTransform mapRect;
    [SerializeField] private TextMeshProUGUI outputText;

    private RaycastHit hitData;
    /// <summary>
    /// Passed as the layer mask of the downward hover raycast in Update.
    /// </summary>
    private int raycastLayer = 33554432;
    /// <summary>
    /// Set whenever the hovered object changes; Update reads it to refresh outputText.
    /// </summary>
    private bool newTarget;
    private GameObject target;

    /// <summary>
    /// Starts far outside the map so the first hovered cell always differs and triggers
    /// UpdateCellInfo.
    /// </summary>
    private Vector2Int cursorLocation = Vector2Int.one * -1000;
    private float pingCooldown;
    private float mapScale = 6144.0f;
    private float maxMapSize = 4096.0f;

    [SerializeField] private float minMapSize = 2048.0f;
    [SerializeField] private Camera mapCamera;


    private float currentMapSize;
    private float scaleSpeed = 100.0f;
    private float mapCenter;

    /// <summary>
    /// Only x and z are overwritten per frame; y stays 500 so the ray always starts above the map
    /// and, with range 600, reaches down to y = -100.
    /// </summary>
    private Vector3 raycastLocation = new Vector3(0, 500, 0);
    private Vector3 offset = new Vector3(5120.0f, 5120.0f, 0.0f);

    private Ray r = new(Vector3.zero, Vector3.down);
    [SerializeField] TextMeshProUGUI locationName;
    [SerializeField] TextMeshProUGUI locationInfo;
    [SerializeField] Image ownerImage;
    /// <summary>
    /// CursorInside writes the cursor's rect-local point here, and Update converts it in place to a
    /// world point.
    /// </summary>
    private Vector3 cursorMapLocation;

    private void Start()
    {
        outputText.text = string.Empty;
        var mapData = GMData.GMDataScript.md;
        // Half the map width on x and y, with z cleared.
        offset = Vector3.one * mapData.metersAcross / 2;
        offset.z = 0;
        mapScale = offset.x + 1024;
        mapCenter = mapData.metersAcross / 2;

        // World offset of the current cell, with each cell index step worth 1024 units.
        Vector3 mapPos = new Vector3(
            CellManager.cellManager.currentCell.x * 1024f,
            0,
            CellManager.cellManager.currentCell.y * 1024f
            );

        // Centers the camera 900 units up over the map, shifted back by the current cell's offset
        // so the same shift can be reapplied when following the player.
        mapCamera.transform.position =
            new Vector3(mapData.metersAcross / 2, 900, mapData.metersAcross / 2) -
            mapPos;

        // Shows the whole map plus a 1024 margin on each side; for example metersAcross 8192 gives
        // size 4096 + 1024 = 5120, which is also the zoom-out limit.
        currentMapSize = maxMapSize = mapCamera.orthographicSize = mapData.metersAcross / 2 + 1024;


        // Keeps the zoom range valid when the serialized minimum is larger than a small map's
        // maximum.
        minMapSize = Mathf.Min(minMapSize, maxMapSize);
        UpdateCellInfo();
    }

    private void Update()
    {
        // Counts down to zero and stays there; pings are only allowed at exactly zero.
        pingCooldown = Mathf.Max(pingCooldown - Time.deltaTime, 0.0f);

        if (CursorInside())
        {
            // Scales the rect-local point so that, with a centered pivot, the rect edges map to -1
            // and 1; for example x = 400 in an 800-wide rect gives 1.
            cursorMapLocation.x /= mapRect.sizeDelta.x / 2;
            cursorMapLocation.y /= mapRect.sizeDelta.y / 2;

            // Shifting -1..1 to 0..1 gives viewport coordinates, which the map camera turns into a
            // world point.
            cursorMapLocation = mapCamera.ViewportToWorldPoint((cursorMapLocation + Vector3.one) / 2);

            
            // The ping position adds the current cell's offset back to the camera-space point,
            // while the raycast and cell lookup below use the unshifted point.
            Vector3 actualMapLocation = cursorMapLocation;
            actualMapLocation.y = 150;
            actualMapLocation.x += CellManager.cellManager.currentCell.x * 1024f;
            actualMapLocation.z += CellManager.cellManager.currentCell.y * 1024f;
            
            Vector2Int cell = CellManager.cellManager.GetCellOfPosition(cursorMapLocation);

            raycastLocation.x = cursorMapLocation.x;
            raycastLocation.z = cursorMapLocation.z;
            r.origin = raycastLocation;
            // Trigger colliders are included, so objects on this layer can be hovered even when
            // they only have triggers.
            if (Physics.Raycast(r, out hitData, 600, raycastLayer, QueryTriggerInteraction.Collide))
            {
                if (hitData.collider.gameObject != target)
                {
                    target = hitData.collider.gameObject;
                    newTarget = true;
                }
            }
            else if (target)
            {
                target = null;
                newTarget = true;
            }


            // Left click sends ping type 0 and right click type 1; left wins if both are pressed
            // in one frame, and either starts a one-second cooldown.
            if (pingCooldown == 0)
            {
                if (UniversalInput.currentInput.GetButtonDown(UniversalControl.leftClick))
                {
                    playercontrol.localPC.cmds.CallCmdIssuePing(actualMapLocation, 0);
                    pingCooldown = 1.0f;
                }
                else if (UniversalInput.currentInput.GetButtonDown(UniversalControl.rightClick))
                {
                    playercontrol.localPC.cmds.CallCmdIssuePing(actualMapLocation, 1);
                    pingCooldown = 1.0f;
                }
            }

            // Wheel up lowers the orthographic size, which zooms in; the result is only clamped
            // further down, when a local player exists.
            currentMapSize -= UniversalInput.currentInput.GetAxis(UniversalControl.mouseWheel) * scaleSpeed;


            if (cursorLocation != cell)
            {
                cursorLocation = cell;
                UpdateCellInfo();
            }
        }
        else if (target)
        {
            target = null;
            newTarget = true;
        }


        if (newTarget)
        {
            if (target)
            {
                // Every object hit on the raycast layer is expected to carry a Note; without one
                // this line throws.
                outputText.text = target.GetComponent<Note>().note;
            }
            else
            {
                outputText.text = string.Empty;
            }
        }


        if (playercontrol.localPC)
        {
            // Zoom and camera follow are skipped entirely while there is no local player.
            currentMapSize = Mathf.Clamp(currentMapSize, minMapSize, maxMapSize);
            mapCamera.orthographicSize = currentMapSize;
            
            Vector3 camTarget = playercontrol.localPC.transform.position;
            camTarget.y = mapCamera.transform.position.y;


            Vector3 mapPos = new Vector3(
                CellManager.cellManager.currentCell.x * 1024,
                0,
                CellManager.cellManager.currentCell.y * 1024);
            camTarget += mapPos;
            // The view center may move at most maxMapSize - currentMapSize from the map center.
            // With mapCenter 4096, max 5120 and zoom 3072, x is held to 2048..6144; at full
            // zoom-out the range collapses to the center.
            camTarget.x = Mathf.Clamp(camTarget.x,
                -(maxMapSize - currentMapSize) + mapCenter,
                maxMapSize - currentMapSize + mapCenter);
            camTarget.z = Mathf.Clamp(camTarget.z,
                -(maxMapSize - currentMapSize) + mapCenter,
                maxMapSize - currentMapSize + mapCenter);

            // The clamp is done with the cell offset added, then the offset is removed again to
            // match the camera placement from Start; the camera moves up to 10000 units per
            // second.
            mapCamera.transform.position = Vector3.MoveTowards(mapCamera.transform.position, camTarget-mapPos, 10000 * Time.deltaTime);
        }
    }

    /// <summary>
    /// Reports whether the pointer is over the map while one of four HUD states is shown and no
    /// popup is open. As a side effect it fills cursorMapLocation, which Update needs before
    /// converting it.
    /// </summary>
    private bool CursorInside()
    {
        if (UI_HUDManager.HUDCanvas.huds != UI_HUDManager.HudState.menus &&
            UI_HUDManager.HUDCanvas.huds != UI_HUDManager.HudState.contracts &&
            UI_HUDManager.HUDCanvas.huds != UI_HUDManager.HudState.objectives &&
            UI_HUDManager.HUDCanvas.huds != UI_HUDManager.HudState.map)

        {
            return false;
        }

        if (UI_HUDManager.HUDCanvas.PopupOpen())
        {
            return false;
        }

        cursorMapLocation = mapRect.InverseTransformPoint(UniversalInput.currentInput.GetVector2(UniversalControl.mousePosition));
        return
            mapRect.rect.Contains(cursorMapLocation);
    }

    public void RemoveCaptainMarker()
    {
        if (playercontrol.localPC.hpModule.isCaptain)
        {
            // Ping type -1 at the origin is only sent for the captain; RemoveCrewMarker sends -2
            // without that check.
            playercontrol.localPC.cmds.CallCmdIssuePing(Vector3.zero, -1);
        }
    }

    public void RemoveCrewMarker()
    {
        playercontrol.localPC.cmds.CallCmdIssuePing(Vector3.zero, -2);
    }

    private void UpdateCellInfo()
    {
        // Nothing is shown when the name label is not assigned.
        if (!locationName)
            return;
        
        CellData cellData = CellManager.cellManager.GetCellDataSafe(cursorLocation);
        if (!cellData)
        {
            locationName.text = string.Empty;
            locationInfo.text = string.Empty;
            ownerImage.gameObject.SetActive(false);
            return;
        }


        if (cellData.cellName == null || cellData.cellName.Length < 1)
        {
            locationName.text = "Open Waters";
        }
        else
        {
            locationName.text = cellData.cellName;
        }


        // curClan keeps the main owner for the dossier, because mainOwnerData is reused for each
        // influencer in the loop below.
        GMData.ClanData mainOwnerData = null;
        GMData.ClanData curClan = null;
        string displayText = string.Empty;

        if (cellData.mainInfluencer != null)
        {
            curClan = mainOwnerData = GMData.GMDataScript.GetClanData(cellData.mainInfluencer.factionID);
        
            displayText += $"<align=\"center\">{mainOwnerData.GetName()}<align=\"left\">";
            ownerImage.gameObject.SetActive(true);
            ownerImage.material = mainOwnerData.flag.blipCoreMaterial;
        }
        else
        {
            displayText += $"<align=\"center\">Uncontrolled<align=\"left\">";
            ownerImage.gameObject.SetActive(false);
        }
        


        displayText += "\n\nInfluencers:";
        // Sorted by negated influence, so the largest comes first; null entries sort as 0.
        // Influences 5, 12 and null come out as 12, 5, null.
        var maininfluences = cellData.GetInfluences()
            .OrderBy((CellData.ClanInfluence i) => i != null ? -i.influence : 0);

        bool influenceFlag = false;
        foreach (var influence in maininfluences)
        {
            if (influence != null)
            {
                // Zero-influence entries are skipped, and "None" is printed only when no entry was
                // written.
                if (influence.influence != 0)
                {
                    influenceFlag = true;
                    mainOwnerData = GMData.GMDataScript.GetClanData(influence.factionID);
                    displayText += $"\n{influence.influence.ToString()}: {mainOwnerData.GetName()}";
                        
                }
            }
        }

        if (!influenceFlag)
        {
            displayText += $"\nNone";
        }



        if (cellData.mainInfluencer != null)
        {
            displayText += "\n\n";
            displayText += curClan.GetFactionDossier();
        }
        
        
        displayText += "\n\nFaction Facilities:";
        
        // An empty description is replaced by "None"; a non-empty one is appended as it stands,
        // with no line break added first.
        if (cellData.factionFacilitiesDescription != "")
        {
            displayText += cellData.factionFacilitiesDescription;
        }
        else
        {
            displayText += $"\nNone";
        }

        locationInfo.text = displayText;
    }
}
