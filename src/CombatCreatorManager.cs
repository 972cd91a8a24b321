/*
 * Builds the boats for a battle: campaign enemies, tornados, allies, VIPs and buildings from level
 * data, opponent fleets from a ship list, and the player's own fleet from the placement grid. Each
 * spawned boat is configured through its ShipData, TeamLayerManager and BoatUnit components,
 * registered in BattleBoatsManager, and parented under one shared "RootBoats" object. Campaign
 * level data comes either from the server (init) or from "LevelNN" children under levelRoot in the
 * editor. buildCampaignLevel turns those editor children into CampainLevel records, which can then
 * be posted to the server. The hero spell template helpers fill a "lvl01,lvl02,..." string with
 * per-spell levels.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
 
using System;
using PlayerIOClient;
using System.Xml.Serialization;
using System.Collections;


/// <summary>
/// Kept alive across scene loads. Callers reach the first created instance through the static
/// instance property.
/// </summary>
public class CombatCreatorManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake only, so later copies never replace it.
    /// </summary>
    private static CombatCreatorManager mInst;

    /// <summary>
    /// Filled with inspector values at first; init replaces it with the server's list once the
    /// callback fires. Lookups by levelNum read from this list.
    /// </summary>
    public List<CampainLevel> campainLevels;
    public List<CampaignDoors> campainDoors;
    public CampainLevel introLevel;
    public GameObject standardBadHero;
    /// <summary>
    /// Sail overrides, matched per level number and per ally/enemy side in
    /// instantiateCampaignEnemyBoatAlone.
    /// </summary>
    public List<CampaignSails> sailsColor;
    public GameObject standardVIP;
    public GameObject standardBuilding;
    public GameObject standardTreasure;

    /// <summary>
    /// HUD prefab swapped onto ALLY NPC boats in place of their default HUD.
    /// </summary>
    public GameObject allyShipHUD;

    /// <summary>
    /// Prefab pool; each tornado picks one of these at random.
    /// </summary>
    public List<GameObject> tornados;

    [HideInInspector]
    public bool isABot = false;
    [HideInInspector]
    public Opponent bot;

    [HideInInspector]
    public bool isARevenge;
    [HideInInspector]
    public int goldLoot;

    //COLORATION S AILS
    [HideInInspector]
    public int factionOpponent;
    [HideInInspector]
    public bool getAnAlliance = false;
    /// <summary>
    /// Alliance sail color and icon index; used instead of factionOpponent when getAnAlliance or
    /// isABot is set.
    /// </summary>
    [HideInInspector]
    public Color colorSails;
    [HideInInspector]
    public int pictoIndex;

    [HideInInspector]
    public Vector3 lookDirectionEnemies = -Vector3.forward + Vector3.right;
    [HideInInspector]
    public Vector3 lookDirectionAllies = Vector3.forward - Vector3.right;

    [HideInInspector]
    public bool isDuel = false;

    [HideInInspector]
    public bool isRandomCampaign = false;
    [HideInInspector]
    public string randomHeroName;

    /// <summary>
    /// Parent for every spawned boat. It is created lazily and cleared on each scene load.
    /// </summary>
    private GameObject rootBoats;

    public GameObject levelRoot;

    /// <summary>
    /// Found again on each instantiateEnnemyBoats call.
    /// </summary>
    private GridGenerator combatGrid;

    /// <summary>
    /// Level posted by postLevelsToServer when it gets no argument.
    /// </summary>
    public int levelToPostToServer = 1;

    /// <summary>
    /// Inclusive range used by CoroutinePost and removeLevelsToServer.
    /// </summary>
    public int fromLevel = 1;
    public int toLevel = 1;

    public static CombatCreatorManager instance
    {
        get
        {
            return mInst;
        }
    }

    /// <summary>
    /// Only the first instance claims the singleton, but DontDestroyOnLoad runs for every instance.
    /// </summary>
    void Awake()
    {
        if (mInst == null)
        {
            mInst = this;
        }
        DontDestroyOnLoad(this);
    }

    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// The old RootBoats object goes away with the previous scene, so the reference is cleared and
    /// setInRootBoats builds a fresh one.
    /// </summary>
    public void OnLevelWasLoaded(int scene)
    {
        rootBoats = null;
    }

    /// <summary>
    /// Both loads are asynchronous. Until their callbacks run, campainLevels and campainDoors keep
    /// their previous contents.
    /// </summary>
    public void init()
    {
        if (ServerManager.instance != null)
        {
            ServerManager.instance.loadCampainLevels((levels) =>
            {
                campainLevels = levels;
            });
            ServerManager.instance.loadCampaignDoors((doors) =>
            {
                campainDoors = doors;
            });
        }
    }

    /// <summary>
    /// Spawns every NPC of a campaign level. The "IntroBattle" scene always uses introLevel and
    /// ignores levelNumber. bossNumber picks the boss prefab for the hero slot.
    /// </summary>
    public void instantiateCampaignEnemyBoats(int levelNumber, CampaignLevelBuilder.CaptainType bossNumber = CampaignLevelBuilder.CaptainType.NONE)
    {
        var isIntro = AssetBundleLoader.instance.loadedLevelName == "IntroBattle";
        // First throws if no loaded level has this number.
        var currentLevel = isIntro ? introLevel : campainLevels.First(c => c.levelNum == levelNumber);



        // Finds the highest wave index, so the wave array can be indexed directly by wave number.
        int numWaves = 0;
        for (int i = 0; i < currentLevel.shipOnTerrain.Count; i++)
        {
            if (currentLevel.shipOnTerrain[i].wave > numWaves)
            {
                numWaves = currentLevel.shipOnTerrain[i].wave;
            }
        }

        // Size is max wave + 1. Waves 0, 2 and 3 give 4 lists, and index 1 stays empty.
        BattleBoatsManager.instance.allEnemyWaves = new List<ShipData>[numWaves + 1];
        for (int i = 0; i < BattleBoatsManager.instance.allEnemyWaves.Length; i++)
        {
            BattleBoatsManager.instance.allEnemyWaves[i] = new List<ShipData>();
        }

        for (int i = 0; i < currentLevel.shipOnTerrain.Count; i++)
        {
            var e = currentLevel.shipOnTerrain.ElementAt(i);
            // Tornado data travels in the ship fields: xp holds damage per second and level holds
            // speed, as packed by buildCampaignLevel.
            if (e.type == CampainLevel.NPCType.TORNADO)
            {
                var tornado = Instantiate(tornados[UnityEngine.Random.Range(0, tornados.Count)], e.position, Quaternion.identity) as GameObject;
                var tornadoScript = tornado.GetComponent<TornadoBehavior>();
                tornadoScript.DPS = e.ship.xp;
                tornadoScript.speed = e.ship.level;
                tornadoScript.waypoints = e.waypoints;
            }
            else
            {
                GameObject gameboat = null;
                // In REWARD levels every non-tornado NPC becomes a treasure, and boss selection is
                // skipped entirely.
                if (currentLevel.mode == GameMode.MODE.REWARD)
                {
                    gameboat = standardTreasure;
                }
                else
                {
                    if (e.type == CampainLevel.NPCType.VIP)
                    {
                        gameboat = standardVIP;
                    }
                    else if (e.type == CampainLevel.NPCType.BUILDING)
                    {
                        gameboat = standardBuilding;
                    }
                    else
                    {
                        gameboat = BoatsManager.instance.getGameboatByType(e.ship.type);
                    }

                    // Heroes override the prefab chosen above, including for VIP and building
                    // types.
                    if (e.ship.type == Ship.ShipType.hero)
                    {
                        if (bossNumber == CampaignLevelBuilder.CaptainType.NONE)
                        {
                            gameboat = standardBadHero;
                        }
                        else if (bossNumber == CampaignLevelBuilder.CaptainType.PACONTAN)
                        {
                            //Récupérer le level et mettre le boss dans le bon array
                            if (levelNumber == 45)
                            {
                                gameboat = BossContener.instance.bossHeros[4];
                            }
                            if (levelNumber == 49)
                            {
                                gameboat = BossContener.instance.bossHerosLvl2[4];
                            }
                            if (levelNumber == 50)
                            {
                                gameboat = BossContener.instance.finalBoss;
                            }
                        }
                        else
                        {
                            //Récupérer le level et mettre le boss dans le bon array
                            gameboat = levelNumber % 10 == 0 ? BossContener.instance.bossHerosLvl2[(int)bossNumber - 1] : BossContener.instance.bossHeros[(int)bossNumber - 1];
                        }
                    }
                }
                instantiateCampaignEnemyBoatAlone(gameboat, e, currentLevel, bossNumber);
            }
        }
    }

    /// <summary>
    /// Spawns and configures one campaign NPC. The later naming blocks overwrite earlier ones, so
    /// their order decides the final name and id. With level null, the act naming, sail overrides
    /// and mode-specific names are all skipped.
    /// </summary>
    public void instantiateCampaignEnemyBoatAlone(GameObject modelBoat, CampaignShip campaignShip, CampainLevel level = null, CampaignLevelBuilder.CaptainType bossNumber = CampaignLevelBuilder.CaptainType.NONE)
    {
        GameObject boat = Instantiate(modelBoat, campaignShip.position, Quaternion.LookRotation(lookDirectionEnemies)) as GameObject;



        // ALLY, VIP and DEFENSE-mode buildings join the player's side. They are marked
        // uncontrollable and turned to face the allies' direction.
        if (campaignShip.type == CampainLevel.NPCType.ALLY ||
            campaignShip.type == CampainLevel.NPCType.VIP ||
            (campaignShip.type == CampainLevel.NPCType.BUILDING && level != null && level.mode == GameMode.MODE.DEFENSE))
        {
            boat.GetComponent<ShipData>().ship.id = "a99";
            boat.GetComponent<TeamLayerManager>().team = TeamLayerManager.Hostility.Friendly;
            boat.GetComponent<BoatUnit>().selectionCollider.uncontrolable = true;
            boat.transform.rotation = Quaternion.LookRotation(lookDirectionAllies);
            if (campaignShip.type == CampainLevel.NPCType.ALLY)
            {
                var boatHUD = boat.GetComponent<HUDMaster46>();
                boatHUD.HUDPrefab = allyShipHUD;
                boatHUD.destroyHUDinst();
                // The old HUD is destroyed before the new one is created, so only the ally HUD
                // remains.
                boatHUD.instanceHUD();
            }
        }
        else
        {
            if (level != null)
            {
                // Ten levels per act. Level 10 gives act (9/10)+1 = 1, and level 11 gives act
                // (10/10)+1 = 2.
                int levelNum = (AssetBundleLoader.instance.loadedLevelName == "IntroBattle") ? 1 : level.levelNum;
                string[] boatNames = GameLocalization.instance.Get("BoatName_Act_" + ((int)(((float)levelNum - 1f) / 10f) + 1)).Split(',');
                // The localized name list is indexed by the ship type's integer value, clamped to
                // the list's last entry.
                boat.GetComponent<ShipData>().ship.name = boatNames[Mathf.Clamp((int)boat.GetComponent<ShipData>().ship.type, 0, boatNames.Length - 1)].Trim();
            }
            boat.GetComponent<TeamLayerManager>().team = TeamLayerManager.Hostility.Enemy;
        }

        if (campaignShip.type == CampainLevel.NPCType.VIP || campaignShip.type == CampainLevel.NPCType.BUILDING)
        {
            // For VIPs and buildings, xp carries their hit points, set in buildCampaignLevel from
            // specialUnitHP.
            boat.GetComponent<BoatUnit>().combatComponent.maxHealth = campaignShip.ship.xp;
            boat.GetComponent<BoatUnit>().combatComponent.health = campaignShip.ship.xp;
        }
        // The boss name key uses the enum's name, for example "BossName_" followed by the captain
        // type.
        if (campaignShip.ship.type == Ship.ShipType.hero && bossNumber != CampaignLevelBuilder.CaptainType.NONE)
        {
            boat.GetComponent<ShipData>().ship.name = GameLocalization.instance.Get("BossName_" + bossNumber);
        }

        if (campaignShip.type == CampainLevel.NPCType.VIP)
        {
            ((IAVIPBehavior)boat.GetComponent<BoatUnit>().agentManager).wayPoints.AddRange(campaignShip.waypoints);
            boat.GetComponent<ShipData>().ship.name = GameLocalization.instance.Get("Level_VIPProtection");
            boat.GetComponent<ShipData>().ship.id = "avip";
        }
        if (level != null && level.mode == GameMode.MODE.REWARD)
        {
            boat.GetComponent<ShipData>().ship.name = GameLocalization.instance.Get("Level_TreasureName");
        }
        if (level != null && campaignShip.type == CampainLevel.NPCType.BUILDING && level.mode == GameMode.MODE.ATTACK)
        {
            boat.GetComponent<ShipData>().ship.name = GameLocalization.instance.Get("Level_AttackProtec");
            boat.GetComponent<ShipData>().ship.id = "building";
        }
        if (level != null && campaignShip.type == CampainLevel.NPCType.BUILDING && level.mode == GameMode.MODE.DEFENSE)
        {
            boat.GetComponent<ShipData>().ship.name = GameLocalization.instance.Get("Level_DefenseProtec");
            boat.GetComponent<ShipData>().ship.id = "abuilding";
        }

        // Weapons start disabled for every spawned NPC.
        boat.GetComponent<BoatUnit>().weaponSlot.enabled = false;
        boat.GetComponent<ShipData>().ship.alive = true;
        boat.GetComponent<ShipData>().ship.level = campaignShip.ship.level;
        // -1 marks a boat with no grid depth position.
        boat.GetComponent<ShipData>().setPositionGrid(-1);

        if (level != null)
        {
            // Picks the entry for this level whose ally flag matches the side the boat ended up on
            // after the checks above.
            var sColor = sailsColor.Find((c) => c.level == level.levelNum && c.ally == (boat.GetComponent<TeamLayerManager>().team == TeamLayerManager.Hostility.Friendly));
            if (sColor != null)
            {
                if (sColor.ally)
                {
                    boat.GetComponent<BoatUnit>().model.GetComponentInChildren<BoatModel>().setForceSails(sColor.color, sColor.idSails, false);
                }
                else
                {
                    boat.GetComponent<BoatUnit>().model.GetComponentInChildren<BoatModel>().setForceEnemySails(sColor.color, sColor.idSails, false);
                }
            }
        }
        setInRootBoats(boat);

        //INVISIBLE LE VAISSEAU DANS LA VUE SI JE SUIS EN MODE WAVES
        if (campaignShip.wave > 0)
        {
            boat.GetComponent<BoatUnit>().model.transform.localPosition = Vector3.one * 10000;
            boat.GetComponent<BoatUnit>().combatComponent.GetComponent<Collider>().enabled = false;
            if (boat.GetComponent<HUDMaster46>().hudSlave != null)
            {
                boat.GetComponent<HUDMaster46>().hudSlave.gameObject.SetActive(false);
            }
            ShadowDisplaySlave shadowSlave = boat.GetComponentInChildren<ShadowDisplaySlave>();
            if (shadowSlave != null)
            {
                // If the shadow instance does not exist yet, the slave component itself is
                // disabled instead.
                if (shadowSlave.getShadowInst() != null)
                {
                    shadowSlave.getShadowInst().SetActive(false);
                }
                else
                {
                    shadowSlave.enabled = false;
                }
            }
            WaveDisplaySlave waveSlave = boat.GetComponentInChildren<WaveDisplaySlave>();
            if (waveSlave != null)
            {
                if (waveSlave.getWaveInst() != null)
                {
                    waveSlave.getWaveInst().SetActive(false);
                }
                else
                {
                    waveSlave.enabled = false;
                }
            }
        }

        if (campaignShip.ship.type == Ship.ShipType.hero)
        {
            // An empty heroProfile falls back to Offensive. Unknown profile names leave the
            // component's profile unchanged.
            string profileS = String.IsNullOrEmpty(level.heroProfile) ? IASpellOpponent.ProfileSpell.Offensive.ToString() : level.heroProfile;
            if (Enum.IsDefined(typeof(IASpellOpponent.ProfileSpell), profileS))
            {
                boat.GetComponent<BoatUnit>().combatComponent.GetComponent<IASpellOpponent>().profile = (IASpellOpponent.ProfileSpell)Enum.Parse(typeof(IASpellOpponent.ProfileSpell), profileS);
            }
        }

        // Every NPC is registered, but only enemy HERO-type NPCs go into allEnemyWaves. Their wave
        // must be within the array built by instantiateCampaignEnemyBoats.
        BattleBoatsManager.instance.allInstantiateBoats.Add(boat.GetComponent<ShipData>());
        if (boat.GetComponent<TeamLayerManager>().team == TeamLayerManager.Hostility.Enemy && campaignShip.type == CampainLevel.NPCType.HERO)
        {
            BattleBoatsManager.instance.allEnemyWaves[campaignShip.wave].Add(boat.GetComponent<ShipData>());
        }
    }

    /// <summary>
    /// Places an opponent's fleet on the combat grid, on the side opposite the player. It does
    /// nothing if the scene has no GridGenerator. The passed list is filtered in place.
    /// </summary>
    public void instantiateEnnemyBoats(List<Ship> ships)
    {
        combatGrid = FindObjectOfType(typeof(GridGenerator)) as GridGenerator;
        if (combatGrid == null)
            return;
        combatGrid.init();

        // The grid is mirrored through the origin and turned 180 degrees so its cells sit on the
        // enemy side. Its transform is restored after all boats are placed.
        Vector3 savePos = combatGrid.transform.position;
        Quaternion saveRotate = combatGrid.transform.rotation;

        combatGrid.transform.position = new Vector3(-combatGrid.transform.position.x, 0, -combatGrid.transform.position.z);
        combatGrid.transform.Rotate(new Vector3(0, 180, 0));

        // Dead ships are dropped except the hero, which always takes part. Ships at or beyond the
        // first parking position are also dropped.
        ships.RemoveAll(c => (!c.alive && c.type != Ship.ShipType.hero));
        ships.RemoveAll(c => c.position >= Player.firstParkingPosition);

        foreach (Ship s in ships)
        {
            var gameboat = BoatsManager.instance.getGameboatByType(s.type);
            if (s.type == Ship.ShipType.hero)
            {
                gameboat = standardBadHero;
            }

            // Position 0 is spawned on cell 1, while setRealPosition below still uses the cell for
            // position 0.
            GameObject boat = Instantiate(gameboat, combatGrid.getCell((s.position == 0) ? 1 : s.position).transform.position, Quaternion.LookRotation(lookDirectionEnemies)) as GameObject;
            // Alliance colors apply for alliance or bot opponents; otherwise faction sails are
            // used.
            if (getAnAlliance || isABot)
            {
                boat.GetComponent<BoatUnit>().model.GetComponentInChildren<BoatModel>().setEnemySailsByAlliance(colorSails, pictoIndex, true);
            }
            else
            {
                boat.GetComponent<BoatUnit>().model.GetComponentInChildren<BoatModel>().setEnemySailsByFaction(factionOpponent, true);
            }

            boat.GetComponent<TeamLayerManager>().team = TeamLayerManager.Hostility.Enemy;
            boat.GetComponent<BoatUnit>().weaponSlot.enabled = false;
            boat.GetComponent<ShipData>().ship.level = s.level;
            boat.GetComponent<ShipData>().ship.alive = true;
            boat.GetComponent<ShipData>().ship.name = s.name;
            boat.GetComponent<ShipData>().setRealPosition(combatGrid.getCell(s.position).GetComponent<GridCell>().index);
            boat.GetComponent<ShipData>().setPositionGrid(combatGrid.getCell((s.position == 0) ? 1 : s.position).GetComponent<GridCell>().getDepthPosition());
            BattleBoatsManager.instance.allInstantiateBoats.Add(boat.GetComponent<ShipData>());

            // Both flags are read from the singleton rather than from this object.
            if (!instance.isRandomCampaign && !instance.isABot)
            {
                StartCoroutine(ResearchesEffectManager.instance.setGridPowerMarkWithoutApply(boat.GetComponent<BoatUnit>()));
            }

            setInRootBoats(boat);
        }

        combatGrid.transform.position = savePos;
        combatGrid.transform.rotation = saveRotate;
    }

    /// <summary>
    /// Converts the player's grid placement into battle boats, then destroys the grid elements. The
    /// friend gift element, if any, is added to the list first so it is spawned in the same loop.
    /// </summary>
    public void InstanciateAllyBoat(bool isIntro)
    {
        if (FriendBoatGrid.instance != null && FriendBoatGrid.instance.getMGE() != null)
        {
            BoatGridManager.instance.currentElements.Add(FriendBoatGrid.instance.getMGE());
        }
        // Elements on a cell take that cell's position and depth. The gift boat held by a
        // FriendBoatGrid instead spawns at its parent, with real position 0, no grid depth, friend
        // sails and the gift recorded.
        foreach (MoveableGridElement mge in BoatGridManager.instance.currentElements)
        {
            if (mge.currentCell != null)
            {
                GridCell currentCell = mge.currentCell;
                GameObject boat = Instantiate(BoatsManager.instance.getGameboatByType(mge.shipData.ship.type), currentCell.transform.position, Quaternion.LookRotation(lookDirectionAllies)) as GameObject;
                boat.GetComponent<TeamLayerManager>().team = TeamLayerManager.Hostility.Friendly;
                // Each battle boat gets a clone of the grid element's ship, so changes during the
                // battle stay off the placement data.
                boat.GetComponent<ShipData>().ship = mge.shipData.ship.clone();
                boat.GetComponent<ShipData>().ship.alive = true;
                boat.GetComponent<ShipData>().setRealPosition(currentCell.index);

                boat.GetComponent<ShipData>().setPositionGrid(currentCell.getDepthPosition());
                BattleBoatsManager.instance.allInstantiateBoats.Add(boat.GetComponent<ShipData>());
                setInRootBoats(boat);
            }
            else if (mge.transform.parent != null && mge.transform.parent.GetComponent<FriendBoatGrid>() != null)
            {
                GameObject boat = Instantiate(BoatsManager.instance.getGameboatByType(mge.shipData.ship.type), mge.transform.parent.position, Quaternion.LookRotation(lookDirectionAllies)) as GameObject;
                boat.GetComponent<TeamLayerManager>().team = TeamLayerManager.Hostility.Friendly;
                boat.GetComponent<ShipData>().ship = mge.shipData.ship.clone();
                boat.GetComponent<ShipData>().ship.alive = true;
                boat.GetComponent<ShipData>().setRealPosition(0);

                boat.GetComponent<ShipData>().setPositionGrid(-1);
                boat.GetComponentInChildren<BoatModel>().setForceSails(BoatsManager.instance.FriendColor, -5, true);
                BattleBoatsManager.instance.allInstantiateBoats.Add(boat.GetComponent<ShipData>());
                BattleBoatsManager.instance.boatGiftUsed = FriendBoatGrid.instance.actualBoatGift;
                setInRootBoats(boat);
            }
        }
        // All placement elements are destroyed, including the added gift element, after every boat
        // has been spawned.
        for (int i = 0; i < BoatGridManager.instance.currentElements.Count; i++)
        {
            Destroy(BoatGridManager.instance.currentElements[i].gameObject);
        }
    }

    /// <summary>
    /// Respawns a boat from existing ship data at a given position on the given team, marks it
    /// alive and gives it the optional grid power. It always faces the allies' direction.
    /// </summary>
    public GameObject cloneDeadBoat(Ship ship, Vector3 position, TeamLayerManager.Hostility team, GridPower.GridPowerId power = GridPower.GridPowerId.none)
    {
        GameObject boat = Instantiate(BoatsManager.instance.getGameboatByType(ship.type), position, Quaternion.LookRotation(lookDirectionAllies)) as GameObject;
        boat.GetComponent<TeamLayerManager>().team = team;
        boat.GetComponent<ShipData>().ship = ship;
        boat.GetComponent<ShipData>().ship.alive = true;
        boat.GetComponent<ShipData>().currentPower = power;
        setInRootBoats(boat);
        return boat;
    }

    public void StartCoroutinePost()
    {
        StartCoroutine(CoroutinePost());
    }

    /// <summary>
    /// Posts levels fromLevel through toLevel, waiting five seconds after each. From 3 to 5 this
    /// makes three posts, about ten seconds apart end to end.
    /// </summary>
    IEnumerator CoroutinePost()
    {
        int actualLevel = fromLevel;
        while (actualLevel <= toLevel)
        {
            postLevelsToServer(actualLevel);
            actualLevel++;
            yield return new WaitForSeconds(5f);
        }
    }

    /// <summary>
    /// Reads the "LevelNN" child of levelRoot (level 7 is "Level07") and turns its builder
    /// components into a CampainLevel. It returns null when that child is missing.
    /// </summary>
    public CampainLevel buildCampaignLevel(int level)
    {
        if (!editorLevelExist(level))
        {
            return null;
        }

        CampainLevel campaignLevel = new CampainLevel();
        campaignLevel.levelNum = level;

        campaignLevel.heroTemplate = giveTemplateForServer(campaignLevel.levelNum);
        //GROUPES DE NAVIRES
        Transform levelTF = levelRoot.transform.Find("Level" + campaignLevel.levelNum.ToString("00"));

        var lvlBuilder = levelTF.GetComponent<CampaignLevelBuilder>();

        //Map infos
        campaignLevel.mode = lvlBuilder.mode;
        campaignLevel.mapId = lvlBuilder.levelMap;
        campaignLevel.heroProfile = lvlBuilder.badHeroProfile.ToString();
        campaignLevel.researchLevel = lvlBuilder.researchLevel;
        campaignLevel.lootGold = lvlBuilder.lootGold;
        campaignLevel.lootMana = lvlBuilder.lootMana;
        campaignLevel.lootXP = lvlBuilder.lootXP;
        campaignLevel.powerForce = lvlBuilder.powerForce;

        for (int i = 0; i < levelTF.childCount; i++)
        {
            // Direct children that carry a CampaignShipBuilder are plain units. A missing id
            // becomes "e" plus the child index, and a hero in a boss level gets "boss" plus the
            // boss enum value.
            if (levelTF.GetChild(i).GetComponent<CampaignShipBuilder>() != null)
            {
                var c = levelTF.GetChild(i).GetComponent<CampaignShipBuilder>();
                Ship shipNPC = c.ship;
                if (String.IsNullOrEmpty(shipNPC.id))
                    shipNPC.id = "e" + i;

                if (shipNPC.type == Ship.ShipType.hero && lvlBuilder.bossID != CampaignLevelBuilder.CaptainType.NONE)
                    shipNPC.id = "boss" + (int)lvlBuilder.bossID;

                CampaignShip ship = new CampaignShip();
                ship.ship = shipNPC;
                ship.position = c.transform.position;
                ship.type = c.typeOfNPC;
                ship.wave = c.waveNumber;

                if (ship.type == CampainLevel.NPCType.VIP || ship.type == CampainLevel.NPCType.BUILDING)
                    ship.ship.xp = c.specialUnitHP;

                campaignLevel.shipOnTerrain.Add(ship);
            }
            else if (levelTF.GetChild(i).gameObject.name.Contains("System"))
            {
                Transform spawnTFDouble = levelTF.GetChild(i).FindChild("Vip");
                if (spawnTFDouble == null)
                {
                    spawnTFDouble = levelTF.GetChild(i).FindChild("Tornado");
                }
                var c = spawnTFDouble.GetComponent<CampaignShipBuilder>();
                Ship shipNPC = c.ship;
                if (String.IsNullOrEmpty(shipNPC.id))
                    shipNPC.id = "e" + i;

                CampaignShip ship = new CampaignShip();
                ship.ship = shipNPC;
                ship.position = c.transform.position;
                ship.waypoints = new List<Vector3>();
                // Every child except the unit is counted as a waypoint. Four children give
                // WayPoint_0 to WayPoint_2.
                for (int u = 0; u < c.transform.parent.childCount - 1; u++)
                {
                    ship.waypoints.Add(c.transform.parent.FindChild("WayPoint_" + u).transform.position);
                }


                ship.type = c.typeOfNPC;
                ship.wave = c.waveNumber;
                if (c.typeOfNPC == CampainLevel.NPCType.VIP)
                {
                    ship.ship.xp = c.specialUnitHP;
                    ship.ship.level = 0;
                }
                else
                {
                    ship.ship.level = c.speedOfTornado;
                    ship.ship.xp = c.DPSOfTornado;
                }
                campaignLevel.shipOnTerrain.Add(ship);

            }

        }


        // Pre-placed allied ships are copied from the level builder unchanged.
        campaignLevel.prebuildArmy.AddRange(lvlBuilder.allyShips);

        return campaignLevel;
    }

    public bool editorLevelExist(int level)
    {
        return levelRoot.transform.Find("Level" + level.ToString("00")) != null;
    }

    public void postLevelsToServer(int post = -1)
    {
        // Without a level number, levelToPostToServer is posted.
        CampainLevel level = buildCampaignLevel(post == -1 ? levelToPostToServer : post);
        // Nothing is sent when no editor level has that number.
        if (level != null)
            ServerManager.instance.saveCampainLevel(level);
    }

    /// <summary>
    /// Removes the fromLevel to toLevel range on the server.
    /// </summary>
    public void removeLevelsToServer()
    {
        ServerManager.instance.removeCampainLevels(fromLevel, toLevel);
    }

    /// <summary>
    /// Starts from the placeholder template and swaps each listed spell's "lvlNN" for its level. A
    /// spell whose enum value is 2 replaces "lvl03". Spells not listed keep their placeholder.
    /// </summary>
    public string giveTemplateForServer(int levelNumber)
    {
        string defaultTemplate = fillEmptyTemplate();

        List<SpellLevelClass> vocabulary = levelRoot.transform.Find("Level" + levelNumber.ToString("00")).GetComponent<CampaignLevelBuilder>().levelSpell;
        foreach (SpellLevelClass spell in vocabulary)
        {
            defaultTemplate = defaultTemplate.Replace("lvl" + (((int)spell.spellName) + 1).ToString("00"), spell.level.ToString());
        }
        return defaultTemplate;
    }

    /// <summary>
    /// Uses the server's stored template when there is no editor levelRoot. Otherwise it builds the
    /// template from the editor level, as giveTemplateForServer does.
    /// </summary>
    public string giveTemplateForLevel()
    {
        int levelNumber = BattleBoatsManager.instance.levelNumber;
        string result = string.Empty;
        if (levelRoot == null)
        {
            result = campainLevels.First(c => c.levelNum == levelNumber).heroTemplate;
        }
        else
        {
            result = fillEmptyTemplate();
            List<SpellLevelClass> vocabulary = levelRoot.transform.Find("Level" + levelNumber.ToString("00")).GetComponent<CampaignLevelBuilder>().levelSpell;
            foreach (SpellLevelClass spell in vocabulary)
            {
                result = result.Replace("lvl" + (((int)spell.spellName) + 1).ToString("00"), spell.level.ToString());
            }
        }

        return result;
    }

    /// <summary>
    /// Spreads availableMedal one-point upgrades at random over the spells the given king level
    /// unlocks. The result is written into the template.
    /// </summary>
    public string giveRandomTemplate(List<GameObject> spellObjects, int levelKing, int availableMedal)
    {
        string defaultTemplate = fillEmptyTemplate();
        List<Spell> listSpells = new List<Spell>();

        Dictionary<Spell, int> listEvolve = new Dictionary<Spell, int>();
        Dictionary<Spell, int> listMae = new Dictionary<Spell, int>();
        Dictionary<Spell, int> listFinal = new Dictionary<Spell, int>();

        foreach (GameObject spellObj in spellObjects)
        {
            listSpells.Add(spellObj.GetComponent<Spell>());
        }

        foreach (Spell spell in listSpells)//init
        {
            listEvolve.Add(spell, 0);
            int keyMax = 0;//jusqu'a 3
            // A spell's cap counts the thresholds reached at availableAt, +10 and +20. With
            // availableAt 5 and levelKing 17, the cap is 2.
            for (int i = 0; i < 3; i++)//3 niveaux possibles mais le niv 1 est déjà crée
            {
                if (levelKing >= spell.availableAt + (10 * i))
                {
                    keyMax++;
                }
            }

            if (keyMax > 0)
            {
                listMae.Add(spell, keyMax);//evolution maximale
            }
            else
            {
                listEvolve.Remove(spell);
            }
        }

        // Each medal goes to a random spell that is still below its cap. A spell that reaches its
        // cap moves to listFinal. The loop stops when the medals run out or every spell is capped.
        while (availableMedal > 0 && listEvolve.Count > 0)
        {
            KeyValuePair<Spell, int> addLevel = listEvolve.ElementAt(UnityEngine.Random.Range(0, listEvolve.Count));
            listEvolve[addLevel.Key]++;
            availableMedal--;
            if (listEvolve[addLevel.Key] >= listMae[addLevel.Key])
            {
                listFinal.Add(addLevel.Key, listEvolve[addLevel.Key]);
                listEvolve.Remove(addLevel.Key);
            }
        }

        foreach (Spell spell in listSpells)
        {
            // Capped spells write their cap, uncapped ones write their medal count, and locked
            // spells write "0".
            defaultTemplate = defaultTemplate.Replace("lvl" + (((int)spell.spellName) + 1).ToString("00"), listFinal.ContainsKey(spell) ? listFinal[spell].ToString() : (listEvolve.ContainsKey(spell) ? listEvolve[spell].ToString() : "0"));
        }

        return defaultTemplate;
    }

    /// <summary>
    /// Without levelRoot the value comes from the loaded levels, or 0 if the asked level is not
    /// among them. With levelRoot the editor level must exist.
    /// </summary>
    public int getResearchLevelForCurrentLevel()
    {
        //si y a pas de root/levelRoot, c'est que c'est un prebuild
        if (levelRoot == null)
        {
            CampainLevel level = campainLevels.FirstOrDefault(c => c.levelNum == GameManager.instance.levelAsked);
            return (level == null) ? 0 : level.researchLevel;
        }

        return levelRoot.transform.Find("Level" + GameManager.instance.levelAsked.ToString("00")).GetComponent<CampaignLevelBuilder>().researchLevel;
    }

    /// <summary>
    /// Returns -1 unless the asked level is a PREBUILD level. For a prebuild level it returns the
    /// prebuild mode's player research for the level's group of ten.
    /// </summary>
    public int getPlayerResearchForCurrentLevel()
    {
        if (levelRoot == null)
        {
            CampainLevel level = campainLevels.FirstOrDefault(c => c.levelNum == GameManager.instance.levelAsked);
            if (level != null && level.mode == GameMode.MODE.PREBUILD)
            {
                int[] levelList = ((PrebuildGameMode)BattleBoatsManager.instance.allModes.Find((c) => c.mode == GameMode.MODE.PREBUILD)).playerResearchLevel;
                // Level 23 gives index 2, and level 57 gives 5, clamped to 4.
                int num = Mathf.Clamp(GameManager.instance.levelAsked / 10, 0, 4);
                return (level == null) ? -1 : levelList[num];
            }
            return -1;
        }

        Transform levelTF = levelRoot.transform.Find("Level" + GameManager.instance.levelAsked.ToString("00"));
        CampaignLevelBuilder preduild = null;
        if (levelTF != null)
        {
            preduild = levelTF.GetComponent<CampaignLevelBuilder>();
        }
        if (preduild != null && preduild.mode == GameMode.MODE.PREBUILD)
        {
            int[] levelList = ((PrebuildGameMode)BattleBoatsManager.instance.allModes.Find((c) => c.mode == GameMode.MODE.PREBUILD)).playerResearchLevel;
            int num = Mathf.Clamp(GameManager.instance.levelAsked / 10, 0, 4);
            return (preduild == null) ? -1 : levelList[num];
        }

        return -1;
    }

    /// <summary>
    /// Builds "lvl01,lvl02,...", one entry per SpellName value, with no trailing comma.
    /// </summary>
    public string fillEmptyTemplate()
    {
        int spellCount = Enum.GetNames(typeof(SpellManager.SpellName)).Length;
        string levelConcat = string.Empty;

        for (int i = 1; i <= spellCount; i++)
        {
            levelConcat += "lvl" + i.ToString("00");
            if (i != spellCount)
            {
                levelConcat += ",";
            }
        }

        return levelConcat;
    }

    /// <summary>
    /// Accepts text such as "(1.5, 2, 3)". Parentheses are removed, and the first three
    /// comma-separated parts are parsed as x, y and z.
    /// </summary>
    public Vector3 parseVector3(string vect)
    {
        vect = vect.Replace("(", string.Empty).Replace(")", string.Empty);

        return new Vector3(float.Parse(vect.Split(',')[0]), float.Parse(vect.Split(',')[1]), float.Parse(vect.Split(',')[2]));
    }

    /// <summary>
    /// Creates the shared parent at the origin, with no rotation and unit scale, the first time a
    /// boat is parented after a scene load.
    /// </summary>
    public void setInRootBoats(GameObject obj)
    {
        if (rootBoats == null)
        {
            rootBoats = new GameObject("RootBoats");
            rootBoats.transform.position = Vector3.zero;
            rootBoats.transform.rotation = Quaternion.identity;
            rootBoats.transform.localScale = Vector3.one;
        }
        obj.transform.SetParent(rootBoats.transform);
    }
}
