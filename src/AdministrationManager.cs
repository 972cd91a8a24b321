/*
 * Runs an administration client that logs into Player.IO with fixed credentials and joins a room.
 * From then on it sends admin commands through the room connection and reads BigDB tables directly
 * through the client. Server messages arrive in handlemessage, which only queues them. FixedUpdate
 * drains that queue on each physics step and routes each known message type to the matching admin
 * UI or to ServerTasksManager; it also retries the connection every 10 seconds and sends a
 * keep-alive every 60 seconds. The BigDB readers page through index ranges of up to 1000 objects
 * by calling themselves from their own callbacks, keeping their cursor and already-seen keys in
 * fields so that overlapping pages are not counted twice.
 */
using System;
using System.Collections.Generic;
using PlayerIOClient;
using UnityEngine;
using System.Linq;

/// <summary>
/// Scene-persistent singleton reached through instance. The send and load methods need pioclient
/// and pioconnection to have been set by a successful connect.
/// </summary>
public class AdministrationManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake; later instances do not replace it.
    /// </summary>
    static AdministrationManager mInst;

    #region devConnection
    /// <summary>
    /// When true, every received message and most UI callbacks are also written to the log.
    /// </summary>
    public bool displayDebug;
    #endregion

    //Automatecheckconnection
    float timeStart;

    /// <summary>
    /// Set by disconnect so that the reconnect loop in FixedUpdate stops retrying after a
    /// deliberate disconnect; nothing here sets it back to false.
    /// </summary>
    public bool doNotReconnect;

    /// <summary>
    /// Assigned only inside a successful room-join callback; every send method writes through it.
    /// </summary>
    public PlayerIOClient.Connection pioconnection;
    bool joinedroom;
    public Client pioclient;

    /// <summary>
    /// True after a room join succeeds; false after a disconnect or at the start of joinRoom.
    /// FixedUpdate reads it to choose between retrying the connection and sending the keep-alive.
    /// </summary>
    public bool connected;

    public bool pushEnabled = true;

    /// <summary>
    /// Checked before developmentServer, so when both flags are true the local machine endpoint is
    /// used.
    /// </summary>
    public bool localhost;

    /// <summary>
    /// Only takes effect when localhost is false; it then points the client at developmentServerIP.
    /// </summary>
    public bool developmentServer;

    public string developmentServerIP = "192.168.1.35";

    public int callNum;

    float mainTimer;
    /// <summary>
    /// Time of the last connection attempt; FixedUpdate waits 10 seconds after it before trying
    /// again.
    /// </summary>
    float timeStartReconnect;

    /// <summary>
    /// Set when a reconnect is attempted, so that FixedUpdate logs once when the connection comes
    /// back.
    /// </summary>
    public bool wasntConnected;

    //load userID
    public string toLoadPlayerID = string.Empty;

    //Connection IO3D
    List<Message> msgList = new List<Message>();

    //BDD MANAGEMENT
    public AdminSalesUI adminSalesUI;
    /// <summary>
    /// This UI and referenceUI are both told SavePending(false) on every ServerAdminMessage.
    /// </summary>
    public AdminUserManagementUI adminUserManagerUI;
    public ReferenceUI referenceUI;
    public AdminSupressUserUI adminSupressUserUI;
    public CheaterUI cheaterUI;

    //Downloading database management
    DateTime lastDateTime = DateTime.UtcNow;
    /// <summary>
    /// Lower bound of the user paging range; LoadAllUsers resets it together with the rest of the
    /// paging state.
    /// </summary>
    DateTime userLiveMinimumDate = new DateTime(2010, 1, 1);
    /// <summary>
    /// Collects users across the recursive pages of one LoadAllUsers run; cleared when the next run
    /// starts.
    /// </summary>
    List<User> userList = new List<User>();
    /// <summary>
    /// True while a LoadAllUsers run is in progress, so the recursive calls continue paging instead
    /// of clearing the collected state.
    /// </summary>
    bool usersLoadingStarted = false;
    /// <summary>
    /// Keys already added in the current run. A page that adds none of them ends the run.
    /// </summary>
    List<string> userKeyList = new List<string>();

    /// <summary>
    /// Cursor of loadCheats. It is never reset, so a later call resumes at the date of the last
    /// cheat read.
    /// </summary>
    DateTime lastCheatsDateTime = DateTime.UtcNow;
    DateTime cheatsLiveMinimumDate = new DateTime(2010, 1, 1);
    /// <summary>
    /// cheatKeys and cheatList also persist between loadCheats calls, so each call returns every
    /// cheat read so far, not only the new ones.
    /// </summary>
    List<string> cheatKeys = new List<string>();
    List<Cheat> cheatList = new List<Cheat>();

    /// <summary>
    /// Running total of BirdKill actions. Like the cursor and keys below it, it is never reset, so
    /// a second ComputeMouetteCount adds to the earlier total.
    /// </summary>
    int mouetteCount = 0;
    DateTime lastMouetteSessionDateTime = DateTime.UtcNow;
    DateTime sessionMouetteLiveMinimumDate = new DateTime(2010, 1, 1);
    List<string> mouetteSessionsKeys = new List<string>();

    /// <summary>
    /// Replaced by the current UTC time whenever LoadSessionsForPlayer begins a fresh run.
    /// </summary>
    DateTime lastSessionDateTime = new DateTime(2020, 1, 1);
    DateTime sessionLiveMinimumDate = new DateTime(2010, 1, 1);
    List<string> sessionsKeys = new List<string>();

    /// <summary>
    /// Replaced by the current UTC time whenever LoadCombatsForPlayer begins a fresh run.
    /// </summary>
    DateTime lastCombatDateTime = new DateTime(2020, 1, 1);
    DateTime combatLiveMinimumDate = new DateTime(2010, 1, 1);
    List<string> combatsKeys = new List<string>();

    /// <summary>
    /// Key of the last object on the previous page of the applyMehod walkers, used to skip the
    /// objects that the overlapping next page repeats. Both walkers share this one field.
    /// </summary>
    public string lastKeyTreated = string.Empty;


    /// <summary>
    /// Null between runs. Non-null means a LoadSessionsForPlayer run is in progress and its pages
    /// are being collected here.
    /// </summary>
    List<Session> sessionsListForPlayer;
    /// <summary>
    /// Null between runs. Non-null means a LoadCombatsForPlayer run is in progress.
    /// </summary>
    List<Combat> combatsListForPlayer;



    /// <summary>
    /// Returns the object stored by the first Awake; null before any Awake has run.
    /// </summary>
    public static AdministrationManager instance
    {
        get
        {
            return mInst;
        }
    }

    void Awake()
    {
        // Only the first instance becomes the singleton, but DontDestroyOnLoad is still called for
        // every instance, so each one survives scene loads.
        if (mInst == null)
        {
            mInst = this;
        }

        DontDestroyOnLoad(this);
    }

    // Use this for initialization
    void Start()
    {
        // Both timers start now, so the first reconnect attempt cannot come before 10 seconds and
        // the first keep-alive comes 60 seconds after Start.
        timeStartReconnect = Time.time;
        timeStart = Time.time;
        connect();


    }

    public void connect()
    {
        // On success the room join continues in successfullConnect. A failed login does nothing
        // here: connected stays false, so FixedUpdate tries again after 10 seconds unless
        // doNotReconnect is set.
        connectAdmin(client =>
        {
            successfullConnect(client);
        }, error =>
        {
        });
        mainTimer = Time.time;
    }

    /// <summary>
    /// The room connection is closed, and reconnection turned off, only when a connection already
    /// exists.
    /// </summary>
    public void disconnect()
    {
        if (pioconnection != null)
        {
            pioconnection.Disconnect();
            doNotReconnect = true;
        }
    }

    #region connexion
    //PlayerIO CONNECT TO ADMIN GAME
    public void connectAdmin(Callback<Client> success, Callback<PlayerIOError> error)
    {
        // Logs in through QuickConnect with fixed credentials. A failure is logged and then passed
        // on to the caller's error callback.
        PlayerIO.QuickConnect.SimpleConnect("YOUR_GAME_ID", "ADMIN_USERNAME", "ADMIN_PASSWORD", null, client =>
        {
            success(client);
        },
        pioerror =>
        {

            Debug.LogError(pioerror.Message);
            error(pioerror);
        });
    }

    /// <summary>
    /// The endpoint has to be chosen before CreateJoinRoom, because it decides which server the
    /// join goes to. With neither flag set, the client's default endpoint is left unchanged.
    /// </summary>
    void successfullConnect(Client client)
    {

        Debug.Log("Successfully connected to Player.IO as Admin");

        //Put client into dev mod to connect to your local server
        if (localhost)
        {
            client.Multiplayer.DevelopmentServer = new ServerEndpoint("127.0.0.1", 8184);
        }
        else
        {
            if (developmentServer)
            {
                client.Multiplayer.DevelopmentServer = new ServerEndpoint(developmentServerIP, 8184);
            }
        }

        client.Multiplayer.CreateJoinRoom(
            null, //Leaving the roomId null will tell the server to create this room... other connections can then join that room using this id
            "KoaluWarz",//This is the roomType used in the server code, so you don't have to worry about it if you haven't changed it
            false,
            null,
            null,
            connection => //This function is called if the create or join goes correct
            {
                if (displayDebug)
                {
                    Debug.Log("Joined Room.");
                }

                // Only here, and in joinRoom, is the connection marked live and pioconnection set.
                // That is why the send methods can only be used after the join callback has run.
                connected = true;
                //Setting our connection object so we can use it later
                pioconnection = connection;

                //Registering the function handlemessage to the OnMessage event
                pioconnection.OnMessage += handlemessage;
                pioconnection.OnDisconnect += disconnected;

                if (ServerTasksManager.instance != null)
                {
                    // Unity's Invoke calls startNextRoutine by name on that component 5 seconds
                    // after the join, so server routines start only once a room connection exists.
                    ServerTasksManager.instance.Invoke("startNextRoutine", 5.0f);
                }

            },
            error => //This function is called if something went wrong, like the roomi is full or it no longer exists
            {
                Debug.LogError("Error Joining Room: " + error.ToString());
            }
        );

        // Stored as soon as the join is requested, before its callback runs. This lets joinRoom
        // and the BigDB methods use the client even if the join itself later fails.
        pioclient = client;
    }

    /// <summary>
    /// Moves the already logged-in client to another room, so pioclient must be set by a prior
    /// connect. Clearing connected first makes FixedUpdate treat the switch as a disconnection. If
    /// the new join has not succeeded within 10 seconds, a full reconnect is started. An empty
    /// roomId is turned into null, so the server creates a new room.
    /// </summary>
    public void joinRoom(string roomId)
    {
        connected = false;

        pioclient.Multiplayer.CreateJoinRoom(
            string.IsNullOrEmpty(roomId) ? null : roomId, //Leaving the roomId null will tell the server to create this room... other connections can then join that room using this id
            "KoaluWarz",//This is the roomType used in the server code, so you don't have to worry about it if you haven't changed it
            false,
            null,
            null,
            connection => //This function is called if the create or join goes correct
            {
                if (displayDebug)
                {
                    Debug.Log("Joined Room.");
                }

                connected = true;
                //Setting our connection object so we can use it later
                pioconnection = connection;

                //Registering the function handlemessage to the OnMessage event
                pioconnection.OnMessage += new MessageReceivedEventHandler(handlemessage);
                // The handlers are attached to the new connection object; the handlers added to
                // any earlier connection stay as they were.
                pioconnection.OnDisconnect += new DisconnectEventHandler(disconnected);

                if (ServerTasksManager.instance != null)
                {
                    ServerTasksManager.instance.Invoke("startNextRoutine", 5.0f);
                }
            },
            error => //This function is called if something went wrong, like the roomi is full or it no longer exists
            {
                Debug.LogError("Error Joining Room: " + error.ToString());
            }
            );
    }

    /// <summary>
    /// Runs when the connection raises OnMessage. It only queues the message; FixedUpdate
    /// dispatches it later.
    /// </summary>
    void handlemessage(object sender, Message m)
    {
        msgList.Add(m);
    }

    /// <summary>
    /// Only clears the flag; the actual retry is done by FixedUpdate once 10 seconds have passed
    /// since the last attempt.
    /// </summary>
    public void disconnected(object sender, string error)
    {
        Debug.LogWarning("Disconnected !");
        connected = false;
    }
    #endregion


    [ContextMenu("Download Database to JSON")]
    public void pompageBase()
    {
        // Needs a child object named BDDWrapper that carries a BDDPompageManager; the logged-in
        // client is handed to it.
        transform.FindChild("BDDWrapper").GetComponent<BDDPompageManager>().startPompage(pioclient);
    }

    /// <summary>
    /// Handles the queued messages in arrival order, then runs the connection timers.
    /// </summary>
    void FixedUpdate()
    {
        //apply message
        foreach (Message m in msgList)
        {
            if (displayDebug)
            {
                Debug.Log("Message received from server " + m.ToString());
            }
            // Each case reads its arguments by position in the order the server sends them. For
            // example, shipCreated carries the id at 0, the type at 1 and an integer position at
            // 2. Unknown types fall to default and are dropped.
            switch (m.Type)
            {
                case "PlayerJoined":
                    {
                        // PlayerJoined forwards the string at position 0, with an empty second
                        // argument.
                        Events.instance.FireUserConnected(m.GetString(0), string.Empty);
                        break;
                    }
                case "ServerError":
                    {
                        Debug.LogError("Server Error : " + m.GetString(0));
                        break;
                    }
                case "ServerMessage":
                    {
                        Debug.Log("Server Message " + m.GetInt(0) + " : " + m.GetString(1));
                        break;
                    }
                case "ServerAdminMessage":
                    {
                        Debug.Log("Server Admin Message : " + m.GetString(0));
                        // ServerAdminMessage clears the pending-save state of both UIs. Unlike
                        // most cases below, neither UI is null-tested, so both must be assigned.
                        adminUserManagerUI.SavePending(false);
                        referenceUI.SavePending(false);
                        break;
                    }
                case "saleCreated":
                    {
                        if (displayDebug)
                        {
                            Debug.Log("Sale created : " + m.GetString(0));
                        }
                        if (adminSalesUI != null)
                        {
                            adminSalesUI.saleCreated(m.GetString(0));
                        }
                        break;
                    }
                case "ressourceChanged":
                    {
                        if (displayDebug)
                        {
                            Debug.Log("Ressource changed");
                        }
                        if (adminUserManagerUI != null)
                        {
                            // The three doubles at positions 0 to 2 are passed straight through.
                            adminUserManagerUI.ResseourcesChanged(m.GetDouble(0), m.GetDouble(1), m.GetDouble(2));
                        }
                        break;
                    }
                case "levelAndXpCalculated":
                    {
                        if (displayDebug)
                        {
                            Debug.Log("level and Xp calculated");
                        }
                        if (adminUserManagerUI != null)
                        {
                            adminUserManagerUI.LevelAndXpCalculated(m.GetInt(0), m.GetInt(1));
                        }
                        break;
                    }
                case "peasantCreated":
                    {
                        if (displayDebug)
                        {
                            Debug.Log("Peasant created : " + m.GetString(0));
                        }
                        if (adminUserManagerUI != null)
                        {
                            adminUserManagerUI.PeasantCreated(m.GetString(0));
                        }
                        break;
                    }
                case "peasantDeleted":
                    {
                        if (displayDebug)
                        {
                            Debug.Log("Peasant delete : " + m.GetString(0));
                        }
                        if (adminUserManagerUI != null)
                        {
                            adminUserManagerUI.PeasantDeleted(m.GetString(0));
                        }
                        break;
                    }
                case "setCanCount":
                    {
                        if (displayDebug)
                        {
                            Debug.Log("Can added to : " + m.GetString(0));
                        }
                        if (adminUserManagerUI != null)
                        {
                            // Peasant id at 0 and can count at 1.
                            adminUserManagerUI.SetCanCount(m.GetString(0), m.GetInt(1));
                        }
                        break;
                    }
                case "swimmerCreated":
                    {
                        if (displayDebug)
                        {
                            Debug.Log("Swimmer created : " + m.GetInt(0));
                        }
                        if (adminUserManagerUI != null)
                        {
                            adminUserManagerUI.SwimmerCreated(m.GetInt(0));
                        }
                        break;
                    }
                case "swimmerDeleted":
                    {
                        if (displayDebug)
                        {
                            Debug.Log("Swimmer delete : " + m.GetInt(0));
                        }
                        if (adminUserManagerUI != null)
                        {
                            adminUserManagerUI.SwimmerDeleted(m.GetInt(0));
                        }
                        break;
                    }
                case "researchChanged":
                    {
                        if (displayDebug)
                        {
                            Debug.Log("Research " + m.GetString(0) + " level set to : " + m.GetInt(1));
                        }
                        if (adminUserManagerUI != null)
                        {
                            adminUserManagerUI.SetResearchLevel(m.GetString(0), m.GetInt(1));
                        }
                        break;
                    }
                case "shipLevelChanged":
                    {
                        if (displayDebug)
                        {
                            Debug.Log("Ship " + m.GetString(0) + " level set to : " + m.GetInt(1));
                        }
                        if (adminUserManagerUI != null)
                        {
                            adminUserManagerUI.SetShipLevel(m.GetString(0), m.GetInt(1));
                        }
                        break;
                    }
                case "shipCreated":
                    {
                        if (displayDebug)
                        {
                            // Values read here in the same positions that are passed to
                            // ShipCreated below.
                            Debug.Log("Ship Created : id = " + m.GetString(0) + ", type = " + m.GetString(1) + ", position = " + m.GetInt(2));
                        }
                        if (adminUserManagerUI != null)
                        {
                            adminUserManagerUI.ShipCreated(m.GetString(0), m.GetString(1), m.GetInt(2));
                        }
                        break;
                    }
                case "shipDeleted":
                    {
                        if (displayDebug)
                        {
                            Debug.Log("Ship deleted : id = " + m.GetString(0));
                        }
                        if (adminUserManagerUI != null)
                        {
                            adminUserManagerUI.ShipDeleted(m.GetString(0));
                        }
                        break;
                    }
                case "allianceChanged":
                    {
                        if (displayDebug)
                        {
                            Debug.Log("Alliance changed : id = " + m.GetString(0));
                        }
                        if (adminUserManagerUI != null)
                        {
                            adminUserManagerUI.AllianceChanged(m.GetString(0));
                        }
                        break;
                    }
                case "allianceChangeError":
                    {
                        if (displayDebug)
                        {
                            Debug.Log("Alliance changed error : " + m.GetString(0));
                        }
                        if (adminUserManagerUI != null)
                        {
                            adminUserManagerUI.AllianceChangeError(m.GetString(0));
                        }
                        break;
                    }
                case "powerForceChanged":
                    {
                        if (displayDebug)
                        {
                            // The value is read as a float, unlike the integer and double values
                            // of the other cases.
                            Debug.Log("Power force changed : " + m.GetFloat(0));
                        }
                        if (adminUserManagerUI != null)
                        {
                            adminUserManagerUI.PowerForceChanged(m.GetFloat(0));
                        }
                        break;
                    }

                case "accountDeleted":
                    {
                        Debug.Log("Account deleted : " + m.GetString(0));
                        // accountDeleted, CheatDeleted and cheatersCheckingFinished call their UIs
                        // without a null test, so those UIs must be assigned.
                        adminSupressUserUI.accountDeleted(m.GetString(0));
                        break;
                    }
                case "CheatDeleted":
                    {
                        Debug.Log("Cheat deleted : " + m.GetString(0));
                        cheaterUI.CheatDeleted(m.GetString(0));
                        break;
                    }
                case "routineOver":
                    {
                        // Records the finished routine name from position 0 in
                        // currentRoutineTreated, then starts the next routine immediately instead
                        // of after a delay.
                        ServerTasksManager.instance.currentRoutineTreated.Add(m.GetString(0));
                        ServerTasksManager.instance.startNextRoutine();
                        break;
                    }
                case "cheatersCheckingFinished":
                    {
                        cheaterUI.CheckFinished();
                        break;
                    }
                default: break;
            }
        }
        // Cleared after the loop so that handled messages are not dispatched again on the next
        // step.
        msgList.Clear();

        //reconnect
        if (!connected && Time.time > timeStartReconnect + 10f && !doNotReconnect)
        {
            timeStartReconnect = Time.time;
            wasntConnected = true;
            // Calls connect again, which logs in from scratch rather than rejoining with the
            // existing client.
            instance.connect();

            Debug.Log("Disconnected ! Trying to reconnect, next try in 10 seconds...");
        }

        if (connected)
        {

            if (wasntConnected)
            {
                wasntConnected = false;
                Debug.Log("We are back !");
            }

            // Keep-alive: at most one adminConnectCheck every 60 seconds, and only while
            // connected.
            if (Time.time > timeStart + 60f)
            {
                timeStart = Time.time;
                if (pioconnection != null)
                {
                    instance.pioconnection.Send("adminConnectCheck");
                }
            }
        }

    }

    //ADMIN METHODS

    #region treatment BDD
    //download BDD*******************
    public void LoadAllUsers(Callback<List<User>> response)
    {
        // Only the first call of a run resets the cursor, the keys and the list. The recursive
        // calls made from the callback find usersLoadingStarted set and continue from
        // lastDateTime.
        if (!usersLoadingStarted)
        {
            userList.Clear();
            usersLoadingStarted = true;
            lastDateTime = DateTime.UtcNow;
            userLiveMinimumDate = new DateTime(2010, 1, 1);
            userKeyList.Clear();
        }
        // Each page covers lastConnection values from lastDateTime toward userLiveMinimumDate, at
        // most 1000 users per page.
        pioclient.BigDB.LoadRange("Users", "byLastConnection", null, lastDateTime, userLiveMinimumDate, 1000, results =>
        {
            int count = 0;
            if (results.Length > 0)
            {
                Debug.Log("Users found : " + results.Length);
            }
            foreach (DatabaseObject user in results)
            {
                string key = user.Key;

                // The next page starts at the lastConnection of the last new user, so that user
                // comes back at the top of the next page; the key check drops such repeats.
                if (!userKeyList.Contains(key))
                {
                    User userObj = new User(user);
                    userKeyList.Add(key);
                    userList.Add(userObj);
                    count++;
                    // A user without lastConnection sets the cursor to DateTime.MinValue.
                    lastDateTime = user.GetDateTime("lastConnection", DateTime.MinValue);
                }
            }
            // Example: pages of 1000 new users, then 301 results with 300 new, then one repeated
            // user with 0 new, end the run with 1300 users passed to response.
            if (count > 0)
            {
                LoadAllUsers(response);
            }
            else
            {
                Debug.Log("Finished loading users");
                usersLoadingStarted = false;
                response(userList);
            }
        }, value =>
        {
            Debug.Log(value.Message);
        });
    }

    public void loadUserFromUserName(string id, Callback<User> response)
    {
        // Looks the user up on the userDisplayNames index with the given string as its only value.
        pioclient.BigDB.LoadSingle("Users", "userDisplayNames", new object[] { id }, mainUserDbo =>
        {
            if (mainUserDbo != null)
            {
                User user = new User(mainUserDbo);
                response(user);
            }
            else
            {
                // A missing user gives response(null). A database error only logs a warning and
                // never calls response.
                response(null);
                if (displayDebug)
                {
                    Debug.LogWarning("User does not exist : " + id);
                }
            }
        }, error =>
        {
            Debug.LogWarning(error.Message);
        }
        );
    }

    public void loadUserFromUserId(string id, Callback<User> response)
    {
        // Looks the user up by object key. As above, a missing user gives null and an error leaves
        // response uncalled.
        pioclient.BigDB.Load("Users", id, mainUserDbo =>
        {
            if (mainUserDbo != null)
            {
                User user = new User(mainUserDbo);
                response(user);
            }
            else
            {
                response(null);
                if (displayDebug)
                {
                    Debug.LogWarning("User does not exist : " + id);
                }
            }
        }, error =>
        {
            Debug.LogWarning(error.Message);
        }
        );
    }

    public void loadUsersFromUserIds(string[] ids, Callback<List<User>> response)
    {
        // Null entries from LoadKeys are skipped, so the returned list can be shorter than ids and
        // is not aligned with them by position.
        pioclient.BigDB.LoadKeys("Users", ids, mainUserDbo =>
        {
            List<User> userList = new List<User>();
            foreach (DatabaseObject userObj in mainUserDbo)
            {
                if (userObj != null)
                {
                    User user = new User(userObj);
                    userList.Add(user);
                }
            }
            response(userList);
        }, error =>
        {
            Debug.LogWarning(error.Message);
        }
        );
    }

    public void loadUserIsland(string id, Callback<DatabaseObject> response)
    {
        // On a missing island an error is logged and response is not called, so callers get no
        // answer in that case.
        pioclient.BigDB.Load("Islands", id, result =>
        {
            if (result != null)
            {
                Debug.Log("Parsing island data ... " + id);
                response(result);
            }
            else
            {
                Debug.LogError("error loading player island");
            }
        }, error2 =>
        {
            Debug.Log(error2.Message);
        }
        );
    }

    //BDDTreatment*******************

    public void loadUserAlliance(string id, Callback<DatabaseObject> response)
    {
        // Same contract as loadUserIsland: response only runs when the alliance object exists.
        pioclient.BigDB.Load("Alliances", id, result =>
        {
            if (result != null)
            {
                Debug.Log("Parsing alliance data ... " + id);
                response(result);
            }
            else
            {
                Debug.LogError("error loading player Alliance");
            }
        }, error2 =>
        {
            Debug.Log(error2.Message);
        }
        );
    }

    public void loadResearchReferences(Callback<DatabaseObject[]> response)
    {
        // One page only: ids between the two fixed bounds on the id index, at most 1000. No
        // further paging is done.
        pioclient.BigDB.LoadRange("Researches", "id", null, "aaaaaaaa", "zzzzzzz", 1000, result =>
        {
            if (result != null)
            {
                response(result);
            }
            else
            {
                Debug.LogError("error loading References");
            }
        }, error2 =>
        {
            Debug.Log(error2.Message);
        }
        );
    }

    public void loadMissionsReferences(Callback<DatabaseObject[]> response)
    {
        // Same single-page load as loadResearchReferences, on the byId index.
        pioclient.BigDB.LoadRange("RefAllianceMission", "byId", null, "aaaaaaaa", "zzzzzzz", 1000, result =>
        {
            if (result != null)
            {
                response(result);
            }
            else
            {
                Debug.LogError("error loading References");
            }
        }, error2 =>
        {
            Debug.Log(error2.Message);
        }
        );
    }

    public void loadReferences(string tableName, Callback<DatabaseObject> response)
    {
        // Loads one References object whose key is the given table name.
        pioclient.BigDB.Load("References", tableName, result =>
        {
            if (result != null)
            {
                response(result);
            }
            else
            {
                Debug.LogError("error loading island References");
            }
        }, error3 =>
        {
            Debug.LogError(error3.Message);
        }
        );
    }

    public void loadPlayerShipsSimple(string id, Callback<DatabaseObject> response)
    {
        pioclient.BigDB.Load("Boats", id, result =>
        {
            if (result != null)
            {
                response(result);
            }
            else
            {
                Debug.LogError("error loading player boats");
            }
        }, error2 =>
        {
            Debug.Log(error2.Message);
        }
        );
    }

    public void loadBuoys(string id, Callback<DatabaseObject> response)
    {
        pioclient.BigDB.Load("Buoy", id, result =>
        {
            if (result != null)
            {
                response(result);
            }
            else
            {
                Debug.LogError("error loading player buoy");
            }
        }, error2 =>
        {
            Debug.Log(error2.Message);
        }
        );
    }

    public void loadAlliancesByName(string name, Callback<List<Alliance>> success)
    {
        // Both range bounds are built from the lowercased name, and at most 20 alliances are
        // returned.
        pioclient.BigDB.LoadRange("Alliances", "byName", null, name.ToLower(), name.ToLower() + "ZZZZZZZZZZZZZZ", 20, alliancesDbo =>
        {
            List<Alliance> allias = new List<Alliance>();
            if (alliancesDbo != null)
            {
                foreach (DatabaseObject allianceDbo in alliancesDbo)
                {
                    allias.Add(new Alliance(allianceDbo));
                }
                success(allias);
            }
            else
            {
                Debug.LogError("error loading Alliances");
            }
        }, error2 =>
        {
            Debug.Log(error2.Message);
        }
        );
    }

    public void loadAllianceByName(string name, Callback<Alliance> success)
    {
        // Uses the name exactly as given, not lowercased, unlike loadAlliancesByName.
        pioclient.BigDB.LoadSingle("Alliances", "byName", new object[] { name }, allianceDbo =>
        {
            if (allianceDbo != null)
            {
                success(new Alliance(allianceDbo));
            }
            else
            {
                Debug.LogError("error loading Alliance");
            }
        }, error2 =>
        {
            Debug.Log(error2.Message);
        }
        );
    }

    public void loadAllianceChatById(string id, Callback<DatabaseObject> success)
    {
        pioclient.BigDB.Load("AllianceChat", id, allianceChatDbo =>
        {
            if (allianceChatDbo != null)
            {
                success(allianceChatDbo);
            }
            else
            {
                Debug.LogError("error loading AllianceChat");
            }

        }, error2 =>
        {
            Debug.Log(error2.Message);
        }
        );

    }

    #region Cheats
    public void loadCheats(Callback<List<Cheat>> success)
    {
        // Pages by date starting at lastCheatsDateTime; at most 1000 per page.
        pioclient.BigDB.LoadRange("Cheaters", "byDate", null, lastCheatsDateTime, cheatsLiveMinimumDate, 1000, results =>
        {
            int count = 0;
            foreach (DatabaseObject dbo in results)
            {
                if (!cheatKeys.Contains(dbo.Key))
                {
                    count++;
                    cheatKeys.Add(dbo.Key);
                    Cheat cheat = new Cheat(dbo);
                    // Moves the cursor to each new cheat's date, so the next page starts at the
                    // last one read, and the key check drops that repeat.
                    lastCheatsDateTime = cheat.date;
                    cheatList.Add(cheat);
                }
            }
            // Another page is requested only when this page added at least 990 new cheats;
            // otherwise the whole accumulated list is passed on.
            if (count >= 990)
            {
                loadCheats(success);
            }
            else
            {
                success(cheatList);
            }
        }, error2 =>
        {
            Debug.Log(error2.Message);
        }
        );
    }

    public void LoadLastCheaterCheck(Callback<DateTime> success)
    {
        pioclient.BigDB.Load("Administration", "LastCheatDetection", dbo =>
        {
            // Without the stored document, or without its date field, the fixed fallback date is
            // returned.
            DateTime fallback = new DateTime(2010, 1, 1);
            success(dbo == null ? fallback : dbo.GetDateTime("date", fallback));
        }
        );
    }

    public void ComputeMouetteCount(Callback<int> success)
    {
        // Pages through all sessions by date, starting at lastMouetteSessionDateTime.
        pioclient.BigDB.LoadRange("Sessions", "byDate", null, lastMouetteSessionDateTime, sessionMouetteLiveMinimumDate, 1000, values =>
        {
            int count = 0;
            if (values.Length > 0)
            {
                Debug.Log("Sessions found : " + values.Length);
            }

            foreach (DatabaseObject objectDBO in values)
            {

                // A Session is built for every result, but only sessions with a new key add to the
                // count.
                Session session = new Session(objectDBO);

                string key = objectDBO.Key;

                if (!mouetteSessionsKeys.Contains(key))
                {
                    foreach (ActionSession actionSession in session.actionsSession)
                    {
                        // Each BirdKill action in a new session adds one; for example, a session
                        // with three BirdKill actions adds 3.
                        if (actionSession.action == ActionSession.Actions.BirdKill)
                        {
                            mouetteCount++;
                        }
                    }
                    lastMouetteSessionDateTime = session.date;
                    count++;
                    mouetteSessionsKeys.Add(key);
                }
            }

            // Paging continues until a page adds no new session, then the running total is passed
            // on.
            if (count > 0)
            {
                Debug.Log("Mouette count : " + mouetteCount);
                ComputeMouetteCount(success);
            }
            else
            {
                Debug.Log("Finished loading sessions.");
                success(mouetteCount);
                sessionsListForPlayer = null;
            }
        }, value =>
        {
            Debug.Log(value.Message);
        }
        );
    }

    public void LoadSessionsForPlayer(string playerId, Callback<List<Session>> success)
    {
        // A null list marks a fresh run: the keys are cleared and the cursor starts at the current
        // UTC time. Recursive calls find the list non-null and continue from the cursor.
        if (sessionsListForPlayer == null)
        {
            sessionsListForPlayer = new List<Session>();
            sessionsKeys.Clear();
            lastSessionDateTime = DateTime.UtcNow;
        }

        // playerId fills the first part of the byUserIdbyDate index, and the date range runs from
        // the cursor toward sessionLiveMinimumDate.
        pioclient.BigDB.LoadRange("Sessions", "byUserIdbyDate", new object[1] { playerId }, lastSessionDateTime, sessionLiveMinimumDate, 1000, values =>
        {
            int count = 0;
            if (values.Length > 0)
            {
                Debug.Log("Sessions found : " + values.Length);
            }

            foreach (DatabaseObject objectDBO in values)
            {

                Session session = new Session(objectDBO);
                string key = objectDBO.Key;

                if (!sessionsKeys.Contains(key))
                {
                    sessionsKeys.Add(key);
                    sessionsListForPlayer.Add(session);
                    count++;
                    // The cursor moves to each new session's date; the repeated boundary session
                    // of the next page is dropped by its key.
                    lastSessionDateTime = session.date;
                }
            }

            if (count > 0)
            {
                LoadSessionsForPlayer(playerId, success);
            }
            else
            {
                Debug.Log("Finished loading sessions.");
                success(sessionsListForPlayer);
                // Nulling the list ends the run, so the next call for any player starts fresh.
                sessionsListForPlayer = null;
            }
        }, value =>
        {
            Debug.Log(value.Message);
        }
        );
    }

    public void LoadCombatsForPlayer(string playerId, Callback<List<Combat>> success)
    {
        // Same run handling as LoadSessionsForPlayer, on the byAttackerDate index of Combats.
        if (combatsListForPlayer == null)
        {
            combatsListForPlayer = new List<Combat>();
            combatsKeys.Clear();
            lastCombatDateTime = DateTime.UtcNow;
        }

        pioclient.BigDB.LoadRange("Combats", "byAttackerDate", new object[1] { playerId }, lastCombatDateTime, combatLiveMinimumDate, 1000, values =>
        {
            int count = 0;
            if (values.Length > 0)
            {
                Debug.Log("Combats found : " + values.Length);
            }

            foreach (DatabaseObject objectDBO in values)
            {
                Combat combat = new Combat(objectDBO, true);
                string key = objectDBO.Key;

                if (!combatsKeys.Contains(key))
                {
                    combatsKeys.Add(key);
                    combatsListForPlayer.Add(combat);
                    count++;
                    // The cursor follows combatDate of each new combat.
                    lastCombatDateTime = combat.combatDate;
                }
            }

            if (count > 0)
            {
                LoadCombatsForPlayer(playerId, success);
            }
            else
            {
                Debug.Log("Finished loading combats.");
                success(combatsListForPlayer);
                combatsListForPlayer = null;
            }
        }, value =>
        {
            Debug.Log(value.Message);
        }
        );
    }
    #endregion
    #endregion



    #region UIMessageSending
    //Treatment*****************
    public void sendCreateSale(Sale sale, string key)
    {
        // Sends nothing when the user id or item id is null or empty.
        if (!string.IsNullOrEmpty(sale.userId) && !string.IsNullOrEmpty(sale.itemId))
        {
            // The start date is converted to UTC before taking Ticks, so the server receives
            // 100-nanosecond intervals counted from 0001-01-01 UTC.
            pioconnection.Send("createSale", sale.userId, sale.itemId, sale.startDate.ToUniversalTime().Ticks, sale.duration, key);
        }
    }

    public void sendCleanSales()
    {
        // Like every sender below, it writes to pioconnection directly, so a room must have been
        // joined first.
        pioconnection.Send("cleanSales");
    }

    public void sendSupressUser(string userName)
    {
        // This sender uses the server message resetAccount.
        pioconnection.Send("resetAccount", userName);
    }

    public void sendCreatePeasant(string userId)
    {
        pioconnection.Send("addPeasantToPlayer", userId);
    }

    public void sendDeletePeasant(string userId, string peasantId)
    {
        pioconnection.Send("deletePeasantForPlayer", userId, peasantId);
    }

    public void sendCreateSwimmer(string userId)
    {
        pioconnection.Send("addSwimmerToPlayer", userId);
    }

    public void sendDeleteSwimmer(string userId, int swimmerId)
    {
        pioconnection.Send("deleteSwimmerForPlayer", userId, swimmerId);
    }

    public void sendAddCanToPeasant(string userId, string peasantId, string count)
    {
        // The can count is sent as a string here, while sendAddCanToAllPeasant sends an integer.
        pioconnection.Send("addCanToPeasantForPlayer", userId, peasantId, count);
    }

    public void sendAddCanToAllPeasant(string userId, int count)
    {
        pioconnection.Send("addCanToAllPeasantForPlayer", userId, count);
    }

    public void sendRemoveCanFromPeasant(string userId, string peasantId)
    {
        pioconnection.Send("removeCanFromPeasantForPlayer", userId, peasantId);
    }

    public void sendRessourcesChanged(string userId, double gold, double mana, double diamonds)
    {
        pioconnection.Send("changePlayerRessources", userId, gold, mana, diamonds);
    }

    public void sendResearchChanged(string userId, string researchId, int level)
    {
        pioconnection.Send("researchLevelChangedForPlayer", userId, researchId, level);
    }

    public void sendSetResearchsLevelToMax(string userId)
    {
        pioconnection.Send("setResearchesToMaxForPlayer", userId);
    }

    public void sendChangeShipLevel(string userId, string shipId, int value)
    {
        pioconnection.Send("changeShipLevelForPlayer", userId, shipId, value);
    }

    public void sendSwapShipPosition(string userId, string shipId1, int value1, string shipId2, int value2)
    {
        // Sends both ships with their new positions in one message.
        pioconnection.Send("swapShipPositionForPlayer", userId, shipId1, value1, shipId2, value2);
    }

    public void sendCreateShipForPlayer(string userId, string shipId, string shipType, int position)
    {
        pioconnection.Send("createShipForPlayer", userId, shipId, shipType, position);
    }

    public void sendDeleteShipForPlayer(string userId, string shipId)
    {
        pioconnection.Send("deleteShipFromPlayer", userId, shipId);
    }

    public void sendSetPlayerName(string userId, string value)
    {
        pioconnection.Send("setPlayerName", userId, value);
    }

    public void sendSetPlayerXp(string userId, int value)
    {
        pioconnection.Send("setPlayerXp", userId, value);
    }

    public void sendSetUserRank(string userId, int value)
    {
        pioconnection.Send("setUserRank", userId, value);
    }

    public void sendSetUserLevel(string userId, int value)
    {
        pioconnection.Send("setUserLevel", userId, value);
    }

    public void sendSetLastConnection(string userId, long value)
    {
        pioconnection.Send("setLastConnection", userId, value);
    }

    public void sendSetBonusDiamondsToday(string userId, int value)
    {
        pioconnection.Send("setBonusDiamondsToday", userId, value);
    }

    public void sendSetBonusGoldToday(string userId, int value)
    {
        pioconnection.Send("setBonusGoldToday", userId, value);
    }

    public void sendSetCombatCount(string userId, int value)
    {
        pioconnection.Send("setCombatCount", userId, value);
    }

    public void sendSetCombatWonCount(string userId, int value)
    {
        pioconnection.Send("setCombatWonCount", userId, value);
    }

    public void sendSetCampainLevelMax(string userId, int value)
    {
        pioconnection.Send("setCampainLevelMax", userId, value);
    }

    public void sendSetCampainLevelStars(string userId, string value)
    {
        pioconnection.Send("setCampainLevelStars", userId, value);
    }

    public void sendSetVulnerableDate(string userId, long value)
    {
        pioconnection.Send("setVulnerableDate", userId, value);
    }

    public void sendSetDailyLoginStreak(string userId, int value)
    {
        pioconnection.Send("setDailyLoginStreak", userId, value);
    }

    public void sendSetDailyRewardClaimed(string userId, bool value)
    {
        pioconnection.Send("setDailyRewardClaimed", userId, value);
    }

    public void sendSetLanguageId(string userId, string value)
    {
        pioconnection.Send("setLanguageId", userId, value);
    }

    public void sendSetShowFlag(string userId, bool value)
    {
        pioconnection.Send("setShowFlag", userId, value);
    }

    public void sendSetBonusMedals(string userId, int value)
    {
        pioconnection.Send("setBonusMedals", userId, value);
    }

    public void sendSetBonusCansToday(string userId, int value)
    {
        pioconnection.Send("setBonusCansToday", userId, value);
    }

    public void sendSetLastVideoUsed(string userId, long value)
    {
        pioconnection.Send("setLastVideoUsed", userId, value);
    }

    public void sendChangeHeroTemplate(string userId, string spellNums, string levels)
    {
        pioconnection.Send("changeHeroTemplateForPlayer", userId, spellNums, levels);
    }

    public void sendSetAlliance(string userId, string allianceId)
    {
        pioconnection.Send("changeAllianceIdForPlayer", userId, allianceId);
    }

    /// <summary>
    /// All five values are sent as strings; type travels alongside value.
    /// </summary>
    public void sendSetReference(string tableName, string referenceName, string completePropertieName, string value, string type)
    {
        pioconnection.Send("setReference", tableName, referenceName, completePropertieName, value, type);
    }

    public void SendMessageToPlayers(string message, List<string> players)
    {
        // Inserts the message at index 0 of the caller's list, changing that list, so the server
        // receives the message first and the player entries after it.
        players.Insert(0, message);
        pioconnection.Send("sendMailToPlayers", players.ToArray());
    }

    #region Cheat
    public void sendCheckCheater()
    {
        // Results come back later as cheatersCheckingFinished, which FixedUpdate passes to
        // cheaterUI.
        pioconnection.Send("SearchForCheaters");
    }

    public void sendDeleteCheat(string cheatId)
    {
        pioconnection.Send("sendDeleteCheat", cheatId);
    }

    #endregion

    #region LeaguePVP
    public void sendSetLeagueID(string userId, int leagueID)
    {
        pioconnection.Send("setLeagueID", userId, leagueID);
    }

    public void lockLeague(string userId)
    {
        pioconnection.Send("lockLeague", userId);
    }
    public void setLeagueTime(string userId, int leagueTime)
    {
        pioconnection.Send("setLeagueTime", userId, leagueTime);
    }

    public void addBattlePoints(string userId, int battleCount, int battlePoints)
    {
        // battlePoints is sent as a float while battleCount stays an integer.
        pioconnection.Send("addBattlePoints", userId, battleCount, (float)battlePoints);
    }

    public void setSkipWorkTime(string userId, int hours)
    {
        pioconnection.Send("setSkipWorkTime", userId, hours);
    }

    public void setKoaluToSleep(string userId)
    {
        pioconnection.Send("setKoaluToSleep", userId);
    }

    public void setDailyRewardReset(string userId, int hours)
    {
        pioconnection.Send("setDailyRewardReset", userId, hours);
    }

    public void setLeagueFriendToLeague(string userId, string friendname)
    {
        pioconnection.Send("setLeagueFriendToLeague", userId, friendname);
    }

    public Client getclient()
    {
        return pioclient;
    }


    #endregion


    #endregion

    public void sendCreateBundle(string id)
    {
        pioconnection.Send("createBundle", id);
    }


    /// <summary>
    /// Walks every object of a table in the order of a string index, calling methodToCall once per
    /// object and finally with null when the walk ends. The default startId of spaces marks a fresh
    /// walk.
    /// </summary>
    public void applyMehodOnAllObjectsWithStringIndex(string tableName, string indexPropertyName, Callback<DatabaseObject> methodToCall, string startId = "                                  ")
    {
        // Only a fresh walk clears lastKeyTreated; the recursive calls keep it so that they can
        // skip repeats.
        if (startId.Equals("                                  "))
        {
            lastKeyTreated = string.Empty;
        }

        // Index name from the property: for example, "name" gives "byName". An empty property name
        // fails at index 0.
        string methodName = "by" + char.ToUpper(indexPropertyName[0]) + indexPropertyName.Substring(1);

        // Each page covers index values from startId up to the fixed upper bound, at most 1000
        // objects.
        pioclient.BigDB.LoadRange(tableName, methodName, null, startId, "ZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZ", 1000, results =>
        {
            // An empty page ends the walk with methodToCall(null).
            if (results.Length == 0)
            {
                methodToCall(null);
            }
            else
            {

                string firstIndex = string.Empty;

                // Consecutive pages overlap, because the next range starts at or before the last
                // object of this page. Every object up to the last one handled, in index order, is
                // skipped so that none is passed to methodToCall twice.
                int alreadyTreated = Array.FindIndex(results, r => lastKeyTreated.Equals(r.Key)) + 1;
                foreach (DatabaseObject dbo in results.Skip(alreadyTreated))
                {
                    methodToCall(dbo);
                }

                // Reads the index value of the last object on the page to build the next start.
                string last = results[results.Length - 1].GetString(indexPropertyName);

                // Example: "abcdef" has 6 characters, Min(23, 5) is 5, giving "abcde". That sorts
                // before "abcdef", so the next page repeats the tail of this one and the skip
                // above drops it.
                firstIndex = last.Substring(0, Mathf.Min(23, last.Length - 1));

                lastKeyTreated = results[results.Length - 1].Key;

                // When the next start equals this start, no progress is possible, so the walk ends
                // with methodToCall(null).
                if (startId.Equals(firstIndex))
                {
                    methodToCall(null);
                }
                else
                {
                    applyMehodOnAllObjectsWithStringIndex(tableName, indexPropertyName, methodToCall, firstIndex);
                }

            }
        }
            , error =>
            {
                Debug.Log(error.Message);
            });
    }

    /// <summary>
    /// Walks a table in the order of a date index, from startDate toward DateTime.MinValue, and
    /// ends with methodToCall(null) like the string walker.
    /// </summary>
    public void applyMehodOnAllObjectsWithDateIndex(string tableName, string indexPropertyName, Callback<DatabaseObject> methodToCall, DateTime startDate)
    {
        if (startDate.Equals(DateTime.Now))
        {
            lastKeyTreated = string.Empty;
        }

        // Index name built the same way as in the string walker.
        string methodName = "by" + char.ToUpper(indexPropertyName[0]) + indexPropertyName.Substring(1);

        pioclient.BigDB.LoadRange(tableName, methodName, null, startDate, DateTime.MinValue, 1000, results =>
        {
            if (results.Length == 0)
            {
                methodToCall(null);
            }
            else
            {
                DateTime firstDate = new DateTime();

                foreach (DatabaseObject dbo in results)
                {
                    // Only the single object whose key is lastKeyTreated is skipped, unlike the
                    // string walker, which skips everything up to it.
                    if (!lastKeyTreated.Equals(dbo.Key))
                    {
                        methodToCall(dbo);
                    }
                }

                // The next page starts at the date of the last object, so that object is repeated
                // and then skipped by its key.
                firstDate = results[results.Length - 1].GetDateTime(indexPropertyName);

                lastKeyTreated = results[results.Length - 1].Key;

                // If the last date equals the start date, the range cannot advance and the walk
                // ends.
                if (startDate.Equals(firstDate))
                {
                    methodToCall(null);
                }
                else
                {
                    applyMehodOnAllObjectsWithDateIndex(tableName, indexPropertyName, methodToCall, firstDate);
                }
            }
        }
        , error =>
        {
            Debug.Log(error.Message);
        });
    }

}
