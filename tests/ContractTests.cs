using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Kind = Contracts.Contract.ContractType;

// The contracts of a host match (island 0 0 holds an outpost, a board and a delivery point beside the host's
// ship), and the lobby avatar.
public class ContractTests : EngineTest
{
    static string Chat() => string.Join(" | ", ChatManager.chatManager.chatMessages.Select(t => t.text));
    static int Gold => QuestManager.qm.resourceStockpile.resources[0];
    static CellData Home => CellManager.cellManager.GetCellData(0, 0);
    static string Texts(Component c) => string.Join(" | ", c.GetComponentsInChildren<Text>().Select(t => t.text));
    static Kind?[] Slots(commands c) => Enumerable.Range(0, 4).Select(i => (Kind?)c.pc.inventory.GetContract(i)?.baseContract.contractType).ToArray();

    // What the server sent the second player's client: per call of the RPC, its whole-number arguments from
    // the first to the count-th.
    static List<string> Sent(MatchScene.Match m, string rpc, int first, int count) =>
        MatchScene.Sent(m, rpc).Select(s => string.Join(" ", Enumerable.Range(0, count).Select(_ => (int)s.args.ReadPackedUInt32()).ToArray().Skip(first))).ToList();

    // The host's player (respawned) walks up to a site, looks at it and presses the activate key.
    static void Use(MatchScene.Match m, Activatable site)
    {
        Engine.RunUntil(() => !m.host.pc.hpModule.dead, 300);
        m.host.pc.transform.position += site.transform.position + Vector3.back * 2f - m.host.pc.camCon.transform.position;
        UniversalInput.currentInput.iam.FindAction("activate").Press();
        Engine.RunFrames(1);
        UniversalInput.currentInput.iam.FindAction("activate").Release();
        Engine.RunFrames(1);
    }

    // The outpost's console of a menu, used: the HUD's contracts screen shows that menu.
    static HUDContractSelector OpenMenu(MatchScene.Match m, string console)
    {
        Use(m, Home.GetComponentsInChildren<Activatable>().Single(a => a.name == console + " Console"));
        return UI_HUDManager.HUDCanvas.contractContainer;
    }

    static ContractSelector[] Cards() => UI_HUDManager.HUDCanvas.contractContainer.GetComponentsInChildren<ContractSelector>();
    static void Select(ContractSelector card) => card.GetComponentsInChildren<Button>().Single(b => b.name == "Select").Click();

    // J54: the board rolls a contract for each display, shown by kind; activating a display asks to take it,
    // which needs the captain's ship nearby with the gold and the cargo room; taken, it goes to the crew
    // and the display shows the next one.
    [Fact]
    public void BoardShowsItsContractsAndActivatingOneTakesItForTheCrew()
    {
        MatchScene.Register();
        MatchScene.Match m = MatchScene.Host();
        ContractWorldDisplay[] shown = Home.GetComponentInChildren<ContractBoard>(true).GetComponentsInChildren<ContractWorldDisplay>();
        string[] texts = shown.Select(d => string.Join(" | ", d.texts.Select(t => t.text))).ToArray();
        Assert.Equal("2 | Island 1 0 | 6 | gold | ", texts[0]);       // delivery: pads, place, reward
        Assert.Equal("4 | food | 12 | gold | 1", texts[1]);           // harvest: size, resource, reward, cost
        Assert.Equal("Rank D | Island 0 0 | 1000 | gold | ", texts[2]); // hunt: rank, quarry's island, reward
        Assert.Equal("4 | driedapples | Island 0 0 | 1 | ", texts[3]); // smuggling: size, goods, island, cost
        Assert.Equal("Rank D | Island 0 0 | 1000 | gold | ", texts[4]); // capture, shown as a hunt

        // Once respawned, the player walks up to each display in turn, looks at it and presses the activate key.
        Assert.True(Engine.RunUntil(() => !m.host.pc.hpModule.dead, 300));
        foreach (ContractWorldDisplay d in shown)
            Use(m, d);
        Assert.Equal(new Kind?[] { Kind.hunt, Kind.capture, null, null }, Slots(m.host));
        Assert.Equal(new Kind?[] { Kind.hunt, Kind.capture, null, null }, Slots(m.second));
        Assert.Equal(new[] { "1", "3" }, Sent(m, "RpcAssignContract", 2, 3)); // types hunt, capture
        Assert.Equal(Contracts.NextContract(m.host.pc.inventory.GetContract(0).baseContract).seed, shown[2].contractData.seed);
        Assert.Equal(1000, m.host.pc.inventory.GetContract(1).rewardAmount); // the capture pays what its display showed
        Assert.Contains("Failed: Insufficient cargo capacity.", Chat());
        Assert.Contains("Failed: Insufficient gold.", Chat());

        m.HostShip.transform.position += Vector3.right * 200f;
        Use(m, shown[2]);
        Assert.Contains("Failed: Homeship is not nearby.", Chat());
        Assert.Equal(Kind.hunt, Slots(m.host)[0]);
        Assert.Null(Slots(m.host)[2]);
        Assert.Empty(Engine.Exceptions);
    }

