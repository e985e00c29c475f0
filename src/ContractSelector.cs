/*
 * Builds the text of a contract detail panel from a compact contract record and lets the player
 * accept that contract. Configure expands the record into type-specific data through RollContract,
 * then writes the name, difficulty label, requirements, rewards, destination and description into
 * the serialized Text fields. Every type except refining raises the gold reward by half when the
 * local player's clan is the main influencer of the giving cell. SelectContract submits the stored
 * record to the shared contract system. On success it either redisplays the replacement and writes
 * it back into the provider's slot, or hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContractSelector : MonoBehaviour {

	/// <summary>
	/// The record last passed to Configure. SelectContract submits exactly this value.
	/// </summary>
	private Contracts.QuickContract contract;
	public ContractProvider provider;
	/// <summary>
	/// Index into provider.availableContracts that SelectContract overwrites with the replacement
	/// contract.
	/// </summary>
	public int storedInProviderSlot;

	[SerializeField] private Text contractName;
	[SerializeField] private Text contractDifficulty;
	[SerializeField] private Text contractRequirements;
	[SerializeField] private Text contractRewards;
	
	[SerializeField] private Text contractDestination;
	
	[SerializeField] private GameObject selectButton;

	[SerializeField] private Text contractDescription;

	/// <summary>
	/// Handed to Contracts.TakeContract as the place the contract is taken from.
	/// </summary>
	public Transform providerLocation;
	/// <summary>
	/// When true, a successful selection hides the panel instead of showing the replacement
	/// contract.
	/// </summary>
	public bool hideOnSelect;

	public void Configure(Contracts.QuickContract c)
	{
		contract = c;

		// Reused as the difficulty label in every case. A difficulty with no matching case leaves
		// it empty or null, and null concatenates as nothing.
		string s = string.Empty;

		// The stored int is cast back to the enum. A value matching no case still updates the
		// contract field, but leaves every text field as it was.
		switch ((Contracts.Contract.ContractType)c.contractType)
		{
			//Delivery contracts
			case Contracts.Contract.ContractType.delivery:
				Contracts.DeliveryContractData delivery = new Contracts.DeliveryContractData();
				// All delivery details below come from this roll, not from the record's own
				// fields.
				delivery.RollContract(contract);

				int deliveries = delivery.deliveriesToMake;
				

				contractName.text = "Delivery";
				
				contractRequirements.text = string.Empty;
				// The gold line appears only when the contract costs something, while cargo
				// capacity is always listed.
				if (delivery.contractCost > 0)
					contractRequirements.text += delivery.contractCost.ToString() + " Gold\n";
					
				contractRequirements.text += delivery.requiredCargoPads.ToString() + " Cargo Capacity";

				bool isClanMember = false;
				// Only a non-zero clan id is compared with the giving cell's main influencer.
				ulong clanID = playercontrol.localPC.hpModule.clanId;
				if (clanID > 0)
				{
					CellData giverCell = CellManager.cellManager.GetCellData(delivery.baseContract.givenByX, delivery.baseContract.givenByY);
					if (giverCell && giverCell.mainInfluencer != null && giverCell.mainInfluencer.factionID == clanID)
					{
						isClanMember = true;
					}
				}

				int goldReward = delivery.rewardAmount;
				// Multiplying before dividing keeps the half. In integer arithmetic a reward of 25
				// becomes 75 / 2 = 37, whereas 25 * (3 / 2) would stay 25.
				if (isClanMember)
					goldReward = goldReward * 3 / 2;

				contractRewards.text = goldReward.ToString(); 
				contractRewards.text += " ";
				contractRewards.text += CargoParcel.GetCargoName(delivery.rewardResource);
				if (isClanMember)
					contractRewards.text += "\n(+50% Faction Bonus)";
				
				//make some variables to log transport method information
				bool landAccessible = true;
				bool seaAccessible = true;

				// Both fields are cleared together because the loop appends to them once per
				// delivery.
				contractDestination.text = contractDescription.text = string.Empty;
				for (int i = 0; i < deliveries; i++)
				{
					contractDestination.text += CellManager.cellManager.GetCellData(delivery.cargoDeliveries[i].destination).cellName;
					// The newline goes only between names, so three deliveries give three lines
					// with no trailing break.
					if (i < deliveries - 1)
						contractDestination.text += "\n";

					contractDescription.text += "Deliver " + delivery.cargoDeliveries[i].deliverySize.ToString() + " " + CargoParcel.GetCargoName(delivery.cargoDeliveries[i].deliveryResource) + " parcels to " +
						CellManager.cellManager.GetCellData(delivery.cargoDeliveries[i].destination).cellName + ". ";

					// AND-ing across deliveries means a vehicle type is offered only if every
					// delivery point accepts it.
					landAccessible &= delivery.cargoDeliveries[i].deliveryPoint.landshipAccessible;
					seaAccessible &= delivery.cargoDeliveries[i].deliveryPoint.watercraftAccessible;
				}
				
				//toss a line onto the requirements text showing vehicle types
				contractRequirements.text += "\nAirship";
				// Airship is always listed. Land-only adds "or Landship", sea-only adds "or
				// Watercraft", and both give the comma form naming all three.
				if (landAccessible)
				{
					if (seaAccessible)
						contractRequirements.text += ",\nLandship\nor Watercraft";
					else
						contractRequirements.text += "\nor Landship";
				}
				else if(seaAccessible)
					contractRequirements.text += "\nor Watercraft";
				
				// Difficulty values outside 0 to 3 leave the label empty.
				s = string.Empty;
				switch (contract.difficulty)
				{
					case 0:
						s = "Single";
						break;
					case 1:
						s = "Double";
						break;
					case 2:
						s = "Large";
						break;
					case 3:
						s = "Triple";
						break;
				}

				contractDifficulty.text = s;

				break;

			case Contracts.Contract.ContractType.harvest:

				Contracts.HarvestContractData hd = new Contracts.HarvestContractData();
				hd.RollContract(contract);

				contractName.text = "Harvest";

				s = string.Empty;
				switch (contract.difficulty)
				{
					case 0:
						s = "Small";
						break;
					case 1:
						s = "Medium";
						break;
					case 2:
						s = "Large";
						break;
					case 3:
						s = "Huge";
						break;
				}

				contractDifficulty.text = s;

				// Harvest always lists capacity and mining tools, with gold following only when
				// the cost is positive.
				contractRequirements.text = "Cargo Capacity";
				contractRequirements.text += "\nMining Tools";
				
				if (hd.contractCost > 0)
					contractRequirements.text += "\n" + hd.contractCost.ToString() + " Gold";

				bool isClanMember2 = false;
				ulong clanID2 = playercontrol.localPC.hpModule.clanId;
				if (clanID2 > 0)
				{
					CellData giverCell = CellManager.cellManager.GetCellData(hd.baseContract.givenByX, hd.baseContract.givenByY);
					if (giverCell && giverCell.mainInfluencer != null && giverCell.mainInfluencer.factionID == clanID2)
					{
						isClanMember2 = true;
					}
				}

				int goldReward2 = hd.rewardAmount;
				if (isClanMember2)
					goldReward2 = goldReward2 * 3 / 2;

				contractRewards.text = goldReward2.ToString();
				contractRewards.text += " ";
				contractRewards.text += CargoParcel.GetCargoName(hd.rewardResource);
				if (isClanMember2)
					contractRewards.text += "\n(+50% Faction Bonus)";
				
				// The drop-off is the giving cell itself, read from the record's coordinates.
				contractDestination.text = CellManager.cellManager.GetCellData(c.givenByX, c.givenByY).cellName;
				// The description quotes the destination text just set, so that assignment must
				// stay above this one.
				contractDescription.text = "Mine " + hd.deliverySize.ToString() + " " + CargoParcel.GetCargoName(hd.deliveryResource) + " parcels and deliver them to "
					+ contractDestination.text + ".";
				
				break;
			
			case Contracts.Contract.ContractType.capture:

				Contracts.CaptureContractData captureData = new Contracts.CaptureContractData();
				captureData.RollContract(contract);

				contractName.text = "Capture";

				// A difficulty outside 0 to 3 leaves s null, which shows as a blank rank in the
				// description below.
				s = null;
				switch (contract.difficulty)
				{
					case 0:
						s = "Rank D";
						break;
					case 1:
						s = "Rank C";
						break;
					case 2:
						s = "Rank B";
						break;
					case 3:
						s = "Rank A";
						break;
				}

				// The harpoon is always listed, and the gold cost follows on its own line only
				// when positive.
				contractRequirements.text = "Harpoon";

				if (captureData.contractCost > 0)
					contractRequirements.text += "\n" + captureData.contractCost.ToString() + " Gold";

				contractDifficulty.text = s;
				
				contractDestination.text = CellManager.cellManager.GetCellData(captureData.destination).cellName;
				
				bool isClanMember3 = false;
				ulong clanID3 = playercontrol.localPC.hpModule.clanId;
				if (clanID3 > 0)
				{
					CellData giverCell = CellManager.cellManager.GetCellData(captureData.baseContract.givenByX, captureData.baseContract.givenByY);
					if (giverCell && giverCell.mainInfluencer != null && giverCell.mainInfluencer.factionID == clanID3)
					{
						isClanMember3 = true;
					}
				}

				int goldReward3 = captureData.rewardAmount;
				if (isClanMember3)
					goldReward3 = goldReward3 * 3 / 2;

				contractRewards.text = goldReward3.ToString();
				contractRewards.text += " ";
				contractRewards.text += CargoParcel.GetCargoName(captureData.rewardResource);
				if (isClanMember3)
					contractRewards.text += "\n(+50% Faction Bonus)";

				// Both s and contractDestination.text must already be set before this description
				// is built.
				contractDescription.text = "Find and return the " + s + " quarry to " + contractDestination.text + ". " +
				                           "The quarry will attempt to flee when defeated.";
				
				break;

			case Contracts.Contract.ContractType.rescue:
				
				Contracts.RescueContractData rescueData = new Contracts.RescueContractData();
				rescueData.RollContract(contract);

				contractName.text = "Rescue";

				s = null;
				switch (contract.difficulty)
				{
					case 0:
						s = "Rank D";
						break;
					case 1:
						s = "Rank C";
						break;
					case 2:
						s = "Rank B";
						break;
					case 3:
						s = "Rank A";
						break;
				}

				contractRequirements.text = "Harpoon";

				if (rescueData.contractCost > 0)
					contractRequirements.text += "\n" + rescueData.contractCost.ToString() + " Gold";

				contractDifficulty.text = s;
				
				contractDestination.text = CellManager.cellManager.GetCellData(rescueData.destination).cellName;
				
				bool isClanMember4 = false;
				ulong clanID4 = playercontrol.localPC.hpModule.clanId;
				if (clanID4 > 0)
				{
					CellData giverCell = CellManager.cellManager.GetCellData(rescueData.baseContract.givenByX, rescueData.baseContract.givenByY);
					if (giverCell && giverCell.mainInfluencer != null && giverCell.mainInfluencer.factionID == clanID4)
					{
						isClanMember4 = true;
					}
				}

				int goldReward4 = rescueData.rewardAmount;
				if (isClanMember4)
					goldReward4 = goldReward4 * 3 / 2;

				contractRewards.text = goldReward4.ToString();
				contractRewards.text += " ";
				contractRewards.text += CargoParcel.GetCargoName(rescueData.rewardResource);
				if (isClanMember4)
					contractRewards.text += "\n(+50% Faction Bonus)";
				
				// Same layout as capture; only the description's wording differs.
				contractDescription.text = "Find and return the " + s + " rescue to " + contractDestination.text + ". " +
				                           "Destruction of the quarry fails the contract.";
				break;
			
			case Contracts.Contract.ContractType.hunt:
				
				Contracts.HuntContractData hunt = new Contracts.HuntContractData();
				hunt.RollContract(contract);

				contractName.text = "Hunt";

				s = null;
				switch (contract.difficulty)
				{
					case 0:
						s = "Rank D";
						break;
					case 1:
						s = "Rank C";
						break;
					case 2:
						s = "Rank B";
						break;
					case 3:
						s = "Rank A";
						break;
					// Only the hunt panel has a label for difficulty 4.
					case 4:
						s = "Faction Attack";
						break;
				}

				contractDifficulty.text = s;

				
				// Requirements are always overwritten here, falling back to "None" when the hunt
				// is free.
				if (hunt.contractCost > 0)
					contractRequirements.text = hunt.contractCost.ToString() + " Gold";
				else
					contractRequirements.text = "None";


				// The destination shown is that of the first enemy encounter, so the roll must
				// produce at least one.
				contractDestination.text = CellManager.cellManager.GetCellData(hunt.enemyEncounters[0].destination).cellName;
				
				bool isClanMember5 = false;
				ulong clanID5 = playercontrol.localPC.hpModule.clanId;
				if (clanID5 > 0)
				{
					CellData giverCell = CellManager.cellManager.GetCellData(hunt.baseContract.givenByX, hunt.baseContract.givenByY);
					if (giverCell && giverCell.mainInfluencer != null && giverCell.mainInfluencer.factionID == clanID5)
					{
						isClanMember5 = true;
					}
				}

				int goldReward5 = hunt.rewardAmount;
				if (isClanMember5)
					goldReward5 = goldReward5 * 3 / 2;

				contractRewards.text = goldReward5.ToString();
				contractRewards.text += " ";
				contractRewards.text += CargoParcel.GetCargoName(hunt.rewardResource);
				
				// The bounty line is added whether or not the faction bonus applies.
				contractRewards.text += "\nQuarry Bounty";

				if (isClanMember5)
					contractRewards.text += "\n(+50% Faction Bonus)";
				
				contractDescription.text = "Find and defeat the " + s + " quarry at " + contractDestination.text + ".";

				break;
			
			case Contracts.Contract.ContractType.smuggling:
				
				Contracts.SmugglingContractData smug = new Contracts.SmugglingContractData();
				smug.RollContract(contract);

				contractName.text = "Smuggling";
				// The pickup size is the only requirement listed; no gold line is added for
				// smuggling.
				contractRequirements.text = smug.pickupSize.ToString() + " Cargo Capacity\n";

				s = null;
				switch (contract.difficulty)
				{
					case 0:
						s = "Low Value";
						break;
					case 1:
						s = "Medium Value";
						break;
					case 2:
						s = "High Value";
						break;
					case 3:
						s = "Extreme Value";
						break;
				}

				contractDifficulty.text = s;
				
				bool isClanMember6 = false;
				ulong clanID6 = playercontrol.localPC.hpModule.clanId;
				if (clanID6 > 0)
				{
					CellData giverCell = CellManager.cellManager.GetCellData(smug.baseContract.givenByX, smug.baseContract.givenByY);
					if (giverCell && giverCell.mainInfluencer != null && giverCell.mainInfluencer.factionID == clanID6)
					{
						isClanMember6 = true;
					}
				}

				int goldReward6 = smug.rewardAmount;
				if (isClanMember6)
					goldReward6 = goldReward6 * 3 / 2;

				contractRewards.text = goldReward6.ToString();
				contractRewards.text += " ";
				contractRewards.text += CargoParcel.GetCargoName(smug.rewardResource);
				
				contractRewards.text += "\nQuarry Bounty";

				if (isClanMember6)
					contractRewards.text += "\n(+50% Faction Bonus)";
				
				// The destination is the cache cell from the roll, set before the description that
				// quotes it.
				contractDestination.text = CellManager.cellManager.GetCellData(smug.destination).cellName;

				contractDescription.text = "Find the hidden cache of " + smug.pickupSize.ToString() + " " + CargoParcel.GetCargoName(smug.pickupResource) + " at " 
				                                             + contractDestination.text + " and bring the goods back. Beware of bounty hunters.";


				break;
			
			case Contracts.Contract.ContractType.refining:

				Contracts.RefiningContractData refine = new Contracts.RefiningContractData();
				refine.RollContract(contract);

				contractName.text = "Refining";


				// Refining shows its gold cost even when it is zero.
				contractRequirements.text = refine.deliverySize.ToString() + " Cargo Capacity\n";
				contractRequirements.text += refine.contractCost.ToString() + " Gold";
				s = null;
				switch (contract.difficulty)
				{
					case 0:
						s = "Small";
						break;
					case 1:
						s = "Medium";
						break;
					case 2:
						s = "Large";
						break;
					case 3:
						s = "Huge";
						break;
				}

				contractDifficulty.text = s;
				
				// The reward is the same parcel count that was loaded, in refined form, and no
				// faction bonus applies to this type.
				contractRewards.text = refine.deliverySize.ToString();
				contractRewards.text += " Refined ";
				contractRewards.text += CargoParcel.GetCargoName(refine.deliveryResource);
				contractRewards.text += " Parcels";

				// The destination is the drop-off cell from the roll.
				contractDestination.text = CellManager.cellManager.GetCellData(refine.dropOffCell).cellName;
				
				contractDescription.text = "Load " + refine.deliverySize.ToString() + " " + CargoParcel.GetCargoName(refine.deliveryResource) + 
				                           " at " + contractDestination.text + " and refine them. Unrefined resources have no value and must be unloaded at the nearby cargo cache.";
				
				break;
		}
		
	}

	public void SelectContract()
    {
        Contracts.QuickContract newContract;
        
        // On success newContract holds the replacement record. On failure the panel is left
        // unchanged.
        if (Contracts.TakeContract(contract, providerLocation, out newContract))
        {
	        if(!hideOnSelect)
	        {
		        // Configure runs first, so the panel's stored record and text match what goes into
		        // the provider slot.
		        Configure(newContract);
		        // Writing back keeps the provider's copy of this slot identical to the panel's.
		        provider.availableContracts[storedInProviderSlot].contractData = newContract;   
	        }
	        else
				gameObject.SetActive(false);
        }
    }
}
