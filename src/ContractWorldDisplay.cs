/*
 * Shows a short summary of one contract on a world-space board, using a fixed array of Text slots.
 * The display's own contractType picks which data class rolls the record and which slot receives
 * which value. Several accessors share a slot, so what a slot means depends on that type. A board
 * assigns the difficulty and type to each new record and then calls SetContract, which keeps the
 * record in contractData so it can be taken later.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContractWorldDisplay : Activatable
{
    public Contracts.Contract.ContractType contractType;
    /// <summary>
    /// Not serialized, so it holds a value only after SetContract has run.
    /// </summary>
    [System.NonSerialized] public Contracts.QuickContract contractData;
    
    public int difficulty = -1;

    /// <summary>
    /// Slot 0 holds size or rank, 1 location or resource, 2 reward amount, 3 reward resource, 4
    /// cost. Smuggling writes slots 0 to 3 directly, each with its own meaning.
    /// </summary>
    public Text[] texts = new Text[5];

    public Text DeliverySize()
    {
        return texts[0];
    }

    public Text DeliveryLocation()
    {
        return texts[1];
    }

    public Text RewardSize()
    {
        return texts[2];
    }

    public Text Reward()
    {
        return texts[3];
    }

    public Text Cost()
    {
        return texts[4];
    }
    
    public Text HarvestResource()
    {
        return texts[1];
    }
    
    public Text QuarryRank()
    {
        return texts[0];
    }
    
    public Text QuarryLocation()
    {
        return texts[1];
    }
    
    public void SetContract(Contracts.QuickContract contract)
    {
        contractData = contract;
        // Switches on the display's type, not the record's contractType, so the two must agree.
        switch (contractType)
        {
            case Contracts.Contract.ContractType.delivery:

                Contracts.DeliveryContractData delivery = new Contracts.DeliveryContractData();
                delivery.RollContract(contract);

                int deliveries = delivery.deliveriesToMake;
                
                DeliverySize().text = delivery.requiredCargoPads.ToString();
                
                // More than one delivery shows a count such as "3 Locations" instead of a single
                // cell name.
                if(deliveries > 1)
                    DeliveryLocation().text = deliveries.ToString() + " Locations";
                else
                    DeliveryLocation().text = CellManager.cellManager.GetCellData(delivery.cargoDeliveries[0].destination).cellName;
                
                RewardSize().text = delivery.rewardAmount.ToString();
                Reward().text = CargoParcel.GetCargoName(delivery.rewardResource); 

                break;

            case Contracts.Contract.ContractType.harvest:

                Contracts.HarvestContractData hd = new Contracts.HarvestContractData();
                hd.RollContract(contract);

                DeliverySize().text = hd.deliverySize.ToString();
                HarvestResource().text = CargoParcel.GetCargoName(hd.deliveryResource);

                RewardSize().text = hd.rewardAmount.ToString();
                Reward().text = CargoParcel.GetCargoName(hd.rewardResource); 
                // Of the accessors, only harvest writes through Cost to slot 4.
                Cost().text = hd.contractCost.ToString();

                break;
            
            case Contracts.Contract.ContractType.hunt:
            case Contracts.Contract.ContractType.rescue:
            case Contracts.Contract.ContractType.capture:

                // Hunt, rescue and capture are all rolled as hunt data here, with the location
                // taken from its first enemy encounter.
                Contracts.HuntContractData hunt = new Contracts.HuntContractData();
                hunt.RollContract(contract);

                // An empty texts array skips all text, so only the stored record changes.
                if (texts.Length > 0)
                {
                    // A difficulty outside 0 to 3 leaves the rank text null.
                    string s = null;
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

                    QuarryRank().text = s;

                    QuarryLocation().text = CellManager.cellManager.GetCellData(hunt.enemyEncounters[0].destination).cellName;

                    RewardSize().text = hunt.rewardAmount.ToString();
                    Reward().text = CargoParcel.GetCargoName(hunt.rewardResource);

                }
                
                break;
            
            case Contracts.Contract.ContractType.smuggling:
                
                Contracts.SmugglingContractData smug = new Contracts.SmugglingContractData();
                smug.RollContract(contract);
                
                if (texts.Length > 0)
                {
                    // Slots are written by index: pickup size, pickup resource, destination cell
                    // name, cost.
                    texts[0].text = smug.pickupSize.ToString();
                    texts[1].text = CargoParcel.GetCargoName(smug.pickupResource);
                    texts[2].text = CellManager.cellManager.GetCellData(smug.destination).cellName;
                    texts[3].text = smug.contractCost.ToString();
                }
                
                break;
        }
        
        

    }
}