    // J55: the outpost's cards tell each kind's terms; Select takes the contract (the gold is charged), the
    // card and the outpost's slot show the next one or, for a one-off, the card goes. A card another crew
    // took first is refused by the server; with the four slots full a contract is charged but kept by no one.
    [Fact]
    public void OutpostCardsShowEachKindAndSelectTakesIt()
    {
        MatchScene.Register();
        MatchScene.Match m = MatchScene.Host(secondIsCaptain: true);
        QuestManager.qm.resourceStockpile.resources[0] = 20;
        ContractProvider outpost = Home.GetComponentInChildren<ContractProvider>();
        OpenMenu(m, "Contracts");
        ContractSelector[] cards = Cards();
        Assert.Equal("Available Contracts", ((Text)Engine.Get(UI_HUDManager.HUDCanvas.contractContainer, "headerText")).text);
        Assert.Equal(new[]
        {
            "Delivery | Single | 2 Cargo Capacity\nAirship,\nLandship\nor Watercraft | 4 gold | Island 0 1 | Deliver 2 wood parcels to Island 0 1. ",
            "Hunt | Rank C | 1 Gold | 2000 gold\nQuarry Bounty | Island 0 0 | Find and defeat the Rank C quarry at Island 0 0.",
            "Smuggling | Low Value | 2 Cargo Capacity\n | 15 gold\nQuarry Bounty | Island 0 0 | Find the hidden cache of 2 driedapples at Island 0 0 and bring the goods back. Beware of bounty hunters.",
            "Rescue | Rank D | Harpoon | 1000 gold | Island 0 0 | Find and return the Rank D rescue to Island 0 0. Destruction of the quarry fails the contract.",
            "Capture | Rank B | Harpoon\n2 Gold | 3000 gold | Island 0 0 | Find and return the Rank B quarry to Island 0 0. The quarry will attempt to flee when defeated.",
            "Harvest | Medium | Cargo Capacity\nMining Tools\n1 Gold | 12 gold | Island 0 0 | Mine 4 food parcels and deliver them to Island 0 0.",
            "Refining | Small | 2 Cargo Capacity\n1 Gold | 2 Refined food Parcels | Island 0 0 | Load 2 food at Island 0 0 and refine them. Unrefined resources have no value and must be unloaded at the nearby cargo cache."
        }, cards.Select(Texts));

        // The second crew's client takes the hunt first; the host's card of it is out of date. A contract that
        // no outpost or board offers is refused.
        void Request(Contracts.QuickContract q)
        {
            NetworkWriter w = MatchScene.Command(m.second, (int)Engine.Get(m.second, "kCmdCmdRequestContract"));
            Unity.GeneratedNetworkCode._WriteQuickContract_Contracts(w, q);
            w.Write(m.second.pc.homeShip.gameObject);
            m.secondConnection.Receive(w.ToArray());
        }
        Request(new Contracts.QuickContract { contractType = (int)Kind.hunt, difficulty = 9 });
        Assert.All(Slots(m.second), Assert.Null);
        Contracts.QuickContract hunt = outpost.availableContracts[1].contractData;
        Request(hunt);
        Assert.Equal(Kind.hunt, Slots(m.second)[0]);
        Select(cards[1]);
        Engine.RunFrames(1);
        Assert.Contains("Contract no longer available.", Chat());
        Assert.All(Slots(m.host), Assert.Null);

        Select(cards[3]);
        Select(cards[4]);
        Engine.RunFrames(1);
        Assert.Equal(new Kind?[] { Kind.rescue, Kind.capture, null, null }, Slots(m.host));
        Assert.False(cards[3].gameObject.activeSelf);
        Assert.Equal(-1, outpost.availableContracts[3].contractData.contractType);
        Contracts.QuickContract next = outpost.availableContracts[4].contractData;
        Assert.Equal(Contracts.NextContract(m.host.pc.inventory.GetContract(1).baseContract).seed, next.seed);
        Assert.StartsWith("Capture | Rank B", Texts(cards[4]));
        Assert.Equal(20 - 0 - 2, Gold);

        Select(cards[6]);
        Select(cards[4]);
        Select(cards[2]);
        Engine.RunFrames(1);
        Assert.Equal(new Kind?[] { Kind.rescue, Kind.capture, Kind.refining, Kind.capture }, Slots(m.host));
        Assert.Equal(14, Gold);
        Assert.Empty(Engine.Exceptions);
    }

