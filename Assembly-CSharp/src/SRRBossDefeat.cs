/*
 * Handles a client's report that a boss at a given map cell was beaten, checks the claim on the
 * server and broadcasts the results. For a miniboss fort it brings the simulation up to date,
 * confirms the fort is satisfied, marks it defeated and gives each helping human the loot rolled
 * once for that fort. For a fortress it waits until every fortress on the map is defeated, or a
 * forced win applies. It then rolls goal, boss and map loot, sends defeat and XP events to each
 * active human, stores a client snapshot as the game's end state, scatters victory decorations and
 * ends the game. Every outgoing action is marked authorized, applied locally and sent while action
 * buffering is on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LanleVo.Simulation;
using PlayerIOClient;

class SRRBossDefeat : ServerRequestReceive
{
    public SRRBossDefeat() : base() { }

    /// <summary>
    /// Scatters up to 16 dancing-ant decorations in a ring around the boss, placed on behalf of the
    /// first player. Each try picks a random angle and a distance from CreepRadius + 1 to
    /// CreepRadius + 11 (radius 5 gives 6 to 16 cells out), then adjusts the spot with
    /// GetPlacementLocation. It uses its own Random, so it draws nothing from server.Random.
    /// </summary>
    void PlaceVictoryDecos(ServerMessageDaemon server, Game game, TerrainObject bossObj)
    {
        // Design change, not doing edge position calculations because boss 
        // depends on accumulating decos and they go in lots of weird places.
        int placed = 0;
        int attempts = 0;

        Random random = new Random();

        WODesc desc = game.Config.WODescMgr.GetWODesc("wo_dancing_ant", -1);

        server.StartPlayerActionBuffering();

        // Only failed tries count toward the 100 limit, so the loop runs at most 116 times and may
        // place fewer than 16.
        while (placed < 16 && attempts < 100)
        {
            double angle = random.NextDouble() * Math.PI * 2.0;
            double dist = (bossObj.CreepRadius + 1) + 
                10.0 * random.NextDouble();
            WorldLoc loc = new WorldLoc(
                bossObj.Loc.X + (float)(dist * Math.Cos(angle)), 
                bossObj.Loc.Y + (float)(dist * Math.Sin(angle)));

            loc = desc.GetPlacementLocation(loc, game.World.XSize, game.World.YSize);

            int playerIndex = game.World.CreepGrid.GetPlayerIndex(
                (int)loc.X, (int)loc.Y);

            // A spot is rejected when the creep grid reports no owning player there or when the
            // decoration's footprint does not fit.
            if (playerIndex < 0 ||
                !game.World.CanPlaceTerrainObject(desc.XS, desc.YS, loc))
            {
                ++attempts;
            }
            else
            {
                PlayerActionModPlaceHarvestable action =
                    new PlayerActionModPlaceHarvestable(
                    game.Players[0], desc.Key, loc.X, loc.Y);
                action.MarkAsAuthorized(game.Players[0]);
                action.DoAction(game, false);
                server.SendPlayerAction(action);
                ++placed;
            }
        }

        server.StopPlayerActionBuffering();
    }

    public override void Process(ServerMessageDaemon server,
        Game game,
        GameProcessingServer gameProcessing,
        LanleVoPlayer lanleVoPlayer,
        Message msg)
    {
        // Get the destination parameters.
        int clearX = msg.GetInt(0);

        int clearY = msg.GetInt(1);

        TerrainObject bossObj = game.World.GetTerrainObject(
            new WorldLoc(clearX, clearY));

        Assert.Test(bossObj != null, "bossObj != null");
        Assert.Test(bossObj is WOIceFort || bossObj is WOIceFortress,
            "bossObj is WOIceFort || bossObj is WOIceFortress");

        if (bossObj == null)
        {
            return;
        }

        // Check to see if we've killed that boss.
        if (bossObj is WOIceFort)
        {
            if (game.GameIsOver)
            {
                return;
            }

            WOIceFort woIceFort = (bossObj as WOIceFort);

            // No double clears.
            if (woIceFort.IsDefeated)
            {
                return;
            }

            // Get everything up to date before we check the boss health.
            gameProcessing.Process(true, true);

            // Returning here happens before buffering starts, so nothing is sent for an
            // unsatisfied fort.
            if (!woIceFort.IsSatisfied())
            {
                return;
            }

            server.StartPlayerActionBuffering();

            // Mark the boss as defeated.
            PlayerActionMinibossDefeated actionMiniBossDefeated =
                new PlayerActionMinibossDefeated(woIceFort.Loc);
            actionMiniBossDefeated.MarkAsAuthorized(game.Players[0]);
            actionMiniBossDefeated.DoAction(game, false);
            server.SendPlayerAction(actionMiniBossDefeated);

            BossDesc bossDesc = game.Config.BossDescMgr.LookupBossDesc(woIceFort.Boss);
            Assert.Test(bossDesc != null, "minibossDesc != null");

            LootPackage lootPackage = bossDesc.Loot;

            // Loot is rolled once with no cap, and the same list goes to every helper, so all
            // helpers receive identical rewards.
            List<string> rewards = lootPackage.ActivatePackage(
                game.Config.WODescMgr, server.Random, int.MaxValue);

            Assert.Test(rewards != null, "rewards != null");

            // Every active human gets the defeat event, but the defeat count and loot event go
            // only to the players the fort records as helpers.
            foreach (Player player in game.Players)
            {
                if (!player.IsActiveHuman)
                {
                    continue;
                }

                // Alert other players to the boss being killed.
                PlayerActionAddPlayerEvent actionAddPlayerBossDefeated =
                    new PlayerActionAddPlayerEvent(
                    player,
                    new PlayerEventMiniBossDefeated(
                    bossDesc.MiniBossKey,
                    woIceFort.Loc,
                    woIceFort.GetIceTotemLocs()));
                actionAddPlayerBossDefeated.MarkAsAuthorized(player);
                actionAddPlayerBossDefeated.DoAction(game, false);
                server.SendPlayerAction(actionAddPlayerBossDefeated);

                // Only grant the gold if the player actively participated in 
                // defeating the boss.
                if (woIceFort.DidPlayerHelp(player.PlayerIndex))
                {
                    player.IncrementMiniBossDefeat();

                    // The booby prize gold is given only when the roll produced no rewards; an
                    // empty list gives BoobyPrizeGold, and any item gives 0.
                    int boobyPrize = rewards.Count == 0 ? 
                            bossDesc.Loot.BoobyPrizeGold : 0;

                    PlayerActionAddPlayerEvent actionBossLootDrop =
                        new PlayerActionAddPlayerEvent(
                            player,
                            new PlayerEventMiniBossLootDropped(
                                bossDesc.MiniBossKey,
                                rewards,
                                boobyPrize));
                    actionBossLootDrop.MarkAsAuthorized(player);
                    actionBossLootDrop.DoAction(game, false);
                    server.SendPlayerAction(actionBossLootDrop);
                }
            }

            server.StopPlayerActionBuffering();
        }
        else if (bossObj is WOIceFortress)
        {
            if (game.GameIsOver)
            {
                return;
            }

            gameProcessing.Process(true, false);

            // Fortresses are found by description key; if the map has none, nothing happens.
            List<WorldObject> allFortresses = game.WorldObjectsMgr.AllWorldObjects.FindAll(
                wo => wo.WODesc.Key == "wo_icefortress" );

            if (allFortresses.Count <= 0) { return; }

            List<int> participantsPlayerIndices = new List<int>();

            bool allDefeated = true;

            foreach (WOIceFortress iceFortress in allFortresses)
            {
                // All fortresses must be defeated.
                if (!iceFortress.IsDefeated())
                {
                    allDefeated = false;
                    continue;
                }

                foreach (Player player in game.Players)
                {
                    if (!player.IsActiveHuman)
                    {
                        continue;
                    }

                    // Gather up all the people who helped conquer the fortresses.
                    if( iceFortress.DidPlayerHelp( player.PlayerIndex ) && !participantsPlayerIndices.Contains( player.PlayerIndex ) )
                    {
                        participantsPlayerIndices.Add(player.PlayerIndex);
                    }
                }
            }

            // ForceWin lets the victory path run even when some fortresses are still undefeated.
            if (!allDefeated && !game.ForceWin)
            {
                // The victory conditions for Secrets of the Frozen Fortress have not been met.
                return;
            }

            // Build rewards for each goal, boss, and the map.
            MapBossDesc boss = game.GetPrimaryBoss();
            Assert.Test(boss != null, "boss != null");

            // numGoalsCompleted goes into each defeat event and is passed to the map loot roll,
            // where the other rolls pass int.MaxValue.
            int numGoalsCompleted = game.GameDescription.NumGoalsCompleted(game, game, true);
            int cumulativeNumGoalsCompleted = numGoalsCompleted;

            List<MapGoalDesc> mapGoals = game.MapDesc.MapGoalDescs;
            // rewardsList holds one list per map goal in goal order, then the boss list last. With
            // 3 goals, indices 0 to 2 hold goal loot and the boss sits at 3; the capacity is set
            // to that count.
            List<List<string>> rewardsList = new List<List<string>>(mapGoals.Count + 1);
            for (int i = 0; i < mapGoals.Count; ++i)
            {
                List<string> goalRewards = mapGoals[i].Loot.ActivatePackage(
                    game.Config.WODescMgr,
                    server.Random,
                    int.MaxValue );

                rewardsList.Add(goalRewards);
            }

            // need rewards for the primary boss in the last position
            List<string> bossRewards = boss.BossDesc.Loot.ActivatePackage(
                game.Config.WODescMgr,
                server.Random,
                int.MaxValue );

            // The boss list is added last, so index mapGoals.Count refers to it when the map loot
            // is appended next.
            rewardsList.Add(bossRewards);


            // append land rewards onto last boss reward list
            rewardsList[mapGoals.Count].AddRange(
                game.MapDesc.LootPackage.ActivatePackage(
                    game.Config.WODescMgr,
                    server.Random,
                    cumulativeNumGoalsCompleted ) );

            // Scores and production are written into the game description before
            // SaveRewardsForPrince runs for each player.
            game.UpdateScoresToDescription();
            game.GameDescription.UpdateFinalScore();
            game.GoldenDropMgr.UpdateProductionToDescription(game);

            server.StartPlayerActionBuffering();

            foreach (Player player in game.Players)
            {
                if (!player.IsActiveHuman)
                {
                    continue;
                }

                // Alert other players to the boss being killed.
                PlayerActionAddPlayerEvent actionAddPlayerBossDefeated =
                    new PlayerActionAddPlayerEvent(
                        player,
                        new PlayerEventBossDefeated(
                        boss.Key,
                        numGoalsCompleted));
                actionAddPlayerBossDefeated.MarkAsAuthorized(player);
                actionAddPlayerBossDefeated.DoAction(game, false);
                server.SendPlayerAction(actionAddPlayerBossDefeated);

                // Rewards are computed for each active human from the shared rewardsList and
                // broadcast as an XP reward event.
                XPReward xpreward =
                game.GameDescription.SaveRewardsForPrince(
                    game,
                    game,
                    player,
                    true,
                    rewardsList,
                    server.Random,
                    false);

                // Let all clients know about this player's XP reward and reward cards.
                PlayerActionAddPlayerEvent actionXpReward =
                    new PlayerActionAddPlayerEvent(
                        player,
                        new PlayerEventXpReward(xpreward));
                actionXpReward.MarkAsAuthorized(player);
                actionXpReward.DoAction(game, false);
                server.SendPlayerAction(actionXpReward);
            }

            server.StopPlayerActionBuffering();

            // need to load up the config and the state back into the game description
            // to display progress for observers and returning players.
            ByteSerializer cache = new ByteSerializer();
            // The snapshot uses the same layout as the join path in SRRRequestGameInit: the int
            // 209 first, then config and game stripped for clients. It is stored as GameEndState,
            // which that path sends to players joining after the game is over.
            cache.Add(209);
            game.Config.Save(cache, Config.SaveType.StripForClient);
                        
            game.Save(cache, Config.SaveType.StripForClient);

            game.GameDescription.GameEndState = cache.GetBytes(true);

            // Decorations are placed after the snapshot is taken, so the stored end state does not
            // contain them.
            PlaceVictoryDecos(server, game, bossObj);

            // kills the server game immediately
            game.EndGame(true);
        }
    }
}
