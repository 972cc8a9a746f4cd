/*
 * Holds the client's session with its backend and runs its account, player, game, market, vault
 * and map-editor requests as chains of asynchronous callbacks, each chain ending in one completion
 * delegate. Start either sets up a local Standalone player or logs in online, falling back to a
 * guest account. OnConnected then starts the config and news downloads and loads the player
 * description, which waits for the config. A game is started in order: FindGames or UseBossMap,
 * then LaunchGame, then SetupGameServer, which adds the player to a room and asks for GAMEINIT
 * before a GameInstance is made. Several record writes retry when the store reports stale data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JetBrains.Annotations;
using LanleVo.Simulation;
using PlayerIOClient;
using UnityEngine;

/// <summary>
/// The client's link to its service: the player's account and princes, the library config, the news,
/// the market and vault, and the games it plays. Online it talks to the PlayerIO service (QuickConnect,
/// BigDB, PayVault, Multiplayer rooms, ErrorLog, GameFS); in Standalone mode (DebugMgr setting
/// "Standalone") the player is local and games run through ConnectionStandalone.
/// It makes the per-game GameInstance object and feeds it what the game's server sends.
/// </summary>
public class ConnectionMgr : MonoBehaviour
{
    /// <summary>
    /// Game id passed to each QuickConnect call here: connect, register, recover password and the
    /// guest account.
    /// </summary>
    public const string GameId = "lanlevo";
    /// <summary>
    /// Room type for a player with a prince; SetupGameServer picks ObserverRoomType instead when
    /// there is no prince, and SendMessageToRoomViaJoinData always joins this type.
    /// </summary>
    public const string GameRoomType = "Game";
    // An observer (no prince) watches a world from an observer server: the game's server side, as in Game rooms, with IsObserver.
    public const string ObserverRoomType = "Observer";

    /// <summary>
    /// Player records are keyed by the connection's user id; princes are found through their
    /// "PlayerID" index.
    /// </summary>
    private const string PlayerTable = "PlayerObjects";
    private const string PrinceTable = "Princes";
    /// <summary>
    /// Game descriptions are keyed by game id; invites are found through "InviteePlayerID", and
    /// golden goods are keyed by each reward's DbKey.
    /// </summary>
    private const string GameTable = "GameDescriptions";
    private const string InviteTable = "GameInvites";
    private const string GoldenGoodTable = "GoldenGoodRewards";
    /// <summary>
    /// Map descriptions are keyed by map key and listed through "Active"; promote history is keyed
    /// "&lt;mapKey&gt;_&lt;ticks&gt;" and listed through "MapKey".
    /// </summary>
    private const string MapDescTable = "MapDescs";
    private const string PromoteHistoryTable = "MapDescPromoteHistory";
    private const string UserTable = "Users";
    /// <summary>
    /// Each player ends up with this many princes: LoadPrinces creates the missing ones and also
    /// uses this as its load limit.
    /// </summary>
    private const int NumPrinces = 9;
    /// <summary>
    /// Crowns debited from the vault for one more name change.
    /// </summary>
    private const int NameChangePrice = 1000;

    [UsedImplicitly]
    public TutorialBundle TutorialBundle;

    [UsedImplicitly]
    public GameObject GameInstancePrefab;

    /// <summary>
    /// The network-waiting popup, if one is showing; ShowWaiting and HideWaiting keep it to at most
    /// one.
    /// </summary>
    private GameObject _waiting;
    /// <summary>
    /// Set when a client connects; IsConnected reads it only when online.
    /// </summary>
    private bool _connected;
    /// <summary>
    /// Lets LoadPlayerDescription and WaitForConfig stop waiting for a config download that failed;
    /// OnConnected resets it before each new download.
    /// </summary>
    private bool _configLoadFailed;
    /// <summary>
    /// Time.time at which the news request began, or 0 while none is outstanding; Update uses it to
    /// time the request out.
    /// </summary>
    private float _newsRequestTime;
    /// <summary>
    /// Tutorial values waiting to be written, by key; a non-empty map means a save is already in
    /// flight.
    /// </summary>
    private readonly Dictionary<string, int> _pendingTutorialStates = new Dictionary<string, int>();
    /// <summary>
    /// Games made by FindGames or UseBossMap that have no game record yet; LaunchGame writes the
    /// chosen one and empties the map.
    /// </summary>
    private readonly Dictionary<string, GameDescription> _foundGames = new Dictionary<string, GameDescription>();
    /// <summary>
    /// Raised by Ack and by RequestAllMapDescEntries respectively, for the map editor's listeners.
    /// </summary>
    private event Action<string> OnMapDescEditAckReceived;
    private event Action<MapDescListingEntry[]> OnNewMapDescEntriesReceived;

    /// <summary>
    /// Published only once the whole LoadPlayerDescription chain succeeds (or by Start in
    /// Standalone), so it stays null or keeps its previous value on failure.
    /// </summary>
    public PlayerDescription PlayerDescription { get; private set; }
    public Config LibraryConfig { get; private set; }
    public PlayerGoldenGoodsRewardTable PlayerGoldenGoodsRewardTable { get; private set; }
    public NewsFeed NewsFeed { get; private set; }
    public MapDescMode MapDescMode { get; set; }
    public bool EditorAutosave { get; set; }
    /// <summary>
    /// Null until OnConnected; every online path reads BigDB, PayVault and Multiplayer through it.
    /// </summary>
    public Client Client { get; private set; }
    /// <summary>
    /// Remembered credentials; both are null when no login is stored or the player became a guest.
    /// </summary>
    public string LastLoginEmail { get; private set; }
    public string LastLoginPassword { get; private set; }

    /// <summary>
    /// Read from the debug settings on each use, not cached.
    /// </summary>
    private static bool IsStandalone
    {
        get { return Globals.DebugMgr.IsSet("Standalone"); }
    }

    /// <summary>
    /// Usable only after OnConnected has set Client.
    /// </summary>
    private BigDB BigDB
    {
        get { return Client.BigDB; }
    }

    #region Unity methods

    [UsedImplicitly]
    private void Awake()
    {
        // The live map set is used unless an editor switches mode.
        MapDescMode = MapDescMode.Live;
        NewsFeed = new NewsFeed();
        // An empty stored email (the default, or what BecomeGuest writes) means no remembered
        // login, so both values become null.
        LastLoginEmail = PlayerPrefs.GetString("LastLoginEmail", string.Empty);
        LastLoginPassword = PlayerPrefs.GetString("LastLoginPassword", string.Empty);
        if (LastLoginEmail.Length == 0)
        {
            LastLoginEmail = null;
            LastLoginPassword = null;
        }
        // Initialised in Awake so that the logins started from Start can already use PlayerIO.
        PlayerIO.UnityInit(this);
    }

    [UsedImplicitly]
    private void Start()
    {
        // Standalone needs no network: config from Data/Config.xml under the application's base
        // directory, a local player, no golden goods and an empty news feed.
        if (IsStandalone)
        {
            // File.ReadAllText throws when the file is missing, and the rest of this method then
            // does not run.
            LibraryConfig = LoadConfig(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.Combine("Data", "Config.xml"))));
            PlayerDescription = new PlayerDescription("StandalonePlayer", "Standalone");
            PlayerGoldenGoodsRewardTable = EmptyGoldenGoodsTable(PlayerDescription.PlayerID);
            NewsFeed.SetEmpty();
            return;
        }

        // A remembered login is tried first; if it fails, the player becomes a guest, and neither
        // result is reported anywhere.
        if (!string.IsNullOrEmpty(LastLoginEmail) && !string.IsNullOrEmpty(LastLoginPassword))
        {
            Login(LastLoginEmail, LastLoginPassword, (success, error) =>
            {
                if (!success)
                {
                    ConnectAsGuest((guestSuccess, guestError) => { });
                }
            });
        }
        else
        {
            ConnectAsGuest((success, error) => { });
        }
    }

    [UsedImplicitly]
    private void OnApplicationQuit()
    {
        // Saves a running Standalone world before the application closes.
        SaveStandaloneWorld();
    }

    [UsedImplicitly]
    private void Update()
    {
        // For example, a request started at Time.time 12 with a 10-second timeout is marked timed
        // out on the first frame after 22; zeroing the time stops it from firing again.
        if (_newsRequestTime > 0f && Time.time - _newsRequestTime > NewsFeed.TimeoutSeconds)
        {
            NewsFeed.SetTimedOut();
            _newsRequestTime = 0f;
        }
    }

    #endregion

    #region Account

    public bool IsConnected()
    {
        // Online this is true as soon as a client connects, even before the player description has
        // loaded.
        return IsStandalone ? PlayerDescription != null : _connected;
    }

    public bool IsStillConnected()
    {
        // About the current game room's connection, not the account connection.
        return Globals.GameInstance != null && Globals.GameInstance.Connection != null && Globals.GameInstance.Connection.Connected;
    }

    public void Login(string email, string password, Action<bool, string> completed)
    {
        // The email is passed as the user name here; credentials are remembered before the player
        // description loads.
        PlayerIO.QuickConnect.SimpleConnect(GameId, email, password, client =>
        {
            RememberLogin(email, password);
            OnConnected(client, false, completed);
        },
        error =>
        {
            // Any failure other than a wrong password is reported as an unknown email.
            completed(false, error.ErrorCode == ErrorCode.InvalidPassword ? "password is incorrect" : "email not found");
        });
    }

    public void Register(string email, string password, Action<bool, string> completed)
    {
        // The user name is derived from the email by UserName; the email is also given as the
        // account's email.
        PlayerIO.QuickConnect.SimpleRegister(GameId, UserName(email), password, email, null, null, null, null, client =>
        {
            RememberLogin(email, password);
            OnConnected(client, false, completed);
        },
        error =>
        {
            // Shows the first non-null of the username, email and password errors, else the
            // general message.
            completed(false, error.UsernameError ?? error.EmailError ?? error.PasswordError ?? error.Message);
        });
    }

    public void BecomeGuest(Action<bool, string> completed)
    {
        // Clearing the stored login makes the next Start connect as a guest too.
        PlayerPrefs.SetString("LastLoginEmail", string.Empty);
        PlayerPrefs.SetString("LastLoginPassword", string.Empty);
        LastLoginEmail = null;
        LastLoginPassword = null;
        ConnectAsGuest(completed);
    }

    public void RecoverPassword(string email, Action<bool, string> completed)
    {
        // A null email falls back to the logged-in player's email; the reply message names
        // whichever email was used.
        if (email == null && PlayerDescription != null)
        {
            email = PlayerDescription.Email;
        }

        PlayerIO.QuickConnect.SimpleRecoverPassword(GameId, UserName(email), () =>
        {
            completed(true, "An email has been sent to " + email + " with instructions to reset your password.");
        },
        error =>
        {
            completed(false, "We could not find an account for " + email + ".");
        });
    }

    public void ChangePassword(string oldPassword, string newPassword, Action<bool, string> completed)
    {
        // A second connection only checks the old password; the write goes through the current
        // Client's BigDB, under its ConnectUserId, in the Users table.
        string email = PlayerDescription.Email;
        PlayerIO.QuickConnect.SimpleConnect(GameId, UserName(email), oldPassword, client =>
        {
            BigDB.Load(UserTable, Client.ConnectUserId, user =>
            {
                user.Set("Password", newPassword);
                // The first argument asks for an optimistic-lock save; the new password is
                // remembered only after it is saved.
                user.Save(true, () =>
                {
                    RememberLogin(email, newPassword);
                    completed(true, string.Empty);
                },
                error => completed(false, error.Message));
            },
            error => completed(false, error.Message));
        },
        error => completed(false, "password is incorrect"));
    }

    public void ChangeDisplayName(string newName, Action<bool, string> completed)
    {
        // A name that is empty or made only of whitespace is rejected before any request is made.
        if (string.IsNullOrEmpty(newName) || newName.Trim().Length == 0)
        {
            completed(false, "Please enter a name.");
            return;
        }

        if (IsStandalone)
        {
            // In Standalone only the local description changes.
            PlayerDescription.ChangeDisplayName(newName);
            completed(true, string.Empty);
            return;
        }

        UpdatePlayerObject(playerDescription => playerDescription.ChangeDisplayName(newName), completed);
    }

    public void PurchaseNameChange(Action<bool, string> completed)
    {
        if (IsStandalone)
        {
            completed(false, "Crowns cannot be spent in Standalone mode.");
            return;
        }

        // The crowns are debited first; only then is the player's record given one more available
        // name change, and the description is refreshed whatever the result.
        Client.PayVault.Debit((uint)NameChangePrice, "NameChange", () =>
        {
            UpdatePlayerObject(playerDescription => playerDescription.IncrementNumNameChangesAvailable(), (success, error) =>
            {
                RefreshPlayerDescription();
                completed(success, error);
            });
        },
        error => completed(false, "You don't have enough crowns."));
    }

    public void TestEnableConsole(PlayerDescription playerDescription)
    {
        // Only ever turns cheats on; a player who is neither admin nor test leaves the flag as it
        // was.
        if (playerDescription.IsAdmin || playerDescription.IsTest)
        {
            Globals.CheatsEnabled = true;
        }
    }

    public string GetPopSeg()
    {
        // A forced debug segment wins; with no player loaded yet the segment is "Pub".
        if (!string.IsNullOrEmpty(Globals.DebugMgr.ForcedPopSeg))
        {
            return Globals.DebugMgr.ForcedPopSeg;
        }
        return PlayerDescription == null ? "Pub" : PlayerDescription.PopulationSegment;
    }

    private static string UserName(string email)
    {
        // The account's user name is its email with '@' as '_' (PlayerDescription reads it back the same way).
        return email == null ? null : email.Replace('@', '_');
    }

    private void RememberLogin(string email, string password)
    {
        // Kept in memory and in PlayerPrefs so that Start can log in again on the next run.
        LastLoginEmail = email;
        LastLoginPassword = password;
        PlayerPrefs.SetString("LastLoginEmail", email);
        PlayerPrefs.SetString("LastLoginPassword", password);
    }

    private void ConnectAsGuest(Action<bool, string> completed)
    {
        // The first time, a guest account is registered with a random name ("guest" plus 32 hex
        // digits) and a random password; both are stored only after registering succeeds.
        if (!PlayerPrefs.HasKey("GuestName"))
        {
            string guestName = "guest" + Guid.NewGuid().ToString("N");
            string guestPassword = Guid.NewGuid().ToString("N");
            PlayerIO.QuickConnect.SimpleRegister(GameId, guestName, guestPassword, string.Empty, null, null, null, null, client =>
            {
                PlayerPrefs.SetString("GuestName", guestName);
                PlayerPrefs.SetString("GuestPassword", guestPassword);
                OnConnected(client, true, completed);
            },
            error => completed(false, error.Message));
            return;
        }

        // Later runs reuse the stored guest name and password.
        PlayerIO.QuickConnect.SimpleConnect(GameId, PlayerPrefs.GetString("GuestName"), PlayerPrefs.GetString("GuestPassword"),
            client => OnConnected(client, true, completed),
            error => completed(false, error.Message));
    }

    private void OnConnected(Client client, bool isGuest, Action<bool, string> completed)
    {
        // Client must be set first: the coroutines and LoadPlayerDescription all reach the service
        // through it.
        Client = client;
        _connected = true;

        // Config and news are fetched only if they are not loaded yet, so a later login reuses
        // them; the player description is always reloaded.
        if (LibraryConfig == null)
        {
            // Cleared so a retry after an earlier failed download can be waited for again.
            _configLoadFailed = false;
            StartCoroutine(LoadLibraryConfig());
        }

        if (!NewsFeed.Ready)
        {
            StartCoroutine(LoadNewsFeed());
        }

        LoadPlayerDescription(isGuest, completed);
    }

    private System.Collections.IEnumerator LoadLibraryConfig()
    {
        // The config comes from the game's file storage; WWW is a coroutine-yieldable download.
        WWW www = new WWW(Client.GameFS.GetUrl("Config.xml"));
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            // On failure LibraryConfig stays null and the flag releases anyone waiting in
            // WaitForConfig.
            Log.LogError(LogCategory.Startup, "Library config not loaded: {0}", www.error);
            _configLoadFailed = true;
            yield break;
        }

        LibraryConfig = LoadConfig(www.text);
    }

    private System.Collections.IEnumerator LoadNewsFeed()
    {
        _newsRequestTime = Time.time;
        WWW www = new WWW(Client.GameFS.GetUrl("News.xml"));
        yield return www;

        // A reply arriving after Update has timed the feed out is dropped; on an error the time is
        // left set, so Update times the request out later.
        if (string.IsNullOrEmpty(www.error) && !NewsFeed.TimedOut)
        {
            NewsFeed.Load(www.text);
            _newsRequestTime = 0f;
        }
    }

    private static Config LoadConfig(string xmlText)
    {
        Config config = new Config();
        // Each load passes a fresh random number between 0 and 1, so two loads of the same XML may
        // be given different values.
        config.LoadFromXml(xmlText, UnityEngine.Random.Range(0f, 1f));
        return config;
    }

    // A player without golden goods (Standalone has no golden goods records).
    private static PlayerGoldenGoodsRewardTable EmptyGoldenGoodsTable(string playerID)
    {
        // The table is built only from a reader, so the player id and a 0 are written out and the
        // bytes reopened for reading.
        ByteSerializer serializer = new ByteSerializer();
        serializer.Add(playerID);
        serializer.Add(0);
        ByteSerializer reader = new ByteSerializer(serializer.GetBytes(false), false);
        reader.BeginRead();
        return new PlayerGoldenGoodsRewardTable(reader);
    }

    #endregion

    #region Player and prince descriptions

    public void RefreshPlayerDescription()
    {
        // Fire-and-forget: the result is ignored.
        UpdatePlayerDescription((success, error) => { });
    }

    public void UpdatePlayerDescription(Action<bool, string> completed)
    {
        // Standalone has no stored player to reload, so it reports success at once.
        if (IsStandalone)
        {
            completed(true, string.Empty);
            return;
        }

        // Keeps the current guest flag; a new description replaces the old one only if every step
        // succeeds.
        LoadPlayerDescription(PlayerDescription != null && PlayerDescription.IsGuest, completed);
    }

    public void UpdatePrinceDescription()
    {
        // Nothing to write unless an online game with a local prince is running.
        if (IsStandalone || Globals.GameInstance == null || Globals.GameInstance.LocalPlayer == null)
        {
            return;
        }

        string princeID = Globals.GameInstance.LocalPlayer.PrinceID;
        // The prince's record is first updated from the running game, then that prince is reloaded
        // into the player's list; failures are ignored.
        PrinceDescription.UpdatePrinceFromGame(BigDB, princeID, Globals.GameInstance.Game, (success, error) =>
        {
            if (success)
            {
                ReloadPrince(princeID, (prince, loadError) => { });
            }
        });
    }

    private void LoadPlayerDescription(bool isGuest, Action<bool, string> completed)
    {
        // The description cannot be built without the config, so a failed download ends the chain
        // and a pending one is waited for.
        if (LibraryConfig == null)
        {
            if (_configLoadFailed)
            {
                completed(false, "The game's config could not be loaded.");
                return;
            }
            // The player's description needs the config; wait for it.
            StartCoroutine(WaitForConfig(() => LoadPlayerDescription(isGuest, completed)));
            return;
        }

        // Steps in order: load or create the record, refresh the vault, load the supplemental
        // data, build the description, load princes, build the golden goods table, then publish.
        string playerID = Client.ConnectUserId;
        BigDB.LoadOrCreate(PlayerTable, playerID, playerObj =>
        {
            // A record without "AccountCreated" is new: a guest gets DisplayName "Guest" and Email
            // "Unregistered", a registered player gets the login email in both.
            if (!playerObj.Contains("AccountCreated"))
            {
                playerObj.Set("AccountCreated", DateTime.UtcNow);
                playerObj.Set("IsGuest", isGuest);
                playerObj.Set("DisplayName", isGuest ? "Guest" : LastLoginEmail);
                playerObj.Set("Email", isGuest ? "Unregistered" : LastLoginEmail);
                if (!isGuest)
                {
                    playerObj.Set("AccountRegistered", DateTime.UtcNow);
                }
                // After the first save the whole method runs again, now taking the normal path on
                // the saved record.
                playerObj.Save(true, () => LoadPlayerDescription(isGuest, completed), error => completed(false, error.Message));
                return;
            }

            // Refreshing the vault makes Coins and Items current before they are copied into the
            // description.
            Client.PayVault.Refresh(() =>
            {
                PlayerDescriptionSupplemental.CreateLoad(BigDB, playerID, (supplemental, supplementalError) =>
                {
                    if (supplemental == null)
                    {
                        completed(false, supplementalError);
                        return;
                    }

                    // The coin count is set only on the loaded record object; it is not saved
                    // here.
                    playerObj.Set("NumGems", Client.PayVault.Coins);
                    PlayerDescription playerDescription = new PlayerDescription(LibraryConfig, playerObj, supplemental);
                    // A prince's inventory slot costs what the game asks of every player (as its other descriptions have it).
                    playerDescription.SetNextPrinceInventorySlotPrice(700, 40);
                    FillInventory(playerDescription);

                    LoadPrinces(playerDescription, princesError =>
                    {
                        if (princesError != null)
                        {
                            completed(false, princesError);
                            return;
                        }

                        PlayerGoldenGoodsRewardTable.Create(BigDB, playerID, playerDescription.AKA, (table, tableError) =>
                        {
                            if (table == null)
                            {
                                completed(false, tableError);
                                return;
                            }

                            // Table and description are both set only at the very end, so a
                            // failure in any earlier step leaves the old ones in place.
                            PlayerGoldenGoodsRewardTable = table;
                            PlayerDescription = playerDescription;
                            completed(true, string.Empty);
                        });
                    });
                });
            },
            error => completed(false, error.Message));
        },
        error => completed(false, error.Message));
    }

    private System.Collections.IEnumerator WaitForConfig(Action then)
    {
        // Polls once per frame; then runs even after a failed download, and LoadPlayerDescription
        // reports that failure.
        while (LibraryConfig == null && !_configLoadFailed)
        {
            yield return null;
        }
        then();
    }

    private void FillInventory(PlayerDescription playerDescription)
    {
        // Emptied first so that a reload does not add vault items twice.
        playerDescription.ClearInventory();
        foreach (VaultItem item in Client.PayVault.Items)
        {
            InventoryItem inventoryItem = new InventoryItem(item);
            // Expired vault items are kept apart from the usable inventory; the inventory is
            // sorted using the world-object descriptions.
            if (inventoryItem.IsExpired())
            {
                playerDescription.AddExpiredItem(inventoryItem);
            }
            else
            {
                playerDescription.Inventory.Add(inventoryItem);
            }
        }
        PlayerDescription.SortInventory(playerDescription.Inventory, LibraryConfig.WODescMgr);
    }

    // The player's princes, by their index; the ones a new player lacks are made.
    private void LoadPrinces(PlayerDescription playerDescription, Action<string> completed)
    {
        string playerID = playerDescription.PlayerID;
        // Loads at most NumPrinces prince records of this player.
        BigDB.LoadRange(PrinceTable, "PlayerID", new object[] { playerID }, null, null, NumPrinces, princeObjs =>
        {
            foreach (DatabaseObject princeObj in princeObjs)
            {
                playerDescription.PrinceDescriptions.Add(new PrinceDescription(princeObj));
            }
            // List order is by PrinceIndex, not by the order the store returns.
            playerDescription.PrinceDescriptions.Sort((a, b) => a.PrinceIndex.CompareTo(b.PrinceIndex));

            // One prince is made per pass, at an index equal to the current count: a new player
            // with 0 princes gets "<playerID>_0", then a reload finds 1 and makes "_1", and so on
            // until 9 are loaded.
            int missing = playerDescription.PrinceDescriptions.Count;
            if (missing >= NumPrinces)
            {
                completed(null);
                return;
            }

            PrinceDescription.CreateNew(BigDB, playerID, playerID + "_" + missing, missing, false, playerDescription.IsEditor, (prince, error) =>
            {
                if (prince == null)
                {
                    completed(error);
                    return;
                }
                // Emptied because the reload adds every prince again.
                playerDescription.PrinceDescriptions.Clear();
                LoadPrinces(playerDescription, completed);
            });
        },
        error => completed(error.Message));
    }

    private void ReloadPrince(string princeID, Action<PrinceDescription, string> completed)
    {
        // The list is updated only when the prince loaded; the result is passed on either way.
        PrinceDescription.LoadPrinceDesc(BigDB, princeID, (prince, error) =>
        {
            if (prince != null)
            {
                ReplacePrince(prince);
            }
            completed(prince, error);
        });
    }

    private void ReplacePrince(PrinceDescription prince)
    {
        // A prince id that is not in the list is ignored rather than added.
        int index = PlayerDescription.PrinceDescriptions.FindIndex(p => p.PrinceID == prince.PrinceID);
        if (index >= 0)
        {
            PlayerDescription.PrinceDescriptions[index] = prince;
        }
    }

    // Changes the player's object in BigDB (optimistically, again when it was changed meanwhile), then the local description.
    private void UpdatePlayerObject(Action<PlayerDescription> change, Action<bool, string> completed)
    {
        // The change runs twice: on a description built from the stored record, which is then
        // saved, and after a successful save on the in-memory description; a retry runs it again
        // on freshly loaded data.
        BigDB.Load(PlayerTable, PlayerDescription.PlayerID, playerObj =>
        {
            PlayerDescription stored = new PlayerDescription(LibraryConfig, playerObj, PlayerDescription.PlayerDescriptionSupplemental);
            change(stored);
            stored.SaveToDb(playerObj);
            // The vault slot count is written out explicitly alongside what SaveToDb writes.
            playerObj.Set("NumVaultSlotsPurchased", stored.NumVaultSlotsPurchased);
            playerObj.Save(true, () =>
            {
                change(PlayerDescription);
                completed(true, string.Empty);
            },
            error =>
            {
                // Stale data means the record changed after it was loaded, so the load, change and
                // save are repeated; any other error ends the call.
                if (error.ErrorCode == ErrorCode.StaleData)
                {
                    UpdatePlayerObject(change, completed);
                }
                else
                {
                    completed(false, error.Message);
                }
            });
        },
        error => completed(false, error.Message));
    }

    #endregion

    #region Tutorial state

    public int GetPlayerOptionTutorialState(string key)
    {
        int value;
        // 0 when no player is loaded or the key has never been set.
        if (PlayerDescription == null || !PlayerDescription.PlayerOptions.TutorialState.TryGetValue(key, out value))
        {
            return 0;
        }
        return value;
    }

    public void SetPlayerOptionTutorialState(string key, int value)
    {
        // Without a loaded player nothing is kept or saved.
        if (PlayerDescription == null)
        {
            return;
        }

        // The local value changes at once; the store catches up through SaveTutorialState.
        PlayerDescription.PlayerOptions.TutorialState[key] = value;
        SaveTutorialState(key, value);
    }

    public int IncrementPlayerOptionTutorialState(string key)
    {
        // For example, a stored 2 becomes 3, which is saved and returned.
        int value = GetPlayerOptionTutorialState(key) + 1;
        SetPlayerOptionTutorialState(key, value);
        return value;
    }

    private void SaveTutorialState(string key, int value)
    {
        // Standalone has no store, and without a client there is nothing to save to.
        if (IsStandalone || Client == null)
        {
            return;
        }

        // Saves come one at a time; a change made meanwhile goes with the next save.
        bool saving = _pendingTutorialStates.Count > 0;
        _pendingTutorialStates[key] = value;
        if (saving)
        {
            return;
        }

        BigDB.Load(PlayerTable, PlayerDescription.PlayerID, playerObj =>
        {
            // The values are copied so that any change made during the save can be told apart: if
            // "a" is saved as 1 and set to 2 meanwhile, 2 differs from 1 and stays pending.
            Dictionary<string, int> states = new Dictionary<string, int>(_pendingTutorialStates);
            foreach (KeyValuePair<string, int> state in states)
            {
                playerObj.Set("Options.TutorialState." + state.Key, state.Value);
            }
            playerObj.Save(true, () =>
            {
                foreach (KeyValuePair<string, int> state in states)
                {
                    if (_pendingTutorialStates[state.Key] == state.Value)
                    {
                        // Only entries that are unchanged since the save started are dropped; the
                        // remaining ones are resaved.
                        _pendingTutorialStates.Remove(state.Key);
                    }
                }
                ResaveTutorialStates();
            },
            error => ResaveTutorialStates());
        },
        error => _pendingTutorialStates.Clear());
    }

    private void ResaveTutorialStates()
    {
        if (_pendingTutorialStates.Count == 0)
        {
            return;
        }

        // The map is emptied first, so the first SaveTutorialState call finds it empty and starts
        // a load, while the rest just add to it and ride along with that same save.
        Dictionary<string, int> states = new Dictionary<string, int>(_pendingTutorialStates);
        _pendingTutorialStates.Clear();
        foreach (KeyValuePair<string, int> state in states)
        {
            SaveTutorialState(state.Key, state.Value);
        }
    }

    #endregion

    #region Games

    public void ShowWaiting()
    {
        // Repeat calls leave the one popup that is already showing.
        if (_waiting == null)
        {
            _waiting = PopupManager.ShowNetworkWaiting();
        }
    }

    public void HideWaiting()
    {
        if (_waiting != null)
        {
            Destroy(_waiting);
            _waiting = null;
        }
    }

    // The worlds the prince may start: the first required map it has not done yet, else the maps of its level; online, the
    // worlds the player is invited to, as long as the invites are open.
    public void FindGames(PrinceDescription prince, Action<GameDescription[], string> completed)
    {
        // One population segment is used for choosing, naming and pruning the maps.
        string popSeg = GetPopSeg();
        MapDescMgr mapDescMgr = LibraryConfig.MapDescMgr;
        List<MapShortDesc> maps = new List<MapShortDesc>();

        // While a required map is outstanding only that one is offered (unless the debug flag
        // skips it): the first required map with no stars earned whose level is at least the
        // prince's level.
        if (mapDescMgr.HasRequiredMap(LibraryConfig, prince, popSeg, null) && !Globals.DebugMgr.IsSet("SkipTutorialRequirement"))
        {
            maps.Add(mapDescMgr.GetAllRequiredMaps(popSeg).Find(map => prince.StarsEarnedForMap(map.Key) == 0 && prince.GetLevel(LibraryConfig) <= map.Level));
        }
        else
        {
            // Otherwise every map for the prince's level is offered, as looked up in the live set.
            foreach (string mapKey in mapDescMgr.GetAllMapsForLevel(prince.GetLevel(LibraryConfig), popSeg))
            {
                maps.Add(mapDescMgr.LookupMapDescShort(mapKey, MapDescMode.Live));
            }
        }

        // A Find that matched nothing, or a key that no longer looks up, leaves a null here.
        maps.RemoveAll(map => map == null);
        if (maps.Count == 0)
        {
            completed(null, "No worlds are open for your level right now.");
            return;
        }

        // Online each game gets a new GUID id; in Standalone the id is the map key, which
        // SetupGameServer and GetGameDescription look up again; the last argument is a random
        // non-negative int.
        GameDescription[] games = maps.ConvertAll(map =>
            new GameDescription(IsStandalone ? map.Key : Guid.NewGuid().ToString(), popSeg, map, UnityEngine.Random.Range(0, int.MaxValue))).ToArray();
        // Every game is remembered before pruning, so LaunchGame can write whichever one the
        // player picks.
        Array.ForEach(games, game => _foundGames[game.GameID] = game);
        games = mapDescMgr.PruneGameDescsByPopSeg(games, popSeg, MapDescMode);
        if (IsStandalone)
        {
            completed(games, string.Empty);
            return;
        }

        // Reads at most 1000 invites; if they cannot be loaded, the map games are returned alone.
        BigDB.LoadRange(InviteTable, "InviteePlayerID", new object[] { PlayerDescription.PlayerID }, null, null, 1000, inviteObjs =>
        {
            List<GameDescription> found = new List<GameDescription>(games);
            AddInvitedGames(new List<DatabaseObject>(inviteObjs), found, () => completed(found.ToArray(), string.Empty));
        },
        error => completed(games, string.Empty));
    }

    // Each open invite's world, with the invite's details (SelectBossPanel lists them first and answers them).
    private void AddInvitedGames(List<DatabaseObject> inviteObjs, List<GameDescription> games, Action completed)
    {
        // Takes the invites one at a time, removing each from the list, and finishes when the list
        // is empty.
        if (inviteObjs.Count == 0)
        {
            completed();
            return;
        }

        GameInviteDescription invite = new GameInviteDescription();
        invite.CopyFromDatabaseObject(inviteObjs[0]);
        inviteObjs.RemoveAt(0);
        // Invites already answered, or whose expiry has passed in UTC, are skipped.
        if (invite.Status != GameInviteDescription.InviteStatus.UNDECIDED || invite.InviteExpires < DateTime.UtcNow)
        {
            AddInvitedGames(inviteObjs, games, completed);
            return;
        }

        BigDB.Load(GameTable, invite.GameID, gameObj =>
        {
            // A missing game record or a failed load skips that invite and goes on to the next.
            if (gameObj != null)
            {
                GameDescription game = new GameDescription(gameObj, LibraryConfig.MapDescMgr);
                game.AddInviteInfo(invite.InviteID, invite.InviterName, invite.InviteExpires);
                games.Add(game);
            }
            AddInvitedGames(inviteObjs, games, completed);
        },
        error => AddInvitedGames(inviteObjs, games, completed));
    }

    public void UseBossMap(PrinceDescription prince, string keyID, Action<GameDescription[], string> completed)
    {
        // keyID is the vault item of a boss key: "wo_<mapKey>".
        string mapKey = keyID.StartsWith("wo_") ? keyID.Remove(0, 3) : keyID;
        MapShortDesc map = LibraryConfig.MapDescMgr.LookupMapDescShort(mapKey, MapDescMode.Live);
        if (map == null)
        {
            completed(null, "That map is not available.");
            return;
        }

        GameDescription game = new GameDescription(IsStandalone ? map.Key : Guid.NewGuid().ToString(), GetPopSeg(), map, UnityEngine.Random.Range(0, int.MaxValue));
        // Remembered so that LaunchGame writes the new world's record before joining it.
        _foundGames[game.GameID] = game;
        completed(new[] { game }, string.Empty);
    }

    // The answer is kept with the invite. An accepted one seats the prince as it joins the world (LanleVoGameServer.CheckForInvite);
    // a declined one is told to the world by joining its room, whose server frees the seat and tells the inviter.
    public void RespondToInvite(string inviteID, bool accepted)
    {
        // Standalone has no invite records.
        if (IsStandalone)
        {
            return;
        }

        BigDB.Load(InviteTable, inviteID, inviteObj =>
        {
            // An invite that no longer exists is dropped silently.
            if (inviteObj == null)
            {
                return;
            }
            GameInviteDescription invite = new GameInviteDescription();
            invite.CopyFromDatabaseObject(inviteObj);
            if (accepted)
            {
                invite.AcceptInvite();
            }
            else
            {
                invite.DeclineInvite();
            }
            invite.CopyToDatabaseObject(inviteObj);
            inviteObj.Save(true, () =>
            {
                // The decline is sent to the room, with empty join data, only after the answer has
                // been saved.
                if (!accepted)
                {
                    SendMessageToRoomViaJoinData(invite.GameID, new Dictionary<string, string>());
                }
            },
            error => Log.LogWarning(LogCategory.ServerMessaging, error.ToString()));
        });
    }

    public void GetGameDescription(string gameID, Action<bool, string, GameDescription> completed)
    {
        if (IsStandalone)
        {
            // A Standalone game id is a map key, and the description gets 0 for its random number.
            MapShortDesc map = LibraryConfig.MapDescMgr.LookupMapDescShort(gameID, MapDescMode.Live);
            completed(map != null, map == null ? "No such world" : string.Empty, map == null ? null : new GameDescription(gameID, GetPopSeg(), map, 0));
            return;
        }

        BigDB.Load(GameTable, gameID, gameObj =>
        {
            if (gameObj == null)
            {
                completed(false, "No such world", null);
                return;
            }
            completed(true, string.Empty, new GameDescription(gameObj, LibraryConfig.MapDescMgr));
        },
        error => completed(false, error.Message, null));
    }

    // The prince joins the game (in its BigDB record), then the game's server is set up; a null prince observes.
    // A new world found by FindGames is written to the game descriptions first, for the game's room to make it from.
    public void LaunchGame(PrinceDescription prince, string gameID, Action<Connection, JoinGameResult, string> completed)
    {
        // Observing, Standalone, or a prince that is already in this game go straight to the
        // server without any record writes.
        if (prince == null || IsStandalone || prince.GameID == gameID)
        {
            SetupGameServer(gameID, prince == null ? null : prince.PrinceID, NavPanelTabSelection.None, completed, prince);
            return;
        }

        GameDescription found;
        // A new world is written to the game records first; the repeated call then no longer finds
        // it, since the map was emptied, and joins the prince.
        if (_foundGames.TryGetValue(gameID, out found))
        {
            // Emptying the map drops every other world found by the same search.
            _foundGames.Clear();
            BigDB.LoadOrCreate(GameTable, gameID, gameObj =>
            {
                found.CopyToDatabaseObject(gameObj);
                gameObj.Save(true, () => LaunchGame(prince, gameID, completed), error => completed(null, JoinGameResult.Unknown, error.Message));
            },
            error => completed(null, JoinGameResult.Unknown, error.Message));
            return;
        }

        // Records the prince as joining this game; the updated prince replaces the old one in the
        // player's list.
        PrinceDescription.JoinGameForPrince(BigDB, prince.PrinceID, gameID, (joined, error) =>
        {
            if (joined == null)
            {
                completed(null, JoinGameResult.Unknown, error);
                return;
            }

            ReplacePrince(joined);
            SetupGameServer(gameID, joined.PrinceID, NavPanelTabSelection.None, completed);
        });
    }

    // The prince launched is the one that joins: a Standalone player's princes 0 and 1 share their id. A GameInstance
    // still there is destroyed, and stays Globals.GameInstance until the frame's end: the world's pieces still run until then.
    public void SetupGameServer(string gameID, string princeID, NavPanelTabSelection navPanelTabSelection, Action<Connection, JoinGameResult, string> completed, PrinceDescription launched = null)
    {
        if (Globals.GameInstance != null)
        {
            Destroy(Globals.GameInstance.gameObject);
        }

        // A prince passed in wins over one looked up by id.
        PrinceDescription prince = launched ?? (princeID == null ? null : PlayerDescription.GetPrinceDescriptionByID(princeID));
        // Every outcome goes through this wrapper: it hides the waiting popup and only on success
        // selects the requested nav panel tab.
        Action<Connection, JoinGameResult, string> done = (connection, result, reason) =>
        {
            HideWaiting();
            if (connection != null && navPanelTabSelection != NavPanelTabSelection.None)
            {
                Globals.NavPanel.RequestNavPanelSelection(navPanelTabSelection);
            }
            completed(connection, result, reason);
        };

        if (IsStandalone)
        {
            // A Standalone world always needs a prince, because observing runs on a server.
            if (prince == null)
            {
                done(null, JoinGameResult.NoPrinceID, "Worlds cannot be observed in Standalone mode.");
                return;
            }

            // Standalone game ids are map keys, as FindGames makes them.
            MapShortDesc map = LibraryConfig.MapDescMgr.LookupMapDescShort(gameID, MapDescMode.Live);
            prince.JoinStandalone(PlayerDescription, map, connection =>
            {
                if (connection == null)
                {
                    done(null, JoinGameResult.MapCreationFailed, "The world could not be made.");
                    return;
                }
                // The server answers a prince it refuses and disconnects it before the connection is handed on: the one
                // refusal met here is a saved world whose seats the princes of earlier starts took (their ids are new at each).
                if (!connection.Connected)
                {
                    done(null, JoinGameResult.GameIsFull, "Could not join the world: " + JoinGameResult.GameIsFull);
                    return;
                }
                RequestGameInit(connection, prince, false, done);
            });
            return;
        }

        Dictionary<string, string> joinData = new Dictionary<string, string>();
        // An observer sends an empty prince id.
        joinData["PrinceID"] = princeID ?? string.Empty;
        Client.Multiplayer.CreateJoinRoom(gameID, prince == null ? ObserverRoomType : GameRoomType, true, null, joinData, roomConnection =>
        {
            Connection connection = new Connection(roomConnection);
            // The handler is added before the add-player request is sent and waits for
            // ADDPLAYERRESULT or JOINFAILED.
            connection.AddOnMessage((sender, message) =>
            {
                if (message.Type == "ADDPLAYERRESULT")
                {
                    // Removed so that messages after this one go to the handshake handler set up
                    // by RequestGameInit.
                    connection.ClearOnMessageHandlers();

                    SMRAddPlayerResult result = new SMRAddPlayerResult();
                    result.process(message, null);
                    if (result.Result != JoinGameResult.Success)
                    {
                        // A refused join disconnects the room before reporting the server's
                        // result.
                        connection.Disconnect();
                        done(null, result.Result, "Could not join the world: " + result.Result);
                        return;
                    }
                    // NewJoin is passed on so that RequestGameInit records a game start only for a
                    // first join.
                    RequestGameInit(connection, prince, result.NewJoin, done);
                }
                else if (message.Type == "JOINFAILED")
                {
                    connection.ClearOnMessageHandlers();

                    SMRJoinFailed failed = new SMRJoinFailed();
                    failed.process(message, null);
                    connection.Disconnect();
                    done(null, failed.Result, "Could not join the world: " + failed.Result);
                }
            }, true);

            SendServerRequest(connection, new SRSAddPlayer(PlayerDescription, princeID ?? string.Empty));
        },
        error => done(null, JoinGameResult.Unknown, error.Message));
    }

    // Asks the game's server for the game; it comes as GAMEINIT, and a new GameInstance is made for it.
    private void RequestGameInit(Connection connection, PrinceDescription prince, bool newJoin, Action<Connection, JoinGameResult, string> completed)
    {
        bool answered = false;
        GameInstanceMessageHandler handler = new GameInstanceMessageHandler(connection);

        // The handshake hands over each message until one of the expected answers arrives.
        handler.BeginConnectionHandshake(message =>
        {
            // Only the first GAMEINIT or failure is acted on; later messages are ignored.
            if (answered)
            {
                return;
            }

            if (message.Type == "GAMEINIT")
            {
                answered = true;
                // The instance must exist before the message is processed, because SMRGameInit
                // fills the game into it.
                GameInstance gameInstance = CreateGameInstance();
                SMRGameInit gameInit = new SMRGameInit();
                gameInit.process(message, gameInstance);

                gameInstance.SetupForConnection(handler, connection, prince, gameInit.Game, false, newJoin);
                if (prince == null)
                {
                    // The debug observer string is split on commas into up to three parts, any
                    // missing part being empty: "x,y" gives "x", "y" and "".
                    string[] observe = (Globals.DebugMgr.UseObserverString ? Globals.DebugMgr.ForcedObserverString ?? string.Empty : string.Empty).Split(',');
                    gameInstance.SetupObserver(observe[0], observe.Length > 1 ? observe[1] : string.Empty, observe.Length > 2 ? observe[2] : string.Empty);
                }
                // Game messages are processed only after the instance has been set up.
                handler.StartGameInstanceProcessing();
                if (prince != null && newJoin)
                {
                    // Counted only when a player with a prince joins a game for the first time.
                    PlayerDescription.GameStarted();
                }
                completed(connection, JoinGameResult.Success, string.Empty);
            }
            else if (message.Type == "GAMEINITFAILED" || message.Type == "JOINFAILED")
            {
                answered = true;
                ServerMessageReceive failed = ServerMsgReceiveFactory.CreateServerMessage(message);
                failed.process(message, null);
                // A GAMEINITFAILED carries its own reason; for a JOINFAILED the result's name is
                // used as the reason.
                JoinGameResult result = failed is SMRGameInitFailed ? ((SMRGameInitFailed)failed).Result : ((SMRJoinFailed)failed).Result;
                string reason = failed is SMRGameInitFailed ? ((SMRGameInitFailed)failed).Reason : result.ToString();

                connection.Disconnect();
                completed(null, result, reason);
            }
        });

        // Sent after the handshake has started, so its answer reaches the handler above.
        SendServerRequest(connection, new SRSRequestGameInit(prince == null ? string.Empty : prince.PrinceID, false));
    }

    private static void SendServerRequest(Connection connection, ServerRequestSend request)
    {
        // The message type comes from the request, and the request copies its fields into the
        // message.
        Message message = Message.Create(request.type);
        request.copyToMessage(message);
        connection.Send(message);
    }

    // The per-game object, made from its prefab: the managers GameInstance names, and the WORoot the world's objects go under.
    private GameInstance CreateGameInstance()
    {
        GameObject gameInstanceObj = (GameObject)Instantiate(GameInstancePrefab);
        // Renamed from the clone's default name.
        gameInstanceObj.name = "GameInstance";
        return gameInstanceObj.GetComponent<GameInstance>();
    }

    public void LaunchTutorial(PrinceDescription prince, Action<bool> completed)
    {
        // The tutorial runs locally on the bundle's own config, not the library config, on the
        // first required map of the player's segment.
        if (TutorialBundle == null || TutorialBundle.ConfigXmlFile == null)
        {
            completed(false);
            return;
        }

        List<MapShortDesc> requiredMaps = LibraryConfig.MapDescMgr.GetAllRequiredMaps(GetPopSeg());
        if (requiredMaps.Count == 0)
        {
            completed(false);
            return;
        }

        if (Globals.GameInstance != null)
        {
            Destroy(Globals.GameInstance.gameObject);
        }

        // The game is built here on a small "default" map description with the tutorial flag, and
        // no server is involved.
        Config config = LoadConfig(TutorialBundle.ConfigXmlFile.text);
        MapShortDesc map = requiredMaps[0];
        GameDescription gameDesc = new GameDescription("Tutorial", GetPopSeg(), map, UnityEngine.Random.Range(0, int.MaxValue));
        Game game = new Game(GameUseFlags.IsTutorial, gameDesc, config, new MapDesc(map.Key, MapSize.Small, false, "default"), null);

        GameInstance gameInstance = CreateGameInstance();
        gameInstance.SetupForTutorial(prince, game, TutorialBundle, completed);
        completed(true);
    }

    public void LeaveGame(string princeID, Action<bool, string> completed)
    {
        // Standalone has no prince records to update.
        if (IsStandalone)
        {
            completed(true, string.Empty);
            return;
        }

        // The prince's record is ended for the game and the prince is then reloaded; success
        // depends on that reload.
        PrinceDescription.EndGameForPrince(BigDB, princeID, false, (success, error) =>
        {
            if (!success)
            {
                completed(false, error);
                return;
            }
            ReloadPrince(princeID, (prince, loadError) => completed(prince != null, loadError));
        });
    }

    // The GameInstance, destroyed by its caller, stays Globals.GameInstance until the frame's end: the world's pieces
    // still run until then.
    public void ReturnToTopMenu()
    {
        // The Standalone save comes before the disconnect, since SaveStandaloneWorld needs a live
        // connection.
        HideWaiting();
        if (Globals.GameInstance != null)
        {
            SaveStandaloneWorld();
            Globals.GameInstance.Disconnect();
        }
        // Reloads the player so that the menu shows current princes and vault.
        RefreshPlayerDescription();
    }

    // A Standalone world is saved as "SaveGame" when its player leaves it or the game quits: the princes in the game
    // "SaveGame" (PrinceDescription.JoinStandalone) load it from there.
    private void SaveStandaloneWorld()
    {
        // Saves only a Standalone world whose connection is still live.
        if (IsStandalone && Globals.GameInstance != null && Globals.GameInstance.Connection != null && Globals.GameInstance.Connection.Connected)
        {
            Globals.GameInstance.Connection.SaveForStandalone("SaveGame");
        }
    }

    public void Disconnect()
    {
        // Drops the game connection; the account client stays connected.
        if (Globals.GameInstance != null)
        {
            Globals.GameInstance.KillConnection();
        }
    }

    public void Reconnect()
    {
        GameInstance gameInstance = Globals.GameInstance;
        if (gameInstance == null || gameInstance.Game == null)
        {
            return;
        }

        // Joins the same game again with the same prince, or as an observer if it was observing;
        // the done wrapper hides the popup and the result is ignored.
        ShowWaiting();
        SetupGameServer(gameInstance.Game.GameDescription.GameID, gameInstance.IsObserver ? null : gameInstance.PrinceDescription.PrinceID,
                        NavPanelTabSelection.None, (connection, result, reason) => { });
    }

    // A mentor's ping is answered by joining the pinging player's room with what to tell it.
    public void SendMessageToRoomViaJoinData(string roomID, Dictionary<string, string> joinData)
    {
        if (IsStandalone)
        {
            return;
        }

        // Joining is the message: the join data reaches the room's server, and the connection is
        // closed right away.
        Client.Multiplayer.CreateJoinRoom(roomID, GameRoomType, false, null, joinData, connection => connection.Disconnect(),
            error => Log.LogWarning(LogCategory.ServerMessaging, error.ToString()));
    }

    public void GainXpForGame(string princeID, int rewardKey, Action<bool, string> completed)
    {
        if (IsStandalone)
        {
            // No prince records in Standalone mode: nothing to gain.
            completed(true, string.Empty);
            return;
        }

        // The prince's record gains its experience, then the prince is reloaded; the call's
        // success depends on that reload.
        PrinceDescription.UpdateXpForPrinceFromGame(BigDB, LibraryConfig, princeID, rewardKey, false, (success, error) =>
        {
            if (!success)
            {
                completed(false, error);
                return;
            }
            ReloadPrince(princeID, (prince, loadError) => completed(prince != null, loadError));
        });
    }

    // The loot of the prince's reward goes into the player's golden goods.
    public void GainLootForGame(string gameID, int rewardKey, Action<bool, string> completed)
    {
        if (IsStandalone)
        {
            // No vault in Standalone mode: nothing to gain.
            completed(true, string.Empty);
            return;
        }

        // The prince is found by game id before the load; without one the call reports that no
        // such world exists.
        PrinceDescription prince = PlayerDescription.PrinceDescriptions.Find(p => p.GameID == gameID);
        BigDB.Load(GameTable, gameID, gameObj =>
        {
            if (gameObj == null || prince == null)
            {
                completed(false, "No such world: " + gameID);
                return;
            }

            GameDescription gameDesc = new GameDescription(gameObj, LibraryConfig.MapDescMgr);
            // A reward must match both the prince and the reward key.
            GameDescription.PrinceReward reward = gameDesc.Rewards.Find(r => r.PrinceID == prince.PrinceID && r.RewardKey == rewardKey);
            if (reward == null)
            {
                completed(false, "No reward for this world.");
                return;
            }

            // Loot that leaves the vault over its limit holds the prince's next entry to its world in the court.
            AddGoldenGoods(gameID + "_" + rewardKey, reward.LootAwarded, 0, (success, error) =>
            {
                if (success && PlayerDescription.IsOverVaultLimit(PlayerGoldenGoodsRewardTable, LibraryConfig))
                {
                    prince.VaultOverflow = true;
                    // The overflow save's own result is what the caller receives.
                    PrinceDescription.SetVaultOverflow(BigDB, prince.PrinceID, true, completed);
                    return;
                }
                completed(success, error);
            });
        },
        error => completed(false, error.Message));
    }

    private void AddGoldenGoods(string dropID, List<string> goods, int index, Action<bool, string> completed)
    {
        // Runs one good at a time, by index; after the last, for example index 2 of goods [a, b],
        // the table is reloaded and success reported.
        if (index >= goods.Count)
        {
            RequestGoldenGoodTableUpdate(() => completed(true, string.Empty));
            return;
        }

        PlayerGoldenGoodReward reward = new PlayerGoldenGoodReward(dropID, index, goods[index], DateTime.UtcNow);
        BigDB.LoadOrCreate(GoldenGoodTable, reward.DbKey, rewardObj =>
        {
            // A record already holding a good was written before, so claiming the same reward
            // again adds nothing twice.
            if (rewardObj.Contains("Good"))
            {
                // Gained before.
                AddGoldenGoods(dropID, goods, index + 1, completed);
                return;
            }
            reward.SaveToDb(rewardObj, PlayerDescription.PlayerID);
            // Any failed save stops the chain, and the goods after it are not added.
            rewardObj.Save(true, () => AddGoldenGoods(dropID, goods, index + 1, completed), error => completed(false, error.Message));
        },
        error => completed(false, error.Message));
    }

    public void RequestGoldenGoodTableUpdate(Action updated = null)
    {
        if (IsStandalone)
        {
            return;
        }

        PlayerGoldenGoodsRewardTable.Create(BigDB, PlayerDescription.PlayerID, PlayerDescription.AKA, (table, error) =>
        {
            // A failed reload keeps the old table; the callback runs either way.
            if (table != null)
            {
                PlayerGoldenGoodsRewardTable = table;
            }
            if (updated != null)
            {
                updated();
            }
        });
    }

    public void PopGoldenGood(Action<bool, string> completed)
    {
        if (PlayerGoldenGoodsRewardTable == null)
        {
            completed(false, "No golden goods");
            return;
        }

        // Success is having a record key, which is also the message; otherwise the error text is.
        PlayerGoldenGoodsRewardTable.PopReward((dbKey, error) => completed(dbKey != null, dbKey ?? error));
    }

    #endregion

    #region Market and vault

    public void GetMarketStock(Action<DateTime, List<MarketItem>> completed)
    {
        // Stock comes from the config; the date is today's UTC date.
        completed(DateTime.UtcNow.Date, LibraryConfig.MarketItemMgr.MarketItems);
    }

    public void BuyItem(string marketKey, Action<bool, string> completed)
    {
        MarketItem item = LibraryConfig.MarketItemMgr.MarketItems.Find(i => i.Key == marketKey);
        if (item == null)
        {
            completed(false, "That item is not for sale.");
            return;
        }

        // Buy infos are generated from the world-object descriptions and bought through Buy.
        Buy(item.GenerateBuyInfos(LibraryConfig.WODescMgr), completed);
    }

    // A free trial: the item's contents, not fully owned, until the market item's trial ends.
    public void TryItem(string marketKey, Action<bool, string> completed)
    {
        MarketItem item = LibraryConfig.MarketItemMgr.MarketItems.Find(i => i.Key == marketKey);
        // Only items marked free can be tried.
        if (item == null || !item.IsFree)
        {
            completed(false, "That item cannot be tried.");
            return;
        }

        List<BuyItemInfo> infos = item.GenerateBuyInfos(LibraryConfig.WODescMgr);
        // Each part of the item is marked not fully owned and given the market item's end date.
        foreach (BuyItemInfo info in infos)
        {
            info.Set("IsFullyOwned", false);
            info.Set("ExpirationDate", item.Expires);
        }
        Buy(infos, completed);
    }

    public void UnwrapBooster(string boosterKey, Action<bool, string, string[]> completed)
    {
        BoosterDesc boosterDesc = LibraryConfig.BoosterDescMgr.LookupBoosterDesc(boosterKey);
        // In Standalone there is no vault, so no booster is found and the call fails.
        VaultItem booster = IsStandalone ? null : Client.PayVault.First(boosterKey);
        if (boosterDesc == null || booster == null)
        {
            completed(false, "There is no " + boosterKey + " to open.", null);
            return;
        }

        // The service draws the booster's blueprints (BoosterDesc.UnwrapBooster) as it consumes it: the items the vault
        // holds after the consume and not before.
        List<VaultItem> held = new List<VaultItem>(Client.PayVault.Items);
        Client.PayVault.Consume(new[] { booster }, () =>
        {
            // Items whose ids were not held before the consume are the drawn ones; their keys are
            // returned once the player description has reloaded.
            List<VaultItem> drawn = new List<VaultItem>(Client.PayVault.Items).FindAll(item => !held.Exists(h => h.Id == item.Id));
            UpdatePlayerDescription((success, error) => completed(success, error, drawn.ConvertAll(item => item.ItemKey).ToArray()));
        },
        error => completed(false, error.Message, null));
    }

    public void PurchaseInventorySlot(string princeID, Action<bool, string> completed)
    {
        if (IsStandalone)
        {
            completed(false, "Crowns cannot be spent in Standalone mode.");
            return;
        }

        // The price is the one the player description holds; the debit's reason names the prince.
        Client.PayVault.Debit((uint)PlayerDescription.NextPrinceInventorySlotCost, "InventorySlot_" + princeID, () =>
        {
            AddPrinceInventorySlot(princeID, (success, error) =>
            {
                // The player is refreshed whether or not the slot was added.
                RefreshPlayerDescription();
                completed(success, error);
            });
        },
        error => completed(false, "You don't have enough crowns."));
    }

    // The prince's stored description gets the slot (optimistically, again when it was changed meanwhile).
    private void AddPrinceInventorySlot(string princeID, Action<bool, string> completed)
    {
        BigDB.Load(PrinceTable, princeID, princeObj =>
        {
            new PrinceDescription(princeObj).AddSlots(1);
            princeObj.Save(true, () => completed(true, string.Empty), error =>
            {
                // Stale data repeats the load and the change; other errors end the call.
                if (error.ErrorCode == ErrorCode.StaleData)
                {
                    AddPrinceInventorySlot(princeID, completed);
                }
                else
                {
                    completed(false, error.Message);
                }
            });
        },
        error => completed(false, error.Message));
    }

    // Crowns are bought with money through the payment provider, which answers with the page to pay on.
    public void PurchaseGems(int numGems, Action<bool, string> completed)
    {
        if (IsStandalone)
        {
            completed(false, "Crowns cannot be bought in Standalone mode.");
            return;
        }

        Dictionary<string, string> arguments = new Dictionary<string, string>();
        // The coin amount and currency are the arguments the payment provider is asked with.
        arguments["coinamount"] = numGems.ToString();
        arguments["currency"] = "USD";
        Client.PayVault.GetBuyCoinsInfo("paypal", arguments, info =>
        {
            string url;
            // Success means the answer holds a "paypalurl" entry, which is then passed on as the
            // message.
            completed(info.TryGetValue("paypalurl", out url), url ?? "The payment could not be started.");
        },
        error => completed(false, error.Message));
    }

    public void ClearExpiredItems(Action<bool, string> completed)
    {
        // The expired items are taken before the local list is cleared, and only vault items whose
        // ids match them are consumed.
        List<InventoryItem> expired = PlayerDescription.ExpiredInventory;
        PlayerDescription.ClearExpiredItems();
        if (IsStandalone || expired.Count == 0)
        {
            completed(true, string.Empty);
            return;
        }

        VaultItem[] items = Array.FindAll(Client.PayVault.Items, item => expired.Exists(e => e.PayVaultID == item.Id));
        Client.PayVault.Consume(items, () => completed(true, string.Empty), error => completed(false, error.Message));
    }

    // Items from the vault go into the prince's world stock, and ones taken out go back; the game's server
    // picks the change up when the client asks it to update the prince's resources.
    public void RequestInventoryChange(string princeID, List<InventoryItem> adds, List<string> deletes, Action<bool, string> completed)
    {
        // In Standalone only the local prince changes.
        PrinceDescription prince = PlayerDescription.GetPrinceDescriptionByID(princeID);
        if (IsStandalone)
        {
            ChangeResources(prince.ResourcesInGame, adds, deletes);
            completed(true, string.Empty);
            return;
        }

        BigDB.Load(PrinceTable, princeID, princeObj =>
        {
            // A missing array is treated as an empty one.
            List<string> inGame = new List<string>();
            DatabaseArray resources = princeObj.GetArray("ResourcesInGame");
            for (int i = 0; resources != null && i < resources.Count; i++)
            {
                inGame.Add(resources.GetString(i));
            }
            ChangeResources(inGame, adds, deletes);

            DatabaseArray newResources = new DatabaseArray();
            inGame.ForEach(key => newResources.Add(key));
            princeObj.Set("ResourcesInGame", newResources);
            princeObj.Save(true, () =>
            {
                // The local copy changes only after the record has been saved.
                prince.ResourcesInGame.Clear();
                prince.ResourcesInGame.AddRange(inGame);
                completed(true, string.Empty);
            },
            error =>
            {
                if (error.ErrorCode == ErrorCode.StaleData)
                {
                    // Stale data reruns the whole request on freshly loaded data.
                    RequestInventoryChange(princeID, adds, deletes, completed);
                }
                else
                {
                    completed(false, error.Message);
                }
            });
        },
        error => completed(false, error.Message));
    }

    private static void ChangeResources(List<string> inGame, List<InventoryItem> adds, List<string> deletes)
    {
        // Deletes come first, then adds without duplicates: ["a","b"] with deletes ["b"] and adds
        // [b, c] gives ["a","b","c"].
        inGame.RemoveAll(deletes.Contains);
        foreach (InventoryItem add in adds)
        {
            if (!inGame.Contains(add.Key))
            {
                inGame.Add(add.Key);
            }
        }
    }

    // Sold items leave the vault and golden goods; their resale value is credited by the service, never here.
    public void RequestInventorySell(string princeID, List<InventoryItem> items, List<string> goldenGoods, Action<bool, string> completed)
    {
        if (IsStandalone)
        {
            completed(false, "Nothing can be sold in Standalone mode.");
            return;
        }

        VaultItem[] vaultItems = Array.FindAll(Client.PayVault.Items, item => items.Exists(i => i.PayVaultID == item.Id));
        Client.PayVault.Consume(vaultItems, () =>
        {
            // Golden goods are consumed only after the vault items are gone, and the player is
            // refreshed whatever the result.
            PlayerGoldenGoodsRewardTable.ConsumeRewards(goldenGoods, (success, error) =>
            {
                RefreshPlayerDescription();
                completed(success, error);
            });
        },
        error => completed(false, error.Message));
    }

    public void UpgradeRecipe(string princeID, string goodKey, string goodSubKey, int newLevel, Action<bool, string, PrinceRecipeLevelInfoEntry> completed)
    {
        GoodDesc goodDesc = LibraryConfig.GoodDescMgr.GetGoodDesc(goodKey, goodSubKey);
        if (goodDesc == null)
        {
            completed(false, "No such recipe", null);
            return;
        }

        // A target equal to the good's current level takes the major upgrade, and any other target
        // takes the minor one.
        GoodUpgradeDesc upgradeDesc = goodDesc.Level == newLevel ? goodDesc.MajorUpgradeDesc : goodDesc.MinorUpgradeDesc;
        if (IsStandalone)
        {
            // Standalone succeeds without consuming anything.
            completed(true, string.Empty, new PrinceRecipeLevelInfoEntry(goodKey, goodSubKey, newLevel));
            return;
        }

        // Either gather gives null when the player lacks what the upgrade needs, and nothing is
        // consumed in that case.
        List<string> goldenGoods = PlayerGoldenGoodsRewardTable.GatherRewards(upgradeDesc.GetGoodsRequired());
        List<string> plans = PlayerDescription.GatherItems(upgradeDesc.GetPlansRequired());
        if (goldenGoods == null || plans == null)
        {
            completed(false, "Not enough goods or plans for this upgrade", null);
            return;
        }

        // Plans are matched by vault item id; the order is plans, then golden goods, then the
        // prince's record.
        VaultItem[] planItems = Array.FindAll(Client.PayVault.Items, item => plans.Contains(item.Id));
        Client.PayVault.Consume(planItems, () =>
        {
            PlayerGoldenGoodsRewardTable.ConsumeRewards(goldenGoods, (consumed, consumeError) =>
            {
                if (!consumed)
                {
                    completed(false, consumeError, null);
                    return;
                }

                PrinceDescription.UpgradeGoodDescForPrince(BigDB, princeID, goodKey, goodSubKey, newLevel, upgradeDesc, (success, error) =>
                {
                    RefreshPlayerDescription();
                    completed(success, error, success ? new PrinceRecipeLevelInfoEntry(goodKey, goodSubKey, newLevel) : null);
                });
            });
        },
        error => completed(false, error.Message, null));
    }

    private void Buy(List<BuyItemInfo> infos, Action<bool, string> completed)
    {
        if (IsStandalone)
        {
            completed(false, "Nothing can be bought in Standalone mode.");
            return;
        }

        // Bought with the vault's coins (crowns); on success the player description is reloaded.
        Client.PayVault.Buy(true, infos.ToArray(), () =>
        {
            UpdatePlayerDescription(completed);
        },
        error => completed(false, error.ErrorCode == ErrorCode.NotEnoughCoins ? "You don't have enough crowns." : error.Message));
    }

    #endregion

    #region Map editing

    public void ConnectToEditLobby(Action<bool> completed)
    {
        // Only an online, loaded player with editor rights may edit.
        completed(!IsStandalone && Client != null && PlayerDescription != null && PlayerDescription.IsEditor);
    }

    public void AddOnMapDescEditAckReceivedEvent(Action<string> handler)
    {
        OnMapDescEditAckReceived += handler;
    }

    public void AddOnNewMapDescEntriesReceivedEvent(Action<MapDescListingEntry[]> handler)
    {
        OnNewMapDescEntriesReceived += handler;
    }

    public void RequestAllMapDescEntries()
    {
        // Lists at most 1000 active maps.
        BigDB.LoadRange(MapDescTable, "Active", new object[] { true }, null, null, 1000, mapObjs =>
        {
            List<MapDescListingEntry> entries = new List<MapDescListingEntry>();
            foreach (DatabaseObject mapObj in mapObjs)
            {
                // Each entry is built by writing the map's full save plus its live and test
                // promote ticks, then reading those bytes back as a listing entry.
                ByteSerializer serializer = new ByteSerializer { SaveVersion = SaveVersion.Latest };
                new MapDesc(mapObj).Save(serializer, Config.SaveType.Full);
                serializer.Add(PromoteTime(mapObj, "LastLivePromote").Ticks);
                serializer.Add(PromoteTime(mapObj, "LastTestPromote").Ticks);

                ByteSerializer reader = new ByteSerializer(serializer.GetBytes(false), false) { SaveVersion = SaveVersion.Latest };
                entries.Add(new MapDescListingEntry(reader));
            }
            if (OnNewMapDescEntriesReceived != null)
            {
                // Nothing is sent when no listener has been added.
                OnNewMapDescEntriesReceived(entries.ToArray());
            }
        },
        error => Ack("Map list failed: " + error.Message));
    }

    public void SendMapDescCommit(MapDesc mapDesc)
    {
        BigDB.LoadOrCreate(MapDescTable, mapDesc.Key, mapObj =>
        {
            // A commit is a new save of the map: the promoted modes no longer have its latest.
            mapDesc.UpdateLastSaveTime();
            mapDesc.SaveToDB(mapObj);
            // Saved without an optimistic lock, so the last commit overwrites any other.
            mapObj.Save(false, () =>
            {
                Ack("Committed " + mapDesc.Key);
                RequestAllMapDescEntries();
            },
            error => Ack("Commit of " + mapDesc.Key + " failed: " + error.Message));
        },
        error => Ack("Commit of " + mapDesc.Key + " failed: " + error.Message));
    }

    public void SendMapDescCopyRequest(string fromKey, string toKey)
    {
        BigDB.Load(MapDescTable, fromKey, fromObj =>
        {
            BigDB.LoadOrCreate(MapDescTable, toKey, toObj =>
            {
                new MapDesc(fromObj).SaveToDB(toObj);
                // The copy keeps the source's contents but takes the new key.
                toObj.Set("Key", toKey);
                toObj.Save(false, () =>
                {
                    Ack("Copied " + fromKey + " to " + toKey);
                    RequestAllMapDescEntries();
                },
                error => Ack("Copy failed: " + error.Message));
            },
            error => Ack("Copy failed: " + error.Message));
        },
        error => Ack("Copy failed: " + error.Message));
    }

    public void SendMapPromoteToTest(MapDesc mapDesc)
    {
        PromoteMapDesc(mapDesc, "Test");
    }

    public void SendMapPromoteToLive(MapDesc mapDesc)
    {
        PromoteMapDesc(mapDesc, "Live");
    }

    public void RequestMapDescPromoteHistory(string mapKey, Action<MapDescPromoteHistoryEntry[]> completed)
    {
        BigDB.LoadRange(PromoteHistoryTable, "MapKey", new object[] { mapKey }, null, null, 1000, historyObjs =>
        {
            List<MapDescPromoteHistoryEntry> entries = new List<MapDescPromoteHistoryEntry>();
            foreach (DatabaseObject historyObj in historyObjs)
            {
                entries.Add(new MapDescPromoteHistoryEntry(historyObj.Key, historyObj.GetDateTime("PromoteTime"), historyObj.GetString("PromotedBy"),
                                                           historyObj.GetString("PromoteMode"), historyObj.GetString("PromoteReason")));
            }
            // Newest promote first; a failed load gives an empty list.
            entries.Sort((a, b) => b.PromoteTime.CompareTo(a.PromoteTime));
            completed(entries.ToArray());
        },
        error => completed(new MapDescPromoteHistoryEntry[0]));
    }

    // The map as it was promoted becomes the map being edited.
    public void MapDescEditPromoteHistoryFetchReq(MapDescPromoteHistoryEntry entry)
    {
        BigDB.Load(PromoteHistoryTable, entry.DbKey, historyObj =>
        {
            // Committing the snapshot makes it the latest save, with a new save time.
            MapDesc promoted = new MapDesc(historyObj.GetObject("MapDesc"));
            SendMapDescCommit(promoted);
        },
        error => Ack("Fetch failed: " + error.Message));
    }

    public void GetMapDescBinary(string mapKey, Action<Serializer> completed)
    {
        BigDB.Load(MapDescTable, mapKey, mapObj =>
        {
            // Null when the map or its binary is missing, and on a load error.
            if (mapObj == null || !mapObj.Contains("Binary"))
            {
                completed(null);
                return;
            }
            // Returned already positioned for reading.
            ByteSerializer serializer = new ByteSerializer(mapObj.GetBytes("Binary"), false);
            serializer.BeginRead();
            completed(serializer);
        },
        error => completed(null));
    }

    private void PromoteMapDesc(MapDesc mapDesc, string mode)
    {
        BigDB.LoadOrCreate(MapDescTable, mapDesc.Key, mapObj =>
        {
            DateTime now = DateTime.UtcNow;
            // The history key adds the current ticks, so repeated promotes of one map get separate
            // records.
            BigDB.LoadOrCreate(PromoteHistoryTable, mapDesc.Key + "_" + now.Ticks, historyObj =>
            {
                SetPromoted(mapDesc, mode, PlayerDescription.DisplayName, now, mapObj, historyObj);
                // The map is saved first and its history entry after it; each step reports its own
                // failure.
                mapObj.Save(false, () =>
                {
                    historyObj.Save(false, () =>
                    {
                        Ack("Promoted " + mapDesc.Key + " to " + mode);
                        RequestAllMapDescEntries();
                    },
                    error => Ack("Promote history failed: " + error.Message));
                },
                error => Ack("Promote of " + mapDesc.Key + " failed: " + error.Message));
            },
            error => Ack("Promote history failed: " + error.Message));
        },
        error => Ack("Promote of " + mapDesc.Key + " failed: " + error.Message));
    }

    // A promote's records, as the menu and an edit world's server (the in-world editor) make them: the map, with the time
    // of its save that the mode now has; its history entry, with the map as promoted and its saved world (a new world of
    // the map's key is made from the map last promoted to live).
    public static void SetPromoted(MapDesc mapDesc, string mode, string promotedBy, DateTime now, DatabaseObject mapObj, DatabaseObject historyObj)
    {
        mapDesc.SaveToDB(mapObj);
        // The promote holds the map as last saved: the map list shows it as latest while nothing is saved after it.
        mapObj.Set("Last" + mode + "Promote", mapDesc.LastSaveTime);
        // The snapshot is a separate object, so later changes to the map record leave the history
        // as it was.
        DatabaseObject snapshot = new DatabaseObject();
        mapDesc.SaveToDB(snapshot);
        historyObj.Set("MapKey", mapDesc.Key);
        historyObj.Set("PromoteTime", now);
        historyObj.Set("PromotedBy", promotedBy);
        historyObj.Set("PromoteMode", mode);
        historyObj.Set("PromoteReason", string.Empty);
        historyObj.Set("MapDesc", snapshot);
        // The map's saved binary, when there is one, is copied with the history.
        if (mapObj.Contains("Binary"))
        {
            historyObj.Set("Binary", mapObj.GetBytes("Binary"));
        }
    }

    private static DateTime PromoteTime(DatabaseObject mapObj, string name)
    {
        // A map never promoted to the mode reads as DateTime.MinValue, whose ticks are 0 in the
        // listing.
        return mapObj.Contains(name) ? mapObj.GetDateTime(name) : DateTime.MinValue;
    }

    private void Ack(string ack)
    {
        // Acks are lost when no listener has been added.
        if (OnMapDescEditAckReceived != null)
        {
            OnMapDescEditAckReceived(ack);
        }
    }

    #endregion

    #region Error logging

    public void LogErrorOnServer(string error, string details, string stackTrace, Dictionary<string, string> extraData = null, List<string> extraLog = null)
    {
        // Nothing is logged in Standalone or before a client exists.
        if (IsStandalone || Client == null)
        {
            return;
        }

        // The caller's dictionary is copied, not changed.
        Dictionary<string, string> data = extraData == null ? new Dictionary<string, string>() : new Dictionary<string, string>(extraData);
        if (PlayerDescription != null)
        {
            data["PlayerID"] = PlayerDescription.PlayerID;
        }
        if (extraLog != null)
        {
            for (int i = 0; i < extraLog.Count; i++)
            {
                // For example, two log lines become "Log_0" and "Log_1"; these and "PlayerID"
                // overwrite same-named keys from extraData.
                data["Log_" + i] = extraLog[i];
            }
        }
        Client.ErrorLog.WriteError(error, details, stackTrace, data);
    }

    #endregion
}