    // J55: the outpost menus. A factory or bunker offers its contracts (and, the factory, its services) to a
    // faction member where no rival holds the island, a listening post only where the faction holds it;
    // resupply shows the services, redeploy and spawn select a row per region with room.
    [Fact]
    public void OutpostMenusOfferTheirViewsAndServices()
    {
        MatchScene.Register();
        MatchScene.Match m = MatchScene.Host();
        HUDContractSelector menu = UI_HUDManager.HUDCanvas.contractContainer;
        string View()
        {
            Engine.RunFrames(1);
            return string.Join(" ", menu.GetComponentsInChildren<Button>().Where(b => b.transform.parent == menu.transform && b.name != "Close").Select(b => b.name))
                + ": " + ((Text)Engine.Get(menu, "explanationText")).text + " (" + Cards().Length + " cards, " + menu.GetComponentsInChildren<RedeploySelector>().Length + " regions)";
        }
        QuestManager.qm.resourceStockpile.resources[0] = 1;
        OpenMenu(m, "Contracts");
        Assert.Contains("; Crosshair \"E: Contracts\";", MenuScene.Shown()); // the note of the console looked at
        Select(Cards()[6]);
        m.host.pc.transform.position += Vector3.up * 50f;
        Engine.RunFrames(1);
        Assert.Contains("; Crosshair;", MenuScene.Shown());

        OpenMenu(m, "Factory");
        Assert.Equal(": This territroy must be controlled by your faction or unoccupied to accept contracts. (0 cards, 0 regions)", View());
        m.host.pc.hpModule.clanId = 7;
        OpenMenu(m, "Factory");
        Assert.Equal("scrapRefill repair toolRefill: Browse and accept contracts. Completing contracts provides their listed reward. (7 cards, 0 regions)", View());
        OpenMenu(m, "ListeningPost");
        Assert.Equal(": This territroy must be controlled by your faction to accept contracts. (0 cards, 0 regions)", View());
        Home.mainInfluencer = new CellData.ClanInfluence { factionID = 7, influence = 700 };
        OpenMenu(m, "ListeningPost");
        Assert.Equal("enemyIntel: Browse and accept contracts. Completing contracts provides their listed reward. (7 cards, 0 regions)", View());
        Home.mainInfluencer = new CellData.ClanInfluence { factionID = 8, influence = 700 };
        CellManager.cellManager.GetCellData(1, 1).mainInfluencer = new CellData.ClanInfluence { factionID = 7, influence = 700 };
        OpenMenu(m, "Bunker");
        Assert.Equal(": This territroy must be controlled by your faction or unoccupied to accept contracts. (0 cards, 0 regions)", View());
        OpenMenu(m, "Resupply");
        Assert.Equal("extraction scrapRefill repair toolRefill extractCargo changeShip abandonShip abandonContracts: Select a resupply option. (0 cards, 0 regions)", View());

        // Services: each needs 2 gold in hand, then the server charges it.
        Button Service(string name) => menu.GetComponentsInChildren<Button>().Single(b => b.name == name);
        Service("repair").Click();
        Assert.Contains("Ship Repair Denied: Insufficient gold to purchase.", Chat());
        QuestManager.qm.resourceStockpile.resources[0] = 10;
        Service("repair").Click();
        Service("scrapRefill").Click();
        Service("toolRefill").Click();
        Engine.RunFrames(1);
        Assert.Equal(10 - 3 - 2 - 2, Gold);
        Service("abandonContracts").Click();
        Assert.Matches("Contract abandon available in: 1[45]:[0-9]{2}", Chat());
        Assert.Equal(Kind.refining, Slots(m.host)[0]);
        GMData.GMDataScript.lastContractAbandonTime -= 900f;
        Service("abandonContracts").Click();
        Assert.Null(Slots(m.host)[0]);

        OpenMenu(m, "Redeploy");
        Assert.Equal("extraction changeShip abandonShip refresh: Select a region to redeploy. Redeploying completes your expedition and starts a new one. (0 cards, 3 regions)", View());
        Assert.Equal("Row 1 | Low | Airships | ", Texts(menu.GetComponentsInChildren<RedeploySelector>()[1]));
        menu.GetComponentsInChildren<RedeploySelector>()[1].button.Click();
        Engine.RunFrames(1);
        Assert.Matches("Next redeploy available in: 4:[0-9]{2}", Chat());
        menu.OpenForSpawnSelect();
        Assert.True(m.host.thinkingAboutInitialSpawnLocation);
        Assert.Equal("refresh: Select a region to deploy. If the selected region is unavailable, a random region will be selected. (0 cards, 3 regions)", View());
        menu.GetComponentsInChildren<RedeploySelector>()[1].button.Click();
        Assert.Equal(1, m.host.requestedRedeployRegion);
        Assert.Equal(UI_HUDManager.HudState.hud, UI_HUDManager.HUDCanvas.huds);
        Assert.Empty(Engine.Exceptions);
    }

