/*
 * Builds a player model's cosmetic loadout: for each anchor on the origin dummy whose id is in the
 * loadout, it either instantiates the part under one of the parent transforms or recolours palette
 * materials. Instances and their renderers are tracked so ResetCosmeticState can remove them, and
 * team-coloured renderers found in instances are kept for recolouring by team index.
 * ConfigureCosmeticsOrigin runs the whole pass, then rebuilds an optional single-level LOD group,
 * turns off shadows if asked, applies team materials and passes the loadout to the tools.
 * Materials and the palette texture copied during recolouring belong to this object and are
 * destroyed in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class PlayerDummy : MonoBehaviour
{
    /// <summary>
    /// Indexed by team plus two, so team -2 uses element 0 and team 1 uses element 3.
    /// </summary>
    [SerializeField]
    private Material[] teamMaterials;
    public TeamColoredRender[] teamColoredRends;
    public GameObject rightFoot;
    public GameObject[] tools;
    public float[] bump;
    private bool skip;

    [SerializeField]
    private List<Renderer> rends = new List<Renderer>();
    /// <summary>
    /// Instances created by EquipCosmetic; ResetCosmeticState destroys them and clears this list.
    /// </summary>
    private List<GameObject> equipedCosmetics = new List<GameObject>();

    /// <summary>
    /// ConfigureCosmeticsOrigin reads its anchors from this object's cosmeticAnchors, not from this
    /// dummy's own array.
    /// </summary>
    public PlayerDummy origin;

    public PlayerCosmeticAnchor[] cosmeticAnchors;
    public Transform[] cosmeticParents;

    [System.Serializable]
    public class CosmeticPart
    {
        public QuestManager.Cosmetic id;
        public GameObject cosmetic;
        public bool meshSwap;
        public bool hideFoot;
        public Mesh newMesh;

        public bool colorSwap;

        public PlayerCosmeticAnchor[] takeMeWithYous;

        public Renderer[] renderersInCosmetic;
    }

    [System.Serializable]
    public class InitialCosmeticState
    {
        public GameObject cosmetic;

        public Mesh mesh;

        public bool defaultOn;
    }

    [System.Serializable]
    private class GeneratableMaterial
    {
        public Material material;
        public int palletteX;
        public int palletteY;
        [System.NonSerialized] public bool copied;
    }

    public Material GetGenMaterial(int i)
    {
        return generatedMaterials[i].material;
    }

    private void Awake()
    {
        // Cosmetic configuration is skipped unless a network client is running or garage.garageObj
        // is set.
        skip = !(NetworkClient.active || garage.garageObj);
    }

    public toolBase[] toolBasesForCosmetics;

    public int testTeam;
    public QuestManager.Cosmetic[] testConfiguration;
    public Material GetMaterial(int i)
    {
        // Out-of-range indices pick the nearest end: with four materials, 7 gives 3 and -1 gives
        // 0.
        i = Mathf.Clamp(i, 0, teamMaterials.Length-1);
        return teamMaterials[i];
    }

    [SerializeField]
    private bool disableShadows;
    [SerializeField]
    private bool addToLODGroup;

    [SerializeField]
    private LODGroup lodg;

	[ExecuteInEditMode]
	private void OnDestroy()
    {
        // The copies exist only after a colour swap has run, so nothing is destroyed before then.
        if (generatedMaterial)
        {
            for (int i = 0; i < generatedMaterials.Length; i++)
            {
                if (generatedMaterials[i].copied)
                    DestroyImmediate(generatedMaterials[i].material);
            }
            DestroyImmediate(universalMaterial);
            DestroyImmediate(colorPallete);
        }
    }

    private bool generatedMaterial;

    [SerializeField]
    private GeneratableMaterial[] generatedMaterials;

    private Texture2D colorPallete;

    [SerializeField]
    private Material universalMaterial;

    [SerializeField]
    public QuestManager.Cosmetic searchForCosmetic;

    /// <summary>
    /// Team-coloured renderers found inside equipped instances, including inactive ones, so
    /// ChangeTeam can recolour them later.
    /// </summary>
    private List<TeamColoredRender> tempTeamColoredRenders = new List<TeamColoredRender>();

    public void ConfigureCosmetics(HashSet<QuestManager.Cosmetic> loadout, int t)
    {
        ConfigureCosmeticsOrigin(loadout, t);
    }

    public void ConfigureCosmeticsOrigin(HashSet<QuestManager.Cosmetic> loadout, int t)
    {
        if (skip)
        {
            return;
        }

        tempTeamColoredRenders.Clear();
        // A positive hideCosmetics preference swaps in the default loadout, and the tools below
        // receive that default too.
        if (PlayerPrefs.GetInt("hideCosmetics") > 0 && QuestManager.qm)
        {
            loadout = QuestManager.qm.DefaultLoadout();
        }
        
        // Each equipped part may set foot to hide the right foot; it is reactivated here so a
        // previous loadout's hiding does not stick.
        foot = false;
        if (rightFoot && !rightFoot.activeSelf) {
            rightFoot.SetActive(true);
        }

        foreach (PlayerCosmeticAnchor pca in origin.cosmeticAnchors)
        {
            CosmeticPart cp = pca.cosmeticInformation;
            if (loadout.Contains(cp.id))
            {
                EquipCosmetic(pca.cosmeticInformation, t, pca.parentIndex);
            }
        }

        if (rightFoot)
            rightFoot.SetActive(!foot);

        if (addToLODGroup)
        {
            // One LOD level holding every collected cosmetic renderer, culled once it falls below
            // 0.006 of screen height.
            LOD[] lods = new LOD[1];
            lods[0].renderers = rends.ToArray();
            lods[0].screenRelativeTransitionHeight = 0.006f;
            lodg.SetLODs(lods);
        }
        
        if (disableShadows)
        {
            // This covers every child renderer, not only the cosmetics just equipped.
            Renderer[] rs = GetComponentsInChildren<Renderer>();
            foreach (Renderer rend in rs)
            {
                rend.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            }
        }

        // Values of -3 and below skip team colouring; team -2 maps to teamMaterials[0]. Override
        // renderers pick from their own pair by parity, so team -1 or 3 gives index 1 and team 2
        // gives 0.
        if (t > -3)
        {
            foreach (TeamColoredRender ctr in tempTeamColoredRenders)
            {
                if (ctr.materialOverride)
                {
                    ctr.Configure(ctr.materials[Mathf.Abs(t % 2)], this);
                }
                else
                {
                    ctr.Configure(teamMaterials[t + 2], this);
                }
            }
        }


        foreach (toolBase th in toolBasesForCosmetics)
        {
            th.ApplyCosmeticChanges(loadout);
        }
    }

    public void ResetCosmeticState()
    {
        // Each instance's renderers are taken out of the LOD list before the object goes, so the
        // next LOD rebuild holds no destroyed renderers.
        foreach (GameObject c in equipedCosmetics)
        {
            foreach (Renderer rend in c.GetComponent<PlayerCosmeticAnchor>().cosmeticInformation.renderersInCosmetic)
                rends.Remove(rend);
            // Destroy is deferred and only allowed in play mode, so edit-mode calls use
            // DestroyImmediate.
            if (Application.isPlaying)
            {
                Destroy(c);
            }
            else
            {
                DestroyImmediate(c);
            }
        }
        equipedCosmetics.Clear();
    }

    /// <summary>
    /// Set by any equipped part with hideFoot during one configuration pass.
    /// </summary>
    bool foot;

    private void EquipCosmetic(CosmeticPart cp, int t, int parentIndex)
    {  
        foot = foot | cp.hideFoot;

        // Colour-swap parts spawn no object; they only recolour through the first matching swap in
        // QuestManager's options, and return even when none matches.
        if (cp.colorSwap)
        {
            foreach (QuestManager.ColorSwap s in QuestManager.qm.colorSwapOptions)
            {
                if (s.requiredCosmetic == cp.id)
                {
                    // The palette is copied on the first swap only, and each material on the first
                    // swap that recolours it, so later swaps edit those copies instead of shared assets.
                    if(!generatedMaterial)
                    {
                        // The cloned palette becomes the texture of a cloned universal material,
                        // which is stored in generatedMaterials[1].
                        colorPallete = Instantiate(QuestManager.qm.shipColorPaletteBase);
                        universalMaterial = new Material(universalMaterial);
                        universalMaterial.mainTexture = colorPallete;
                        generatedMaterials[1].material = universalMaterial;
                    }

                    for (int i = 0; i < generatedMaterials.Length; i++)
                    {
                        // Every generated material whose palette coordinates equal the swap
                        // location gets the new colour as its main colour.
                        if (s.palleteLocation.x == generatedMaterials[i].palletteX
                            && s.palleteLocation.y == generatedMaterials[i].palletteY)
                        {
                            if (!generatedMaterials[i].copied)
                            {
                                generatedMaterials[i].material = new Material(generatedMaterials[i].material);
                                generatedMaterials[i].copied = true;
                            }
                            generatedMaterials[i].material.color = s.newColor;
                        }
                        
                    }
                    // Palette coordinates are divided by four to reach a texel, so location (8,
                    // 12) writes pixel (2, 3); Apply uploads the change.
                    colorPallete.SetPixel(s.palleteLocation.x/4, s.palleteLocation.y/4, s.newColor);
                    colorPallete.Apply();
                    generatedMaterial = true;
                    return;
                    
                }
            }
            return;
        }

        if (cp.cosmetic)
        {
            // The instance takes the layer of its parent slot so its renderers draw like the rest
            // of the model.
            GameObject newThing = Instantiate(cp.cosmetic, cosmeticParents[parentIndex]);
            var defaultLayer = cosmeticParents[parentIndex].gameObject.layer;

            equipedCosmetics.Add(newThing);
            // Read from the clone's anchor so the renderers listed below are the instance's own.
            PlayerCosmeticAnchor pca = newThing.GetComponent<PlayerCosmeticAnchor>();

            if (cp.newMesh)
            {
                MeshFilter mf = newThing.GetComponent<MeshFilter>();
                // Replaces the mesh only on this instance's MeshFilter.
                mf.sharedMesh = cp.newMesh;
            }


            newThing.SetActive(true);

            foreach (Renderer rend in pca.cosmeticInformation.renderersInCosmetic)
            {
                rend.gameObject.layer = defaultLayer;
                if (addToLODGroup)
                    rends.Add(rend);
            }

            tempTeamColoredRenders.AddRange(newThing.GetComponentsInChildren<TeamColoredRender>(true));

            // Linked parts are equipped recursively with the same team and their own parent slots,
            // even when they are not in the loadout.
            foreach (PlayerCosmeticAnchor pca_child in cp.takeMeWithYous)
            {
                EquipCosmetic(pca_child.cosmeticInformation, t, pca_child.parentIndex);
            }

        }
    }



    public void ChangeTeam(int t)
    {
        // Uses the same team-to-material rule as ConfigureCosmeticsOrigin, applied to the body's
        // renderers as well as those in equipped cosmetics.
        foreach (TeamColoredRender ctr in teamColoredRends)
        {
            if (ctr.materialOverride)
            {
                ctr.Configure(ctr.materials[Mathf.Abs(t % 2)], this);
            }
            else
            {
                ctr.Configure(teamMaterials[t + 2], this);
            }
        }
        foreach (TeamColoredRender ctr in tempTeamColoredRenders)
        {
            if (ctr.materialOverride)
            {
                ctr.Configure(ctr.materials[Mathf.Abs(t % 2)], this);
            }
            else
            {
                ctr.Configure(teamMaterials[t + 2], this);
            }
        }
    }
    public void ApplyDefaultState()
    {
        ResetCosmeticState();
    }

    public void AllOn()
    {
        for (int i = 0; i < cosmeticAnchors.Length; i++)
        {
            // Activates the object each anchor's part data refers to, not the instances in
            // equipedCosmetics.
            cosmeticAnchors[i].cosmeticInformation.cosmetic.SetActive(true);
        }
    }

    public void FindRends()
    {
        // Includes inactive children, so renderers on hidden parts also take team colours.
        teamColoredRends = System.Array.ConvertAll(GetComponentsInChildren(typeof(TeamColoredRender),true), item => (TeamColoredRender)item);
    }
}
