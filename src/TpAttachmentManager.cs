using UnityEngine;

// What a player's third-person model carries: the tool in the right hand and the equipment worn,
// both by id (-1 for none).
public class TpAttachmentManager : MonoBehaviour
{
    public GameObject[] tools = new GameObject[0];
    public GameObject[] equipment = new GameObject[0];
    public int activeToolID = -1;
    public int equipedEquipment = -1;

    public virtual void rightHandGrip(bool grip, int tool)
    {
        activeToolID = grip ? tool : -1;
        for (int i = 0; i < tools.Length; i++)
            tools[i].SetActive(i == activeToolID);
    }

    public void EquipEquipment(int id, bool equip)
    {
        if (equip)
            equipedEquipment = id;
        else if (equipedEquipment == id)
            equipedEquipment = -1;
        for (int i = 0; i < equipment.Length; i++)
            equipment[i].SetActive(i == equipedEquipment);
    }
}