    // J56: the outpost's delivery, smuggling, hunt and harvest advance on the server as the crew loads the
    // caches onto the pads, unloads them at the delivery points, defeats the quarry; every objective's
    // progress reaches the crewmate and each finished contract pays both.
    [Fact]
    public void ContractsAdvanceReachTheCrewAndPay()
    {
        MatchScene.Register();
        MatchScene.Match m = MatchScene.Host(ship: Prefabs.CargoShip());
        QuestManager.qm.resourceStockpile.resources[0] = 10;
        shipManager ship = m.HostShip;
        OpenMenu(m, "Contracts");
        ContractSelector[] cards = Cards();
        foreach (int i in new[] { 0, 1, 2, 5 })
            Select(cards[i]);
        Engine.RunFrames(5);
        Assert.Equal(new Kind?[] { Kind.delivery, Kind.hunt, Kind.smuggling, Kind.harvest }, Slots(m.second));
        Assert.Equal(10 - 0 - 1 - 1 - 1, Gold);

        // The caches (2 wood for the delivery, 2 dried apples smuggled) wait beside the ship: onto the pads.
        CargoParcel[] cache = GMData.GMDataScript.allParcels.Where(p => p).ToArray();
        Assert.Equal(new[] { CargoParcel.CargoItem.wood, CargoParcel.CargoItem.wood, CargoParcel.CargoItem.driedapples, CargoParcel.CargoItem.driedapples }, cache.Select(p => p.cargoType));
        void Load(CargoParcel[] parcels)
        {
            foreach (CargoParcel p in parcels)
                m.host.CallCmdAddCargoToPad(ship.gameObject, ship.sProps.cargoPads.First(pad => pad.CanAcceptMoreCargo()).sp.partNum, p.id);
        }
        Load(cache);
        Engine.RunFrames(60);
        Assert.True(m.host.pc.inventory.GetContract(2).completed);
        Assert.False(cache[2] || cache[3]);
        Assert.True(cache[0] && cache[1]);
        Assert.Equal(7 + 15, Gold);

        // The harvest's mined food, 2 of the 4; the wood stays on board, wanted at another island.
        m.host.CallCmdRequestParcel(ship.transform.position, (int)CargoParcel.CargoItem.food);
        m.host.CallCmdRequestParcel(ship.transform.position, (int)CargoParcel.CargoItem.food);
        Load(GMData.GMDataScript.allParcels.Where(p => p && !cache.Contains(p)).ToArray());
        Engine.RunFrames(60);
        Assert.Equal(2, m.host.pc.inventory.GetContract(3).objectives[0].GetProgress());
        Assert.True(cache[0] && cache[1]);

        ship.transform.position = CellManager.cellManager.GetCellData(0, 1).GetComponentInChildren<CFDeliveryPoint>().transform.position;
        Engine.RunFrames(60);
        Assert.True(m.host.pc.inventory.GetContract(0).completed);
        Assert.Equal(22 + 4, Gold);

        var quarry = (shipManager)Engine.Get(m.host.pc.inventory.GetContract(1).objectives[0], "quarry");
        Assert.Equal(1, m.host.pc.inventory.GetContract(1).objectives[0].GetProgress());
        m.host.DamagePart(quarry.GetComponentInChildren<engine>().GetComponent<shipPart>(), 1000);
        Engine.RunFrames(2);
        Assert.True(m.host.pc.inventory.GetContract(1).completed);
        Assert.Equal(26 + 2000, Gold);

        Assert.Equal(new[] { "15", "4", "2000" }, Sent(m, "RpcSendContractReward", 1, 2));
        // Objective, progress, slot: the caches found, the quarry met, the parcels handed in, the quarry beaten.
        Assert.Equal(new[] { "0 2 0", "0 1 1", "0 2 2", "1 1 2", "1 2 2", "0 1 3", "0 2 3", "1 1 0", "1 2 0", "0 2 1" }, Sent(m, "RpcSetContractProgress", 0, 3));
        Assert.Equal(Slots(m.host), Slots(m.second));
        Assert.Empty(Engine.Exceptions);
    }

