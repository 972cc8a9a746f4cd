using System;
using System.Collections.Generic;
using LanleVo.Simulation;
using PlayerIOClient;
using UnityEngine;
using Xunit;

namespace LanleVo.Tests;

// Assembly-CSharp has an Assert of its own in the global namespace.
using Assert = Xunit.Assert;

// The game's own offline server: a Standalone game joined through PrinceDescription.JoinStandalone and
// Connection, as the client does when DebugMgr's "Standalone" setting is on.
[Collection("Engine")]
public class StandaloneTests : IDisposable
{
    const string Altar = "wo_blank_recipe_altar";

    // The client started as the host starts it, in Standalone mode.
    public StandaloneTests()
    {
        if (GameObject.Find("Globals") != null)
        {
            LanleVoHost.SceneBuilder.Quit();
        }
        LanleVoHost.Program.Start(true);
        RunFramesUntil(() => Globals.ConnectionMgr.IsConnected());
    }

    public void Dispose()
    {
        LanleVoHost.SceneBuilder.Quit();
    }

    static void RunFramesUntil(Func<bool> done)
    {
        for (int frame = 0; frame < 1000 && !done(); ++frame)
        {
            Engine.RunFrame(0.02f);
        }
        Assert.True(done());
    }

    static Message Request(Connection conn, ServerRequestSend request, string answerType)
    {
        Message answer = null;
        conn.AddOnMessage((sender, msg) => { if (msg.Type == answerType) answer = msg; }, true);
        Message message = Message.Create(request.type);
        request.copyToMessage(message);
        conn.Send(message);
        RunFramesUntil(() => answer != null);
        conn.ClearOnMessageHandlers();
        return answer;
    }

    static Connection Join(PlayerDescription playerDesc, PrinceDescription prince, out Game game)
    {
        MapShortDesc map = new MapShortDesc(new MapDesc("map_standalone", MapSize.Small, false, "default"));

        Connection conn = null;
        prince.JoinStandalone(playerDesc, map, c => conn = c);
        RunFramesUntil(() => conn != null);

        SMRGameInit gameInit = new SMRGameInit();
        gameInit.process(Request(conn, new SRSRequestGameInit(prince.PrinceID, false), ServerMessageTypes.GAMEINIT), null);
        game = gameInit.Game;
        return conn;
    }

    // Sends the action as the client does and applies to the client's game the ACTION that comes back
    // (the action first, then what the server did with it).
    static void SendAction(Connection conn, Game game, PlayerAction action)
    {
        Message answer = Request(conn, new SRSPlayerAction(new List<PlayerAction> { action }), ServerMessageTypes.PLAYERACTION);
        ByteSerializer serializer = new ByteSerializer(answer.GetByteArray(0), false) { SaveVersion = SaveVersion.ReduceGameBinary };
        serializer.BeginRead();
        serializer.GetInt();
        int count = serializer.GetInt();
        for (int i = 0; i < count; ++i)
        {
            PlayerAction relayed = PlayerAction.CreatePlayerAction((PlayerActionType)serializer.GetInt());
            relayed.Load(serializer);
            Assert.True(i > 0 || relayed.ActionType == action.ActionType);
            relayed.DoAction(game, false);
        }
    }

    static WorldLoc PlaceAltar(Connection conn, Game game, Player player)
    {
        for (int x = 0; x < game.World.XSize; ++x)
        {
            for (int y = 0; y < game.World.YSize; ++y)
            {
                if (new PlayerActionPlaceResource(player, new WorldLoc(x, y), Altar, null, false, -1).CanDoAction(game))
                {
                    SendAction(conn, game, new PlayerActionPlaceResource(player, new WorldLoc(x, y), Altar, null, false, -1));
                    return new WorldLoc(x, y);
                }
            }
        }
        throw new InvalidOperationException("No place for an altar");
    }

    [Fact]
    public void PlacePickUpRotateAndAltarRecipeComeBackApplied()
    {
        PlayerDescription playerDesc = new PlayerDescription("standalone-player", "Tester");
        PrinceDescription prince = playerDesc.PrinceDescriptions[0];
        Connection conn = Join(playerDesc, prince, out Game game);
        Player player = game.GetPlayerByPrinceID(prince.PrinceID);

        WorldLoc loc = PlaceAltar(conn, game, player);
        Assert.Equal(Altar, game.World.GetTerrainObject(loc).WODesc.Key);

        int rotation = (game.World.GetTerrainObject(loc).Rotation + 1) % Constants.NUM_CARDINALS;
        SendAction(conn, game, new PlayerActionRotateResource(player, loc, rotation));
        Assert.Equal(rotation, game.World.GetTerrainObject(loc).Rotation);

        SendAction(conn, game, new PlayerActionSetAltarRecipe(player, loc, "good_juice", "good_juice", 0));
        Assert.Equal("good_juice", ((WORecipeAltar)game.World.GetTerrainObject(loc)).GetOutputGoodKey());

        SendAction(conn, game, new PlayerActionPickupResource(player, loc));
        Assert.Null(game.World.GetTerrainObject(loc));
        conn.Disconnect();
    }

    [Fact]
    public void SavedGameIsJoinedAgainFromTheSave()
    {
        // Prince 1 of a standalone player is prince 0 in the game saved as "SaveGame".
        PlayerDescription playerDesc = new PlayerDescription("standalone-saver", "Saver");
        Connection conn = Join(playerDesc, playerDesc.PrinceDescriptions[0], out Game game);
        WorldLoc loc = PlaceAltar(conn, game, game.GetPlayerByPrinceID(playerDesc.PrinceDescriptions[0].PrinceID));
        conn.SaveForStandalone("SaveGame");
        conn.Disconnect();

        Join(playerDesc, playerDesc.PrinceDescriptions[1], out Game loaded).Disconnect();
        Assert.Equal(game.GameDescription.GameID, loaded.GameDescription.GameID);
        Assert.Equal(Altar, loaded.World.GetTerrainObject(loc).WODesc.Key);
    }

    // A Standalone world that ends has no prince records nor vault to give its rewards to: the royal report's calls for
    // them complete as done, so that its Continue shows.
    [Fact]
    public void RewardsOfAnEndedWorldCompleteAsDone()
    {
        List<bool> done = new List<bool>();
        Globals.ConnectionMgr.GainXpForGame(Globals.ConnectionMgr.PlayerDescription.PrinceDescriptions[0].PrinceID, 0, (success, error) => done.Add(success));
        Globals.ConnectionMgr.GainLootForGame("SaveGame", 0, (success, error) => done.Add(success));
        Assert.Equal(new[] { true, true }, done);
    }
}
