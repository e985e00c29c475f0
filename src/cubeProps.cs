/*
 * Holds the build data of one placeable ship part and tracks its placement state. Nested classes
 * describe a part's resource cost, its alternate variants keyed by connection type, and its
 * connection points with their direction and type. The ghost-collision counter, the biggest-chunk
 * flag and the grid-blocking flag all feed DetermineShade. DetermineShade swaps the part's
 * materials through the given focus, but only when the resulting shade mode changes. Trigger
 * contacts are forwarded to partCollidedCallback, which depends on the kinematic Rigidbody added
 * in Awake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class cubeProps : MonoBehaviour
{
	public PartStatistics ps;

	public string cubeName; 
	public float maxHp;
	public float mass;
	public int objID;
	public float damageReduction;
	public bool blastResist;
	public int firepower;
	public bool hasAccuracyScaling;
	public int pressure; 
	public int pressureDraw;
	public bool reconPod;
	public int cargoCapacity;
	public int cargoMass;
	public BuildPart.DrawType drawType;
	public BuildPart.partTypes[] partType; //engine, special, entry, helm, weapon
	public bool isBalloon;
	public bool isFastTravelPart;
	public bool fortsOnly;
	public bool showIfNotFort;
	public bool teleporter;
	public bool vehicle;
	public bool autohammer;
	public int rotCor;
	public float handScale;
	public Vector3 COMOffset;
	public Vector3 thrustOffset = Vector3.zero;
	public Vector3 thrustDirection = Vector3.forward;
	public int thrust;
	public int buoyancy;

	public Vector3 localUp = Vector3.up;
	public Vector3 localRight = Vector3.right;

	public bool hideInNeighborSearch;
	public int ttType;
	public bool hideFromSelection;
	
	public List<Vector3> brothers; //alternate positions that don't intersect
	public GameObject battlePF;
	public bool undeleteable;
	public bool groupable;
	public int groupNum;
	[System.NonSerialized] public bool failedVerification;
	public Sprite invImg;
	public BuildPart.PartCategories[] sortCatagories;
	public string sortName;
	
	public allowForPart allowed;
	public int numberOfParts = 1;
	public bool mustBeUpright;
	public GameObject connectionFaces;
	public bool controlStation;

	/// <summary>
	/// Counts overlapping ghost-cube contacts. Any non-zero value counts as colliding, so every
	/// enter call needs a matching exit call.
	/// </summary>
	private int ghostCubeColliding;

	private bool inBiggestChunk = true;

	private bool blockingGridPlacement;

	[System.NonSerialized] public bool autohammered;

	public QuestManager.Challenge unlocksWithChallenge = QuestManager.Challenge.none;
	public QuestManager.Challenge[] extraUnlockChallenges = new QuestManager.Challenge[0];
	public bool allowedOnForts = true;

	/// <summary>
	/// Pairs an alternate part with the connection type that selects it.
	/// </summary>
	[Serializable]
	public class AlternateParts
	{
		public cubeProps cp;
		public int connectionType;
	}

	public cubeProps mirrorPart;
	public Vector3 mirrorCenter;

	public string partGroupName;
	public bool hasSubparts;
	public cubeProps[] subParts;
	public bool hideBecauseGrouped;
	[SerializeField] private bool hasAlternates;
	[SerializeField] private AlternateParts[] alternateParts;

	public bool isAlternate;

	[Serializable]
	public class ResourceCost
    {
		public CargoParcel.CargoItem resource;
		public int cost;

		public ResourceCost() // default constructor for safety
		{

		}

		public ResourceCost(CargoParcel.CargoItem resource, int cost)
		{
			this.cost = cost;
			this.resource = resource;
		}
    }

	[Serializable]
	public class PartCost
    {
		/// <summary>
		/// AddToTotal indexes by each entry's resource, so duplicate resources in this array add
		/// into the same slot.
		/// </summary>
		[SerializeField] private ResourceCost[] resourceCosts;

		public ResourceCost[] GetResource() { return resourceCosts; }

        /// <summary>
        /// total must have exactly one slot per acquirable cargo type, otherwise the call logs and
        /// changes nothing. mod scales each cost: a cost of 5 removes 5 with mod -1 and adds 10
        /// with mod 2.
        /// </summary>
        public void AddToTotal(int[] total, int mod = 1)
        {
            if (total.Length != CargoParcel.allCargoDatas.acquireableCargoCount)
            {
                Debug.Log("adding to wrong size array");
                return;
            }

			for (int i = 0; i < resourceCosts.Length; ++i)
			{
				total[resourceCosts[i].resource.CargoToIndex()] += resourceCosts[i].cost * mod;
			}
        }

        /// <summary>
        /// Costs are paired by position, so other must have at least as many entries in the same
        /// resource order. Each entry gains other's cost times mod.
        /// </summary>
        public void AssimilateOtherCost(PartCost other, int mod)
        {
	        for (int i = 0; i < resourceCosts.Length; i++)
	        {
		        resourceCosts[i].cost += other.resourceCosts[i].cost * mod;
	        }
        }
        /// <summary>
        /// The array reference is shared, not copied, so a later AssimilateOtherCost on this cost
        /// also changes other's entries.
        /// </summary>
        public void UpdateCost(PartCost other)
        {
	        resourceCosts = other.resourceCosts;
        }
		/// <summary>
		/// An empty array makes AddToTotal loop zero times.
		/// </summary>
		public PartCost()
		{
			resourceCosts = new ResourceCost[]{};
		}
		public PartCost(ResourceCost[] r)
		{
			resourceCosts = r;
        }

		public PartCost(CargoParcel.CargoItem r1, int r1Amount)
		{
			resourceCosts = new ResourceCost[]
			{
				new ResourceCost
				{
					resource = r1,
					cost = r1Amount
				}
			};
        }

        public PartCost(CargoParcel.CargoItem r1, int r1Amount, CargoParcel.CargoItem r2, int r2Amount, CargoParcel.CargoItem r3, int r3Amount)
        {
	        resourceCosts = new ResourceCost[]
	        {
		        new ResourceCost
		        {
			        resource = r1,
			        cost = r1Amount
		        },
		        new ResourceCost
		        {
			        resource = r2,
			        cost = r2Amount
		        },
		        new ResourceCost
		        {
			        resource = r3,
			        cost = r3Amount
		        }
	        };
        }
    }

	public enum ConnectionDirection
	{
		right,
		up,
		forward,
		left,
		down,
		back
	}

	[Serializable]
	public class PartConnection
    {
		
		public int connectionType;
		public ConnectionDirection connectionDirection;
		public Vector3Int location;

		/// <summary>
		/// Only the sign of each axis of n is read, and the first non-zero axis in the order x, y,
		/// z decides. So (1, 1, 0) gives right and (0, -2, 0) gives down; an all-zero n leaves the
		/// enum default, right.
		/// </summary>
		public PartConnection(Vector3Int l, Vector3Int n, int t)
        {
			connectionType = t;
			location = l;

			if (n.x > 0)
            {
				connectionDirection = ConnectionDirection.right;
			}
			else if (n.x < 0)
			{
				connectionDirection = ConnectionDirection.left;
			}
			else if(n.y > 0)
            {
				connectionDirection = ConnectionDirection.up;
			}
			else if (n.y < 0)
            {
				connectionDirection = ConnectionDirection.down;
			}
			else if (n.z > 0)
			{
				connectionDirection = ConnectionDirection.forward;
			}
			else if (n.z < 0)
			{
				connectionDirection = ConnectionDirection.back;
			}
        }

		public Vector3Int GetConnectionDirectionInt()
        {
			switch (connectionDirection)
			{
				case ConnectionDirection.right:
					return Vector3Int.right;

				case ConnectionDirection.up:
					return Vector3Int.up;
				
				case ConnectionDirection.forward:
					return new Vector3Int(0, 0, 1);
				
				case ConnectionDirection.left:
					return Vector3Int.left;

				case ConnectionDirection.down:
					return Vector3Int.down;

				case ConnectionDirection.back:
					return new Vector3Int(0, 0, -1);
				
				default:
					return Vector3Int.zero;
			}
		}
		
		public Vector3 GetConnectionDirectionFloat()
		{
			switch (connectionDirection)
			{
				case ConnectionDirection.right:
					return Vector3.right;

				case ConnectionDirection.up:
					return Vector3.up;
				
				case ConnectionDirection.forward:
					return Vector3.forward;
				
				case ConnectionDirection.left:
					return Vector3.left;

				case ConnectionDirection.down:
					return Vector3.down;

				case ConnectionDirection.back:
					return Vector3.back;
				
				default:
					return Vector3.zero;
			}
		}

		/// <summary>
		/// Types 4 and 5 share blue, and any type without a case is white.
		/// </summary>
		public Color GetConnectionColor()
		{
			switch (connectionType)
			{
				case 1:
					return Color.green;
				
				case 2:
					return Color.yellow;
				
				case 3:
					return new Color(1, 0, 1);
				
				case 4:
					return Color.blue; // thin connector

				case 5:
					return Color.blue; // large connector
				
				default:
					return Color.white;
			}
		}

		/// <summary>
		/// The unit direction is scaled by connector type: 0.25 for type 4, 1.875 for type 5, and 1
		/// otherwise.
		/// </summary>
		public Vector3 GetConnectionDirectionAndLength()
        {
			Vector3 dir = Vector3.zero;
			switch (connectionDirection)
			{
				case ConnectionDirection.right:
					dir = Vector3.right;
					break;

				case ConnectionDirection.up:
					dir = Vector3.up;
					break;

				case ConnectionDirection.forward:
					dir = Vector3.forward;
					break;

				case ConnectionDirection.left:
					dir = Vector3.left;
					break;

				case ConnectionDirection.down:
					dir = Vector3.down;
					break;

				case ConnectionDirection.back:
					dir = Vector3.back;
					break;
			}

			switch (connectionType)
			{
				case 4: // thin
					dir *= 0.25f;
					break;

				case 5: // alpha, beta, gamma
					dir *= 1.875f;
					break;
			}
			
			return dir;
        }
	}
	
	public delegate void PartEvent(cubeProps cp, Collider col);
	public PartEvent partCollidedCallback;
	
	public PartCost partCost;
	

	public PartConnection[] connections;

	/// <summary>
	/// Returns the objID of the first alternate whose connection type matches ct according to
	/// AirshipGenerator.DoConnectionFacesMatch. p is 0 whenever false is returned.
	/// </summary>
	public bool GetAlternatePart(int ct, out int p)
	{
		if (!hasAlternates)
		{
			p = 0;
			return false;
		}

		foreach (AlternateParts a in alternateParts)
		{
			if (AirshipGenerator.DoConnectionFacesMatch(ct, a.connectionType))
			{
				p = a.cp.objID;
				return true;
			}
		}

		p = 0;
		return false;
	}

	/// <summary>
	/// Replaces any existing alternates with this single entry.
	/// </summary>
	public void SetupAlternates(cubeProps alt, int t)
	{
		hasAlternates = true;
		alternateParts = new AlternateParts[]{ new AlternateParts() { cp = alt, connectionType = t } };
	}

	public int GetGhostCubeColliding()
	{
		return ghostCubeColliding;
	}

	/// <summary>
	/// Clears the counter outright, however many contacts were recorded.
	/// </summary>
	public void ResetGhostCubeColliding(focus f)
    {
		ghostCubeColliding = 0;
		DetermineShade(f);
    }
	
	public void SetGhostCubeColliding(bool s, focus f)
	{
		// true counts one contact in and false counts one out.
		ghostCubeColliding += s ? 1 : -1;
		DetermineShade(f);
	}

	public void SetInBiggestChunk(bool s, focus f)
	{
		inBiggestChunk = s;
		DetermineShade(f);
	}

	public void SetBlockingGridPlacement(bool s, focus f)
    {
		blockingGridPlacement = s;
		DetermineShade(f);
	}

	/// <summary>
	/// 0 means normal materials, 1 invalid and 2 autohammer overlay. It starts at 0, so a part that
	/// stays normal never has ResetMats called.
	/// </summary>
	private int shadeMode;

	public void DetermineShade(focus f)
    {
		int oldShade = shadeMode;

		// Normal requires being in the biggest chunk, not blocking grid placement, and no ghost
		// collision unless the ghost cube is hidden.
		if (inBiggestChunk && (ghostCubeColliding == 0 || f.ghostCube.hidden) && !blockingGridPlacement)
		{
			if (autohammered && f.showingPartOverlay)
			{
				shadeMode = 2;
			}
			else
			{
				shadeMode = 0;
			}
		}
		else
		{
			shadeMode = 1;
		}

		// Materials are swapped only on a mode change, so repeated calls with unchanged state do
		// nothing.
		if (shadeMode != oldShade)
		{
			if (shadeMode == 1)
			{
				f.setMats(gameObject, f.invalidMaterial);
			}
			else if (shadeMode == 0)
			{
				f.ResetMats(this);
			}
			else if (shadeMode == 2)
			{
				f.setMats(gameObject, f.coveredByAutoHammerMaterial);
            }
        }
	}

	void Awake()
    {
		// Unity raises trigger events only when a Rigidbody is involved, and kinematic keeps
		// physics from moving the part.
		gameObject.AddComponent<Rigidbody>().isKinematic = true;
    }

    // Use this for initialization
    void Start () 
    {
		gameObject.name = cubeName;

		// PlayerPrefs.GetInt gives 0 for a missing key, so faces stay visible by default while a
		// garage exists. A negative setting, or no garage, hides them.
		if (connectionFaces && (PlayerPrefs.GetInt("showCFaces") < 0 || !garage.garageObj))
        {
			connectionFaces.SetActive(false);
        }
	}

	private void OnTriggerEnter(Collider col)
    {
		// When no callback is set, the contact is ignored.
		partCollidedCallback?.Invoke(this, col);
	}

	private void OnDrawGizmos()
    {
		// part connections
		foreach (PartConnection pc in connections)
		{
			Gizmos.color = pc.GetConnectionColor();

			// Each marker sits halfway along the scaled direction from the connection location.
			// For example, type 5 facing right at (0,0,0) lands 0.9375 units to the local right.
			Gizmos.DrawCube(transform.position + transform.TransformDirection((Vector3)pc.location + (pc.GetConnectionDirectionAndLength() / 2)), Vector3.one / 3.5f);
		}
	}

	private void OnDrawGizmosSelected()
    {
		Gizmos.color = Color.white;
		// Marks the centre-of-mass offset, converted from local space.
		Gizmos.DrawSphere(transform.TransformPoint(COMOffset), 0.25f);
	}

	private void OnDestroy()
    {
		// Dropping the delegate releases any listeners held by this part.
		partCollidedCallback = null;
    }
}
