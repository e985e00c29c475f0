using TMPro;
using UnityEngine;

// The hangar's parts list: a search bar and a foldout of part categories.
public class cubeDepot : MonoBehaviour
{
    public TMP_InputField searchBar;
    public GameObject foldoutMenu;

    public void CloseFoldoutMenu()
    {
        foldoutMenu.SetActive(false);
    }

    public void FocusSearchBar()
    {
        searchBar.Select();
    }
}