    // J56: quarries brought home. A rescue whose ship is destroyed first fails and never pays; a capture
    // towed into the outpost's island pays; a refining cache is the crew's to refine (no pay).
    [Fact]
    public void RescuesFailWhenTheQuarryIsLostAndCapturesPayWhenBroughtHome()
    {
        MatchScene.Register();
        MatchScene.Match m = MatchScene.Host();
        QuestManager.qm.resourceStockpile.resources[0] = 10;
        OpenMenu(m, "Contracts");
        ContractSelector[] cards = Cards();
        foreach (int i in new[] { 3, 4, 6 })
            Select(cards[i]);
        Engine.RunFrames(5);
        Contracts.Contract rescue = m.host.pc.inventory.GetContract(0), capture = m.host.pc.inventory.GetContract(1), refining = m.host.pc.inventory.GetContract(2);
        Assert.True(refining.completed);
        Assert.Equal(2, GMData.GMDataScript.allParcels.Count(p => p && p.cargoType == CargoParcel.CargoItem.food));
        shipManager lost = (shipManager)Engine.Get(rescue.objectives[0], "quarry"), towed = (shipManager)Engine.Get(capture.objectives[0], "quarry");
        Assert.NotEqual(new Vector2Int(0, 0), towed.currentCell);

        damageManager.DestroyShip(lost, false);
        towed.transform.position = new Vector3(0f, 150f, 0f);
        Engine.RunFrames(60);
        Assert.True(rescue.failed);
        Assert.False(rescue.completed);
        Assert.True(capture.completed);
        Assert.Equal(10 - 0 - 2 - 1 + 3000, Gold);
        Assert.Equal(new[] { "0", "3000" }, Sent(m, "RpcSendContractReward", 1, 2));
        Assert.Empty(Engine.Exceptions);
    }

