using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

// The hangar: the ship being built (its parts), saving it under saveName, taking it apart, the
// chalkboards with its mass and cost, and the ways out to the battle scenes.
public class garage : MonoBehaviour
{
    // Leaves the hangar for a battle scene; the bottle carries the ship there.
    public class MenuToBattle : MonoBehaviour
    {
        public localPlayer bottle;

        public void EnterBattle(string scene)
        {
            Instantiate(bottle).shipFile = AirshipGenerator.GarageToRawSave();
            SceneManager.LoadScene(scene);
        }
    }

    public static garage garageObj;

    public string saveName = "autosave";
    public List<cubeProps> partsThatExist = new List<cubeProps>();
    public focus fc;
    public menu menus;
    public GameObject saveTileSelector;
    public MenuToBattle battleMTB;
    public MenuToBattle sandboxMTB;
    public Camera shipCamera;
    public TMP_Text[] chalkBoards = new TMP_Text[0];
    public bool updateChalkBoards;

    public static string SaveFolder => Application.persistentDataPath + "/Ships/";

    void Awake()
    {
        garageObj = this;
    }

    void Update()
    {
        if (!updateChalkBoards)
            return;
        updateChalkBoards = false;
        SaveData3 ship = AirshipGenerator.GarageToRawSave();
        string text = "Mass: " + buildPrefabs.bpf.GetMassFromSave(ship) + "\nCost: " + string.Join(" / ", buildPrefabs.bpf.GetShipCostFromSave(ship));
        foreach (TMP_Text board in chalkBoards)
            board.text = text;
    }

    // Writes the ship to <saveName>.ship (JSON) and the ship camera's picture of it, pictureSize
    // pixels square, to <saveName>.png.
    public void HardSave(int pictureSize)
    {
        Directory.CreateDirectory(SaveFolder);
        File.WriteAllText(SaveFolder + saveName + ".ship", JsonUtility.ToJson(AirshipGenerator.GarageToRawSave()));
        RenderTexture target = new RenderTexture(pictureSize, pictureSize, 24);
        shipCamera.targetTexture = target;
        shipCamera.Render();
        RenderTexture.active = target;
        Texture2D picture = new Texture2D(pictureSize, pictureSize);
        picture.ReadPixels(new Rect(0, 0, pictureSize, pictureSize), 0, 0);
        RenderTexture.active = null;
        shipCamera.targetTexture = null;
        File.WriteAllBytes(SaveFolder + saveName + ".png", picture.EncodeToPNG());
        Destroy(picture);
    }

    // Takes the ship apart: its parts are destroyed, or only hidden; keepCore spares the first.
    public void dismantle(bool destroy, bool keepCore)
    {
        for (int i = partsThatExist.Count - 1; i >= (keepCore ? 1 : 0); i--)
        {
            if (destroy)
            {
                Destroy(partsThatExist[i].gameObject);
                partsThatExist.RemoveAt(i);
            }
            else
            {
                partsThatExist[i].gameObject.SetActive(false);
            }
        }
    }
}
