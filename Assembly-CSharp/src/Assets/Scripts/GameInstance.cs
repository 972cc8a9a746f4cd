/*
 * Runs one game session as a Unity component. It takes a Game with a server connection (a playing
 * prince or an observer) or a tutorial bundle, picks the matching GameProcessing variant and
 * resolves the local player. Each frame it drains server messages, shows the intro once the game
 * is synced, and then feeds player events and game processing. IsReady, HasBeenSynced and
 * IntroCompleted gate these steps in that order, so one of the Setup methods must run before
 * Update does any work. Every exit path destroys this object and hands control back to the global
 * connection and window managers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Permissions;
using JetBrains.Annotations;
using LanleVo.Simulation;
using PlayerIOClient;
using UnityEngine;

public class GameInstance : MonoBehaviour
{
  /// <summary>
  /// Used for "-gold" bubbles when placing and for placement-failure messages.
  /// </summary>
  [UsedImplicitlyAttribute]
  public UnityEngine.Color PlaceResourceColor = new UnityEngine.Color( 243f, 95f, 3f );

  /// <summary>
  /// Used for "+gold" bubbles when a resource is picked up.
  /// </summary>
  [UsedImplicitlyAttribute]
  public UnityEngine.Color PickupResourceColor = new UnityEngine.Color( 230f, 214f, 67f );

  /// <summary>
  /// Instantiated at most once, by SetupTutorialMgr, and parented under this object.
  /// </summary>
  [UsedImplicitlyAttribute]
  public GameObject TutorialMgrPrefab;

  [UsedImplicitlyAttribute]
  public ClientProcessing ClientProcessing;

  [UsedImplicitlyAttribute]
  public MasterRenderMgr MasterRenderMgr;

  [UsedImplicitlyAttribute]
  public BubbleTextMgr BubbleTextMgr;

  [UsedImplicitlyAttribute]
  public HintMgr HintMgr;

  [UsedImplicitlyAttribute]
  public GameCamera MainGameCamera;

  [UsedImplicitlyAttribute]
  public GameInputMgr GameInputMgr;

  [UsedImplicitlyAttribute]
  public NavPointerMgr NavPointerMgr;

  [UsedImplicitlyAttribute]
  public CameraController CameraController;

  [UsedImplicitlyAttribute]
  public WOPrefabMgr WOPrefabMgr;

  [UsedImplicitlyAttribute]
  public TextAsset ConfigBinary;

  [UsedImplicitlyAttribute]
  public GameObject HintPromptPrefab;

  /// <summary>
  /// Player index the observer view switches to when the game is first shown. SetupObserver sets it
  /// to 1 when the text does not parse and to 0 when no players are active.
  /// </summary>
  private int _startObservingPlayer;

  /// <summary>
  /// Optional observer camera target; when null, the camera focuses on the observed player instead.
  /// </summary>
  private WorldLoc _startObservingLoc;

  /// <summary>
  /// Empty for observers, because SetupForConnection receives a null description. It drives the
  /// PrinceDescription lookup and the prince-matching callbacks.
  /// </summary>
  private string _princeID;

  /// <summary>
  /// Filled lazily by the LocalPlayer getter, or assigned directly by SwitchPlayer and
  /// SetupForTutorial.
  /// </summary>
  private Player _localPlayer;

  /// <summary>
  /// Latches after the "No one left" popup so that the per-frame check shows it at most once.
  /// </summary>
  private bool _handlingMentorWithNoMentees;

  /// <summary>
  /// Makes ShowGameWhenReady do its work once; ResetIntroCompleted clears it so the intro can run
  /// again.
  /// </summary>
  private bool _hasGameBeenShown;

  /// <summary>
  /// Ensures the online-status handlers are attached to the players only once.
  /// </summary>
  private bool _onPlayerOnlineEventSet;

  public GameInstanceMessageHandler GameInstanceMessageHandler { get; private set; }
  public Game Game { get; private set; }
  public bool IsTutorial { get; private set; }
  public bool IsReady { get; private set; }
  public bool IsObserver { get; private set; }
  public bool NewJoin { get; private set; }

  /// <summary>
  /// Looked up again on every access rather than cached, so it reflects the current global player
  /// description, or null if that description is missing.
  /// </summary>
  public PrinceDescription PrinceDescription
  {
    get
    {
      if (Globals.ConnectionMgr == null || Globals.ConnectionMgr.PlayerDescription == null)
      {
        return null;
      }

      return Globals.ConnectionMgr.PlayerDescription.GetPrinceDescriptionByID( _princeID );
    }
  }

  /// <summary>
  /// Observers never report unread chat.
  /// </summary>
  public bool HasChatToRead()
  {
    if (IsObserver)
    {
      return false;
    }

    if (LocalPlayer == null)
    {
      return false;
    }

    return LocalPlayer.HasUnseenChat;
  }

  /// <summary>
  /// Set from outside through SetHasBeenSynced once server state arrives; tutorials set it right
  /// away because they have no server.
  /// </summary>
  public bool HasBeenSynced { get; private set; }
  public bool IntroCompleted { get; private set; }
  /// <summary>
  /// The dialog ShowDialogs is currently displaying; it is reset to null after the last one
  /// finishes.
  /// </summary>
  public DialogDesc CurrIntroDialog { get; private set; }

  public void SetHasBeenSynced()
  {
    HasBeenSynced = true;
  }

  public TutorialMgr ActiveTutorialMgr { get; private set; }
  public WorldPromptMgr WorldPromptMgr { get; private set; }
  public GameProcessingClientBase GameProcessing { get; private set; }
  /// <summary>
  /// Valid only after a Setup method has assigned GameProcessing.
  /// </summary>
  public PlayerActionQueueMgr PlayerActionQueueMgr { get { return GameProcessing.PlayerActionQueueMgr; } }
  public Connection Connection { get; private set; }

  /// <summary>
  /// Called every frame. It only acts for a mentor in a game still running. It scans the other
  /// players, skipping other mentors, for an active human. For example, with players [local mentor,
  /// second mentor, inactive human], nothing is found and the popup is shown.
  /// </summary>
  private void CheckIfMentorStillHasActivePlayersToMentor()
  {
    if (_handlingMentorWithNoMentees)
    {
      return;
    }

    if (_localPlayer == null)
    {
      return;
    }

    if (_localPlayer.IsMentor == false)
    {
      return;
    }

    if (Game.GameIsOver)
    {
      return;
    }

    bool stillHasActiveHumanNonMentors = false;
    foreach (Player player in Game.Players)
    {
      if (player == _localPlayer)
      {
        continue;
      }
      if (player.IsMentor)
      {
        continue;
      }
      if (player.IsActiveHuman)
      {
        stillHasActiveHumanNonMentors = true;
        break;
      }
    }

    if (stillHasActiveHumanNonMentors == false)
    {
      // Set before the popup is queued so that the next frame's call returns early.
      _handlingMentorWithNoMentees = true;
      PopupManager.ShowMessageBox( "No one left to Mentor!", "All your players have left the game. Feel free to abandon the game.", () =>
      {
      }, PopupPriority.Normal, "ok" );
    }
  }

  /// <summary>
  /// Clearing both flags makes the next Update rerun ShowGameWhenReady and the intro.
  /// </summary>
  public void ResetIntroCompleted()
  {
    IntroCompleted = false;
    _hasGameBeenShown = false;
  }

  public void KillConnection()
  {
    GameInstanceMessageHandler.KillConnection();

    if (Connection != null)
    {
      Connection.Disconnect();
      Connection = null;
    }
  }

  /// <summary>
  /// A no-op outside tutorial, observer or edit mode. An index past the end falls back to the first
  /// human player: with 4 players and index 7, FindIndex returns the first IsHuman slot, or the
  /// method returns if there is none. Outside edit mode, non-observers may only switch to humans.
  /// </summary>
  public void SwitchPlayer( int index, bool focusCamera = true )
  {
    if (Game.IsTutorial == false && IsObserver == false && Game.IsEditMode == false)
    {
      return;
    }

    if (index >= Game.Players.Length)
    {
      index = Array.FindIndex( Game.Players, 0, ( player1 ) => player1.IsHuman == true );
      if (index < 0)
      {
        return;
      }
    }

    Player player = Game.GetPlayerByIndex( index );
    if (player == null)
    {
      return;
    }

    if (Game.IsEditMode == false && player.IsHuman == false && IsObserver == false)
    {
      return;
    }

    // Assigning the field directly means the tracking handlers added by the LocalPlayer getter are
    // not registered here.
    _localPlayer = player;
    if (string.IsNullOrEmpty( _localPlayer.PrinceID ))
    {
      // Gives unclaimed slots a placeholder ID so prince lookups work; index 2 becomes
      // "TutorialPrince2".
      _localPlayer.PrinceID = "TutorialPrince" + index;
    }

    if (focusCamera == true)
    {
      CameraController.FocusOnPlayer( Game, _localPlayer, true );
    }
  }

  /// <summary>
  /// Registered on the local player; it shows the failure reason at the spot and plays the
  /// "Negative" sound.
  /// </summary>
  private void TrackPlacementFailed( WorldLoc loc, string reason )
  {
    BubbleTextMgr.Add( loc, reason, PlaceResourceColor );
    AudioController.Play( "Negative" );
  }

  /// <summary>
  /// Shows the gold spent, e.g. a modified cost of 25 becomes "-25". Nothing is shown for zero or
  /// negative gold, or when editor overrides hide gold.
  /// </summary>
  private void TrackResourcePlaced( TerrainObject to, WorldLoc loc, WODesc desc, CurrencySet cost, int amt )
  {
    if (cost != null)
    {
      int goldCost = cost.GetGoldModified( LocalPlayer.PlayerIndex );
      if (goldCost > 0 )
      {
        if (Game.EditorGameOverrides == null || Game.EditorGameOverrides.ShowGold == true)
        {
          BubbleTextMgr.Add( loc, "-" + goldCost, PlaceResourceColor );
        }
      }
    }
  }

  /// <summary>
  /// Mirrors TrackResourcePlaced, but shows a "+N" bubble in the pickup color.
  /// </summary>
  private void TrackResourcePickedUp( TerrainObject to, WorldLoc loc, WODesc desc, CurrencySet cost, int amt )
  {
    if (cost != null)
    {
      int goldCost = cost.GetGoldModified( LocalPlayer.PlayerIndex );
      if (goldCost > 0)
      {
        if (Game.EditorGameOverrides == null || Game.EditorGameOverrides.ShowGold == true)
        {
          BubbleTextMgr.Add( loc, "+" + goldCost, PickupResourceColor );
        }
      }
    }
  }

  /// <summary>
  /// The assert lets observers have no connection; in that case the request is dropped without a
  /// send. copyToMessage decides whether the filled message is worth sending, and both outcomes are
  /// logged.
  /// </summary>
  public void SendServerRequest( ServerRequestSend serverReq )
  {
    Assert.Test(Connection != null || IsObserver == true);

    if (Connection == null)
    {
      return;
    }

    Message message = PlayerIOClient.Message.Create( serverReq.type );
    if( serverReq.copyToMessage( message ) )
    {
      Connection.Send( message );
      Log.LogInfo( LogCategory.ServerMessaging, "Server Req Sent: {0}", message.Type );
    }
    else
    {
      Log.LogInfo( LogCategory.ServerMessaging, "Server Req Not Sent: {0}", message.Type );
    }
  }

  /// <summary>
  /// Asks the connection manager to rejoin the same game as the same prince; the completion
  /// callback does nothing here.
  /// </summary>
  public void RestartGameInstance( NavPanelTabSelection navPanelTabSelection )
  {
    Assert.Test( LocalPlayer != null, "LocalPlayer != null" );
    Globals.ConnectionMgr.ShowWaiting();
    Globals.ConnectionMgr.SetupGameServer( Game.GameDescription.GameID, LocalPlayer.PrinceID, navPanelTabSelection, ( a, b, c ) => { } );
  }

  /// <summary>
  /// Moves a finished player to the next required map if there is one, otherwise to the main menu.
  /// A next map is only considered in Live map-description mode. FindGames must return exactly one
  /// game; any other count falls back to the menu.
  /// </summary>
  public void LaunchNextRequiredOrReturnToMainMenu()
  {
    ConnectionMgr connectionMgr = Globals.ConnectionMgr;
    bool hasNextRequired = Game.Config.MapDescMgr.HasRequiredMap( Game.Config, PrinceDescription, connectionMgr.GetPopSeg(), Game.MapDesc.Key );
    if( Globals.ConnectionMgr.MapDescMode != MapDescMode.Live )
    {
      hasNextRequired = false;
    }

    if( hasNextRequired == false )
    {
      Destroy( gameObject );
      connectionMgr.ReturnToTopMenu();
      Globals.WindowMgr.SetMainWindow( "MainMenu" );
    }
    else
    {
      connectionMgr.ShowWaiting();
      connectionMgr.FindGames(PrinceDescription, (GameDescription[] gameDescription,  string error) =>
      {
        if (gameDescription == null || gameDescription.Length != 1)
        {
          Destroy( gameObject );
          connectionMgr.ReturnToTopMenu();
          Globals.WindowMgr.SetMainWindow( "MainMenu" );
        }
        else
        {
          // Captured before this object is destroyed, for the inventory request made once the new
          // connection exists.
          string princeID = PrinceDescription.PrinceID;
          Destroy( gameObject );
          connectionMgr.HideWaiting();
          Globals.WindowMgr.ClearAllInstances();
          connectionMgr.ShowWaiting();
          connectionMgr.LaunchGame( PrinceDescription, gameDescription[ 0 ].GameID, ( connection, result, failReason ) =>
          {
            if( connection == null )
            {
              switch( result )
              {
                // For these join failures the whole lookup runs again; other failures leave the
                // waiting state as it is.
                case JoinGameResult.GameIsFull:
                case JoinGameResult.GameIsOver:
                case JoinGameResult.AssignPlayerFailed:
                case JoinGameResult.MapCreationFailed:
                {
                  LaunchNextRequiredOrReturnToMainMenu();
                }
                break;
                default:
                break;
              }
            }
            else
            {
              // Sent only when the new game connected; it carries empty item and key lists.
              connectionMgr.RequestInventoryChange(princeID, new List<InventoryItem>(), new List<string>(), (a, b) => {});
            }
          });
        }
      });
    }
  }

  /// <summary>
  /// Ignores other princes leaving. After the server confirms, it moves on only if the game is
  /// already over.
  /// </summary>
  private void OnGameLeft( string princeID )
  {
    if (LocalPlayer != null && princeID == LocalPlayer.PrinceID)
    {
      ConnectionMgr connectionMgr = Globals.ConnectionMgr;
      connectionMgr.LeaveGame(princeID, ( success, msg ) =>
      {
        if (success == false)
        {
          return;
        }


        if (Game.GameIsOver == true)
        {
          LaunchNextRequiredOrReturnToMainMenu();
        }
      });
    }
  }

  /// <summary>
  /// Destroys whichever instance is global, which may be this one, and then returns to the main
  /// menu.
  /// </summary>
  private void OnPrinceKicked( string princeID )
  {
    if (LocalPlayer != null && princeID == LocalPlayer.PrinceID)
    {
      Globals.ConnectionMgr.HideWaiting();
      if (Globals.GameInstance != null)
      {
        Destroy( Globals.GameInstance.gameObject );
      }
      Globals.ConnectionMgr.ReturnToTopMenu();
      Globals.WindowMgr.SetMainWindow( "MainMenu" );
    }
  }

  /// <summary>
  /// Entering test mode replays the intro; leaving it changes nothing.
  /// </summary>
  private void OnMapTestToggled( bool testing )
  {
    if (testing)
    {
      ResetIntroCompleted();
    }
  }

  // The editor's Regen made the map's world anew on the server: the game is joined again for it.
  private void OnMapEditRequested( string playerDisplayName, string request )
  {
    // Any other request text is ignored.
    if (request == "regen")
    {
      RestartGameInstance( NavPanelTabSelection.None );
    }
  }

  /// <summary>
  /// The steps run in a fixed order. Identity and Game are set before the callbacks that read them,
  /// and processing is chosen and readied before the local player is resolved. Globals.GameInstance
  /// is published next, and IsReady is set last so Update only starts on a fully built instance. A
  /// null prince description makes this an observer session.
  /// </summary>
  public void SetupForConnection( GameInstanceMessageHandler gameInstanceMessageHandler, Connection connection, PrinceDescription princeDescription, Game game, bool winState = false, bool newJoin = false )
  {
    Assert.Test(IsTutorial == false);

    SMRPlayerAction.ResetGameID();

    GameInstanceMessageHandler = gameInstanceMessageHandler;

    IsTutorial = false;
    NewJoin = newJoin;
    Connection = connection;
    if (princeDescription == null)
    {
      _princeID = string.Empty;
    }
    else
    {
      _princeID = princeDescription.PrinceID;
    }

    Game = game;

    KontagentApi.Instance.SetGameID( Game.GameDescription.GameID );

    // Analytics only fire for a fresh join, and "tutorial" here means the map is a required map.
    if ( NewJoin == true )
    {
      bool isTutorial = Game.Config.MapDescMgr.IsRequiredMap( null, Game.GameDescription.MapShortDesc.Key );
      KontagentApi.Instance.TrackCustomEvent( "map_start", new KontagentApi.CustomEventParams() {subtype1 = "map", subtype2 = isTutorial == true  ? "tutorial" : "normal", subtype3 = Game.GameDescription.MapShortDesc.Key}, string.Empty );
      KontagentApi.Instance.TrackCustomEvent( "map_start_new_uncle_goals", new KontagentApi.CustomEventParams() {subtype1 = "map", subtype2 = isTutorial == true  ? "tutorial" : "normal", subtype3 = Game.GameDescription.MapShortDesc.Key}, string.Empty );
    }

    Game.AddOnGameLeftHandler( OnGameLeft );
    Game.AddOnPrinceKickedHandler( OnPrinceKicked );
    Game.AddMapTestToggled( OnMapTestToggled );
    Game.AddMapEditRequestedEvent( OnMapEditRequested );

    // Adds the prince's in-game resources only to the local prince's player, through a live
    // PrinceDescription lookup.
    Game.AddOnFillResourcesFromPrinceDesc( ( player, resources ) =>
    { 
      if (player.PrinceID == _princeID)
      {
        resources.UnionWith(PrinceDescription.ResourcesInGame);
      }
    } );

    // Other princes are always allowed. For the local prince, a missing goods package denies
    // access; otherwise the package decides.
    Game.AddHasAccessToRecipe( ( princeID, goodKey, goodSubKey, goodLevel ) =>
    { 
      // Legacy check for old game versions
      if ((int)Game.GameDescription.Version < 679)
      {
        return true;
      }

      if (princeID == _princeID)
      {
        GoodDescPackage goodDescPackage = Game.Config.GoodDescMgr.LookupGoodsDescPackage( goodKey );
        if (goodDescPackage == null)
        {
          return false;
        }

        return goodDescPackage.HasAccessToRecipe( PrinceDescription, Game.Config, Game, goodSubKey, goodLevel );
      }

      return true;
    } );

    WOPrefabMgr.SetupGameInstance();

    NavPointerMgr.SetupGameInstance();

    if (princeDescription != null)
    {
      // The observer branch below leaves _princeID empty, so LocalPlayer falls through to the
      // search that follows.
      GameProcessing = new GameProcessingClient( this );
    }
    else
    {
      IsObserver = true;
      GameProcessing = new GameProcessingObserver( this );
    }

    GameProcessing.SetReady();

    // When no player matches the prince, it takes the first player with a prince ID without moving
    // the camera, or else player 0 with a focused camera. SwitchPlayer still returns early unless
    // the session is a tutorial, an observer or edit mode.
    if (LocalPlayer == null)
    {
      bool gotPlayer = false;
      foreach( Player player in game.Players )
      {
        if( String.IsNullOrEmpty( player.PrinceID ) == false )
        {
          SwitchPlayer( player.PlayerIndex, false );
          gotPlayer = true;
          break;
        }
      }

      if( gotPlayer == false )
      {
        SwitchPlayer( 0, true );
      }
    }

    Globals.GameInstance = this;

    Globals.AudioMgr.RequestMusic();

    IsReady = true;
  }

  /// <summary>
  /// Must follow an observer SetupForConnection, which the assert checks. Both coordinates must
  /// parse and be non-negative: "12","-3" leaves no location, while "12","3" targets (12,3).
  /// </summary>
  public void SetupObserver( string playerIndex, string xCoord, string yCoord )
  {
    SMRPlayerAction.ResetGameID();

    Assert.Test(IsObserver, "IsObserver setup");

    if (Int32.TryParse(playerIndex, out _startObservingPlayer) == false)
    {
      _startObservingPlayer = 1;
    }

    _startObservingLoc = null;
    int x, y;
    if( Int32.TryParse( xCoord, out x ) == true && Int32.TryParse( yCoord, out y ) == true )
    {
      if( x >= 0 && y >= 0 )
      {
        _startObservingLoc = new WorldLoc( (float)x, (float)y );
      }
    }

    if (Game.GetNumActivePlayers() == 0)
    {
      _startObservingPlayer = 0;
    }
  }

  /// <summary>
  /// Offline setup: there is no connection, and the message handler gets null. HasBeenSynced is set
  /// directly because no server sync will arrive.
  /// </summary>
  public void SetupForTutorial( PrinceDescription princeDesc, Game game, TutorialBundle tutorialBundle, Action<bool> completed )
  {
    SMRPlayerAction.ResetGameID();

    Assert.Test(Connection == null);

    GameInstanceMessageHandler = new GameInstanceMessageHandler( null );
    
    IsTutorial = true;
    Game = game;
    _princeID = princeDesc.PrinceID;
    Globals.GameInstance = this;

    GameProcessing = new GameProcessingTutorial( this );

    // The tutorial's local player is always slot 1, and the tracking handlers are added here
    // because the LocalPlayer getter's lazy path is bypassed.
    _localPlayer = Game.Players[1];
    _localPlayer.AddResourcePlacedHandler( TrackResourcePlaced );
    _localPlayer.AddResourcePickedUpHandler( TrackResourcePickedUp );
    _localPlayer.AddPlacementFailedHandler( TrackPlacementFailed );

    WOPrefabMgr.SetupGameInstance();

    GameProcessing.SetReady();

    SetupTutorialMgr( tutorialBundle );

    SetHasBeenSynced();

    IsReady = true;
  }

  /// <summary>
  /// WorldPromptMgr is built here, before any Setup call, so dialogs can be shown as soon as the
  /// game is.
  /// </summary>
  [UsedImplicitlyAttribute]
  private void Awake()
  {
    Log.LogInfo( LogCategory.Game, "GameInstance started" );
    WorldPromptMgr = new WorldPromptMgr( this, HintPromptPrefab );
  }

  [UsedImplicitlyAttribute]
  private void OnApplicationQuit()
  {
    if( Connection != null )
    {
      Connection.Disconnect();
    }
  }

  public void Disconnect()
  {
    if (Connection != null)
    {
      Connection.Disconnect();
    }
  }

  /// <summary>
  /// The assert allows only one tutorial manager. Parenting it under this object means Unity
  /// destroys it together with the game instance.
  /// </summary>
  private void SetupTutorialMgr( TutorialBundle tutorialBundle )
  {
    Assert.Test( ActiveTutorialMgr == null, "_activeTutorialMgr == null" );

    // Create the tutorial mgr
    GameObject tutorialMgrGameObject = Instantiate( TutorialMgrPrefab ) as GameObject;
    Assert.Test(tutorialMgrGameObject != null);
    ActiveTutorialMgr = tutorialMgrGameObject.GetComponent<TutorialMgr>();
    Assert.Test( ActiveTutorialMgr != null, "_activeTutorialMgr != null" );
    ActiveTutorialMgr.SetTutorialBundle( tutorialBundle );
    tutorialMgrGameObject.name = "TutorialMgr";
    tutorialMgrGameObject.transform.parent = transform;
  }

  /// <summary>
  /// Resolves the player once through the prince ID and registers the three tracking handlers at
  /// that moment. Later calls return the cached field, so the handlers are not added twice. A null
  /// result is not cached, so the lookup is retried on each access.
  /// </summary>
  public Player LocalPlayer
  {
    get
      {
        if (_localPlayer != null)
        {
          return _localPlayer;
        }

        if (PrinceDescription != null)
        {
          _localPlayer = Game.GetPlayerByPrinceID( PrinceDescription.PrinceID );
        }

        if (_localPlayer != null)
        {
          _localPlayer.AddResourcePlacedHandler( TrackResourcePlaced );
          _localPlayer.AddResourcePickedUpHandler( TrackResourcePickedUp );
          _localPlayer.AddPlacementFailedHandler( TrackPlacementFailed );
        }

        return _localPlayer;
      }
  }

  /// <summary>
  /// Waits until sync and the intro are both done. It then hands at most one event per frame to the
  /// client, and holds back while that event is still in flight.
  /// </summary>
  private void CheckLocalPlayerEvents()
  {
    if( HasBeenSynced == false )
    {
      return;
    }

    if (IntroCompleted == false)
    {
      return;
    }

    Player player = LocalPlayer;
    if( player == null )
    {
      return;
    }

    PlayerEvent playerEvent = player.GetNextPlayerEvent();
    if( playerEvent == null )
    {
      return;
    }

    if (playerEvent.InFlight == true)
    {
      return;
    }

    playerEvent.ProcessOnClient( Game, player );
  }

  /// <summary>
  /// A one-way flag: with a threshold of 100, a cycle score of 100 sets IsVeteran from 0 to 1, and
  /// nothing ever sets it back.
  /// </summary>
  private void CheckForVeteranStatus()
  {
    if (Globals.ConnectionMgr.GetPlayerOptionTutorialState( "IsVeteran" ) == 0 && LocalPlayer != null && LocalPlayer.CycleScore >= Game.Config.VeteranPlayerThreshold)
    {
      Globals.ConnectionMgr.SetPlayerOptionTutorialState( "IsVeteran", 1 );
    }
  }

  public bool IsLocalPlayerVeteran()
  {
    return Globals.ConnectionMgr.GetPlayerOptionTutorialState( "IsVeteran" ) == 1;
  }

  /// <summary>
  /// Runs its body once, after sync and once a local player exists. Edit mode and tutorials skip
  /// the intro. Otherwise the intro plays only when an ice fortress exists, the game is not over
  /// and the viewer is not an observer. Every non-tutorial path ends in CompleteIntroSequence,
  /// either right away or after the dialogs.
  /// </summary>
  private void ShowGameWhenReady()
  {
    if (_hasGameBeenShown )
    {
      return;
    }

    if( HasBeenSynced == false )
    {
      return;
    }

    if( LocalPlayer == null )
    {
      return;
    }

    _hasGameBeenShown = true;

    if( IsObserver )
    {
      Assert.Test( Connection != null, "Connection != null", false );
      // Break: this prevents the connect loss events to fire
      Connection.Disconnect();
      Connection = null;
    }

    Assert.Test( Globals.ConnectionMgr != null, "Globals.ConnectionMgr != null", false );
    Assert.Test( Globals.ConnectionMgr.PlayerDescription != null, "Globals.ConnectionMgr.PlayerDescription != null", false );
    Assert.Test( CameraController != null, "CameraController != null" );

    if( Game.IsEditMode == true && Game.MapTesting == false && Globals.ConnectionMgr.PlayerDescription.IsEditor)
    {
      // The edit toggle is queued as a local action, so it goes through normal processing.
      PlayerActionQueueMgr.AddLocalPlayerAction( new PlayerActionEdit( LocalPlayer, EditActionType.ToggleEditMode ) );
      Globals.WindowMgr.SetMainWindow( "Game" );
      CameraController.FocusOnPlayer( Game, LocalPlayer, false );
      IntroCompleted = true;
    }
    else
    {
      GameUI currentGameWindow = Globals.WindowMgr.GetMainWindow() as GameUI;
      // The second argument is true unless the current main window is already a GameUI bound to
      // this instance.
      Globals.WindowMgr.SetMainWindow( "Game", currentGameWindow == null || currentGameWindow.GameInstance != this );

      if (IsTutorial == true)
      {
        CameraController.FocusOnPlayer( Game, LocalPlayer, false );
        IntroCompleted = true;
      }
      else
      {
        // Matches by description key; the loop below still checks each match's runtime type.
        List<WorldObject> icefortress = Game.WorldObjectsMgr.AllWorldObjects.FindAll( ( wo ) => wo.WODesc.Key == "wo_icefortress" );
        if (icefortress.Count == 0 || Game.GameIsOver == true || IsObserver == true)
        {
          if (IsObserver == true)
          {
            SwitchPlayer( _startObservingPlayer, false );
            if (_startObservingLoc == null)
            {
              CameraController.FocusOnPlayer( Game, LocalPlayer, false );
            }
            else
            {
              // Normalize is called with the world size before the location is used as a camera
              // target.
              _startObservingLoc.Normalize( Game.World.XSize, Game.World.YSize );
              CameraController.FocusOnWorldLoc( _startObservingLoc, false );
            }
          }
          else
          {
            CameraController.FocusOnPlayer( Game, LocalPlayer, false );
          }

          CompleteIntroSequence();
        }
        else
        {
          WOIceFortress iceFortress = null;
          foreach (WorldObject icefortressWO in icefortress)
          {
            WOIceFortress foundFortress = icefortressWO as WOIceFortress;
            if (foundFortress == null)
            {
              continue;
            }

            // The fortress with the largest MaxHealth wins: with 500 and 800, the 800 one is kept.
            if (iceFortress == null || iceFortress.MaxHealth < foundFortress.MaxHealth)
            {
              iceFortress = foundFortress;
            }
          }

          if (iceFortress == null)
          {
            CameraController.FocusOnPlayer( Game, LocalPlayer, false );
            CompleteIntroSequence();
          }
          else
          {
            Assert.Test(Game != null, "Game != null");
            MapDesc mapDesc = Game.MapDesc;
            Assert.Test(mapDesc != null, "mapDesc != null");
            List<DialogDesc> dialogs = mapDesc.IntroDialogs;
            if (Game.EditorGameOverrides != null && Game.EditorGameOverrides.DialogDescs.Count > 0)
            {
              dialogs = Game.EditorGameOverrides.DialogDescs;
            }

            if( LocalPlayer.IsMentor == true )
            {
              // A mentor sees only a welcome dialog at their base in place of the map intro.
              dialogs = new List<DialogDesc>();
              DialogDesc mentorDialogDesc = new DialogDesc( string.Format( "Welcome, Mentor {0}", LocalPlayer.DisplayNameWithoutTitle ), "\nThanks for helping! Good luck!", HintPromptAnchor.Bottom, LocalPlayer.GetBaseLoc( Game ) );
              dialogs.Add( mentorDialogDesc );
            }
            else if( NewJoin == true && string.IsNullOrEmpty( LocalPlayer.AbandonedBy ) == false && Game.WorldObjectsMgr.GetAllObjectsForPlayer( LocalPlayer.PlayerIndex ).Count > 1)
            {
              string body = "You start your new castle on the abandoned remains of an ancient flan city.";
              if (LocalPlayer.AbandonedBy == LocalPlayer.PrinceID)
              {
                body = "You have reclaimed your former lands.";
              }

              DialogDesc newMapDialog = new DialogDesc( body, string.Empty, HintPromptAnchor.Bottom, LocalPlayer.GetBaseLoc( Game ) );
              // Copied first so the map's or the overrides' own list is never appended to.
              dialogs = new List<DialogDesc>( dialogs );
              dialogs.Add( newMapDialog );
            }

            // A finished game, or a pending boss-defeat event, skips the dialogs.
            if (Game.GameIsOver || LocalPlayer.HasBossDefeatedPlayerEvent())
            {
              CompleteIntroSequence();
            }
            else
            {
              GameUI gameUI = Globals.WindowMgr.GetMainWindow() as GameUI;
              Assert.Test(gameUI != null, "gameUI != null");
              // The upper-left UI stays hidden while the dialogs run and is restored in the
              // completion callback.
              gameUI.SetUIVisibility( GameUI.GameUIType.UpperLeft, null, false );

              ShowDialogs( dialogs, () =>
              {
                GameUI gameUI2 = Globals.WindowMgr.GetMainWindow() as GameUI;
                Assert.Test(gameUI2 != null, "gameUI != null");
                gameUI2.SetUIVisibility( GameUI.GameUIType.UpperLeft, null, true );
                CameraController.FocusOnPlayer( Game, LocalPlayer, true );
                CompleteIntroSequence();
              } );
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Calls completed right away for an empty list.
  /// </summary>
  public void ShowDialogs( List<DialogDesc> dialogs, Action completed )
  {
    ShowDialogs( dialogs, 0, completed );
  }

  /// <summary>
  /// Steps through the list one dialog at a time: each prompt's dismissal callback calls this
  /// method with the next index, so the dialogs show in order. World-location dialogs use the
  /// explicit location, or else the map tag. A dialog with no caption and no body only pans the
  /// camera before moving on. Other dialogs are anchored to a GameUI element.
  /// </summary>
  private void ShowDialogs( List<DialogDesc> dialogs, int indexToShow, Action completed )
  {
    if (indexToShow >= dialogs.Count)
    {
      CurrIntroDialog = null;
      completed();
      return;
    }

    DialogDesc dialogDesc = dialogs[indexToShow];
    CurrIntroDialog = dialogDesc;

    // The hint text changes when a drag is needed to dismiss the prompt.
    string continueText = "(click to continue)";
    if (dialogDesc.RequireClickDrag == true)
    {
      continueText = "(click and drag to continue)";
    }

    if (dialogDesc.DialogDescType == DialogDescType.FromWorldLoc)
    {
      WorldLoc promptLoc = dialogDesc.LocationExplicit ?? Game.MapDesc.MapTagManager.GetLocFromTag( dialogDesc.LocationTag );
      if (string.IsNullOrEmpty(dialogDesc.Caption) && string.IsNullOrEmpty( dialogDesc.Body ))
      {
        CameraController.FocusOnWorldLoc( promptLoc, true, () =>
        {
          ShowDialogs( dialogs, indexToShow + 1, completed );
        } );
      }
      else
      {
        WorldPromptMgr.ShowPrompt( dialogDesc.Caption, dialogDesc.Body, continueText, dialogDesc.HintPromptAnchor, promptLoc, Vector2.zero, dialogDesc.RequireClickDrag, () =>
        {
          ShowDialogs( dialogs, indexToShow + 1, completed );
        } );
      }
    }
    else
    {
      WorldPromptMgr.ShowPromptAtUI( dialogDesc.Caption, dialogDesc.Body, continueText, dialogDesc.HintPromptAnchor, dialogDesc.GameUIType, dialogDesc.GameUIKey, Vector2.zero, dialogDesc.RequireClickDrag, () =>
      {
        ShowDialogs( dialogs, indexToShow + 1, completed );
      } );
    }
  }

  /// <summary>
  /// For a required map, tutorial state "&lt;key&gt;_0" is set once (key "m1" gives "m1_0"). The
  /// vault-overflow Court screen opens only in games without prince mentors, when over the limit or
  /// when forced. Setting IntroCompleted last unblocks CheckLocalPlayerEvents.
  /// </summary>
  private void CompleteIntroSequence()
  {
    // If this is a required map that has never been completed, flag it now
    if (Game.Config.MapDescMgr.IsRequiredMap( null, Game.MapDesc.Key ) && Globals.ConnectionMgr.GetPlayerOptionTutorialState( Game.GameDescription.MapShortDesc.Key + "_0" ) == 0)
    {
      Globals.ConnectionMgr.SetPlayerOptionTutorialState( Game.GameDescription.MapShortDesc.Key + "_0", 1 );
    }

    // If this player is over the limit, let them know
    if (Globals.ConnectionMgr != null && Globals.ConnectionMgr.PlayerDescription != null && Globals.GameInstance != null && Globals.GameInstance.Game != null)
    {
      PrinceDescription princeDescription = Globals.ConnectionMgr.PlayerDescription.GetPrinceDescriptionByID( Globals.GameInstance.LocalPlayer.PrinceID );
      if (princeDescription != null)
      {
        if (princeDescription.VaultOverflow == true || Court.FORCE_OVERFLOW_UI)
        {
          if (Globals.GameInstance.Game.GameDescription.NumPrinceMentors == 0)
          {
            bool overVaultLimit = Globals.ConnectionMgr.PlayerDescription.IsOverVaultLimit( Globals.ConnectionMgr.PlayerGoldenGoodsRewardTable, Globals.GameInstance.Game.Config );
            if (overVaultLimit == true || Court.FORCE_OVERFLOW_UI)
            {
              Globals.WindowMgr.HideAllSubWindows();
              Court court = Globals.WindowMgr.ShowSubWindow( "Court" ) as Court;
              if (court != null)
              {
                court.EnterVaultOverflowMode();
              }
            }
          }
        }
      }
    }

    IntroCompleted = true;
  }

  /// <summary>
  /// Only mentors produce chat lines, and the chat panel is forced visible so the line is seen.
  /// </summary>
  public void OnPlayerOnlineStatusChangedEvent( Player player )
  {
    GlobalChatMgr globalChatMgr = Game.GlobalChatMgr;
    if (player.IsMentor == true)
    {
      if (player.IsOnline == true)
      {
        globalChatMgr.AddChat( player.PlayerIndex, "[Mentor Joined]" );
        globalChatMgr.SetForceShow( true );
      }
      else
      {
        globalChatMgr.AddChat(player.PlayerIndex, "[Mentor Left for Now]");
        globalChatMgr.SetForceShow( true );
      }
    }
  }

  /// <summary>
  /// Hooks whatever players exist in Game.Players on the first ready frame.
  /// </summary>
  private void MonitorMentorJoins()
  {
    // Mentors can go offline and come back as an event, we want to display them logging in and out in chat
    if (_onPlayerOnlineEventSet == true)
    {
      return;
    }

    foreach( Player player in Game.Players )
    {
      player.AddOnPlayerOnlineStatusChangedEvent( OnPlayerOnlineStatusChangedEvent );
    }

    _onPlayerOnlineEventSet = true;
  }

  /// <summary>
  /// The message handler is drained before the connection check so that queued messages still get
  /// handled. A playing prince without a connection stops there, while tutorials and observers go
  /// on even after ShowGameWhenReady drops the observer connection. The animation time is set
  /// before GameProcessing.Process runs.
  /// </summary>
  [UsedImplicitlyAttribute]
  private void Update()
  {
    if( IsReady == false )
    {
      return;
    }

    MonitorMentorJoins();

    GameInstanceMessageHandler.ProcessServerMessages( this );
    if (IsTutorial == false && IsObserver == false && Connection == null)
    {
      return;
    }

    CheckIfMentorStillHasActivePlayersToMentor();
    ShowGameWhenReady();
    CheckLocalPlayerEvents();
    Game.GameAnimationTimer = Time.time;
    GameProcessing.Process();
    CheckForVeteranStatus();
  }

  [UsedImplicitlyAttribute]
  public void OnDisable()
  {
    // This closes the connection to the game server if the game instance is destroyed
    if( Connection != null )
    {
      Connection.Disconnect();
      Connection = null;
    }

    // Clears the analytics game ID that SetupForConnection set.
    KontagentApi.Instance.SetGameID( null );
  }

  /// <summary>
  /// Ignores failures for other games; otherwise it leaves and refreshes the player description
  /// before showing the menu.
  /// </summary>
  public void HandleGameInitFailed( string gameID )
  {
    if( gameID != Game.GameDescription.GameID )
    {
      Log.LogWarning( LogCategory.GameInit, "Received HandleGameInitFailed from wrong gameID." );
      return;
    }

    Destroy(gameObject);
    Globals.ConnectionMgr.UpdatePlayerDescription( ( a, b ) => { Globals.WindowMgr.SetMainWindow( "MainMenu", true ); } );
  }

  /// <summary>
  /// Calling result(true) means leaving may go ahead, and result(false) means the player cancelled.
  /// A finished game offers to cancel a replay or to leave forever. Observers leave at once, and
  /// others are asked to confirm a return to the lobby.
  /// </summary>
  public void ReturnToMainMenu( Action<bool> result )
  {
    if (Game.GameIsOver && IsObserver == false)
    {
      if (GameProcessing.IsReplay() == true)
      {
        PopupManager.ShowTwoButtonMessageBox( "Cancel replay?", "Would you like to cancel the victory replay and see your rewards?", () =>
        {
          GameProcessing.CancelReplay();
          result( true );
        }, () =>
        {
          result( false );
        }, PopupPriority.High, "yes", "no" );
      }
      else
      {
        string body = "Our chance to reclaim the frozen wastes has passed! Would you like to move on to a new world?";
        if (Game.WasVictorious())
        {
          body = "The frozen wastes have been reclaimed! Would you like to move on to a new world?";
        }
        // "leave" queues the game-end action and analytics without destroying anything. "not yet"
        // goes to the menu and keeps the game joined.
        PopupManager.ShowTwoButtonMessageBox( "leave forever?", body, () =>
        {
          result( true );
          PlayerActionQueueMgr.AddLocalPlayerAction( new PlayerActionGameEndProcessed(LocalPlayer) );
          bool isTutorial = Game.Config.MapDescMgr.IsRequiredMap( null, Game.GameDescription.MapShortDesc.Key );
          KontagentApi.Instance.TrackCustomEvent( "map_end", new KontagentApi.CustomEventParams() {subtype1 = "map", subtype2 = isTutorial == true ? "tutorial" : "normal", subtype3 = Game.GameDescription.MapShortDesc.Key}, string.Empty );
          MapBossDesc primaryBossDesc =  Game.GetPrimaryBoss();
          KontagentApi.Instance.TrackCustomEvent( primaryBossDesc.Key, new KontagentApi.CustomEventParams() { subtype1 = "world", subtype2 = "end", subtype3 = Game.WasVictorious() == true ? "won" : "lost" },string.Empty );
        }, () =>
        {
          result( true );
          Destroy( gameObject );
          Globals.ConnectionMgr.ReturnToTopMenu();
          Globals.WindowMgr.SetMainWindow( "MainMenu" );
        }, PopupPriority.High, "leave", "not yet" );
      }
    }
    else if( IsObserver == true )
    {
      result( true );
      Destroy(gameObject);
      Globals.ConnectionMgr.ReturnToTopMenu();
      Globals.WindowMgr.SetMainWindow( "MainMenu" );
    }
    else
    {
      PopupManager.ShowTwoButtonMessageBox( "Return to lobby?", "You may return to this world at any time.", () =>
      {
        result( true );
        Destroy( gameObject );
        Globals.ConnectionMgr.ReturnToTopMenu();
        Globals.WindowMgr.SetMainWindow( "MainMenu" );
      },
      () =>
      {
        result( false );
      }, PopupPriority.High, "ok", "cancel" );
    }
  }
}