    // J57: the lobby avatar puts on the cosmetics of the player's profile (a linked one with it, a colour swap
    // recolours the palette, one that hides the foot), in the colours of the team of the player's slot; with
    // cosmetics hidden in the settings it wears the default loadout. The lobby is reached from the hangar's "Play online".
    [Fact]
    public void LobbyAvatarWearsTheLoadoutInTeamColours()
    {
        Scenes.Register();
        SceneManager.LoadScene("build");
        Engine.RunFrames(2);
        Object.FindObjectsOfType<Button>().First(b => b.name == "Play online").Click();
        MatchScene.Match m = MatchScene.JoinLobby();
        PlayerDummy avatar = m.secondLobby.GetComponentInChildren<PlayerDummy>();
        string Worn() => string.Join(", ", avatar.cosmeticParents.SelectMany(p => p.Cast<Transform>())
            .Select(t => t.name.Replace("(Clone)", "") + (t.GetComponent<TeamColoredRender>() ? " " + (t.GetComponent<Renderer>().sharedMaterial?.name ?? "plain") : "")));

        // A second colour swap, 6, recolours palette slot 0, which the first swap leaves alone.
        var trim = new GameObject("Trim").AddComponent<PlayerCosmeticAnchor>();
        trim.cosmeticInformation = new PlayerDummy.CosmeticPart { id = (QuestManager.Cosmetic)6, colorSwap = true };
        avatar.origin.cosmeticAnchors = avatar.origin.cosmeticAnchors.Append(trim).ToArray();
        QuestManager.qm.colorSwapOptions = QuestManager.qm.colorSwapOptions.Append(new QuestManager.ColorSwap { requiredCosmetic = (QuestManager.Cosmetic)6, newColor = Color.green }).ToArray();

        MatchScene.SendProfile(m, m.secondLobby, "Second", 2, 1, 2, 3, 4, 6, 9);
        Assert.Equal("Hat Team -1, Clasp, Cape, Peg Leg", Worn());
        Assert.False(avatar.rightFoot.activeSelf);
        Assert.Equal(Color.red, avatar.GetGenMaterial(1).color);
        Assert.Equal(Color.red, ((Texture2D)avatar.GetGenMaterial(1).mainTexture).GetPixel(2, 3));
        Assert.Equal(Color.green, avatar.GetGenMaterial(0).color);
        Assert.Equal(Color.white, m.hostLobby.GetComponentInChildren<PlayerDummy>().GetGenMaterial(0).color); // the shared material
        m.hostLobby.CallCmdSendChatMessage("/captain Sec 1", m.hostLobby.gameObject);
        Assert.Equal("Hat Team 1, Clasp, Cape, Peg Leg", Worn());
        Assert.Equal("Team 1", avatar.teamColoredRends[0].GetComponent<Renderer>().sharedMaterial.name);

        avatar.ResetCosmeticState();
        Engine.RunFrames(1);
        avatar.ConfigureCosmetics(new HashSet<QuestManager.Cosmetic> { (QuestManager.Cosmetic)1 }, -3);
        Assert.Equal("Hat plain", Worn());
        Assert.True(avatar.rightFoot.activeSelf);
        PlayerPrefs.SetInt("hideCosmetics", 1);
        MatchScene.SendProfile(m, m.secondLobby, "Second", 2, 1, 2, 3, 4, 9);
        Engine.RunFrames(1);
        Assert.Equal("", Worn());
        Assert.Empty(Engine.Exceptions);
    }
}
