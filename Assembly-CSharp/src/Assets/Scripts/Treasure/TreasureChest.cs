/*
 * Places a treasure chest for the local player, watches that spot, and opens the chest to reveal a
 * golden good. Setup stores the game and manager references and hides the sprites. Update then
 * starts the Place coroutine whenever the chest has no location. Update also clears the location
 * when terrain now occupies it or another player's creep covers it, which triggers a new
 * placement. Place waits for score processing and tries cells near a matching recipe altar or the
 * sell store, then falls back to random cells in the player's creep. DoPop removes the chest, and
 * when the "open" animation ends it spawns a floating golden good and a caption and then destroys
 * the chest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;
using Random=UnityEngine.Random;

public class TreasureChest : MonoBehaviour, GameTextParser
{
    public PackedSprite Sprite;
    public PackedSprite ShadowSprite;

    [UsedImplicitly] public GameObject Beam;

    public WorldLoc CurrLoc { get; private set; }
    /// <summary>
    /// Place uses this key to choose recipe altars whose output good matches it.
    /// </summary>
    public string GoodKey { get; private set; }

    BeamRender _beamObj;
    /// <summary>
    /// Set in Update before Place starts and cleared at Place's end, so only one placement
    /// coroutine runs at a time and Update skips its checks meanwhile.
    /// </summary>
    bool _isPlacing;
    /// <summary>
    /// Once true, Update returns at once, so a popped chest is never re-placed.
    /// </summary>
    bool _popped;

    GameInstance _gameInstance;
    TreasurePrefabMgr _treasurePrefabMgr;
    GoodsPrefabContainer _goodsPrefabContainer;

    public void Setup(GameInstance gameInstance, TreasurePrefabMgr treasurePrefabMgr, string goodKey)
    {
        _gameInstance = gameInstance;
        _treasurePrefabMgr = treasurePrefabMgr;

        // If no object has this tag, _goodsPrefabContainer stays null; DoPop then skips spawning
        // the good but still shows the caption and fades the chest.
        var goodsPrefabContainerGO = GameObject.FindGameObjectWithTag("GoodsPrefabContainer");
        if (goodsPrefabContainerGO != null)
        {
            _goodsPrefabContainer = goodsPrefabContainerGO.GetComponent<GoodsPrefabContainer>();
        }

        GoodKey = goodKey;

        // The sprites stay hidden until Place has found a location.
        Sprite.Hide(true);
        ShadowSprite.Hide(true);
    }

    /// <summary>
    /// A null CurrLoc makes the next Update start a new placement; the beam object is kept and
    /// reused.
    /// </summary>
    void ClearForReset()
    {
        Sprite.Hide(true);
        ShadowSprite.Hide(true);

        CurrLoc = null;
    }

    public void DoPop(PlayerGoldenGoodReward reward)
    {
        _popped = true;

        reward.SetPopped();

        if (_beamObj != null)
        {
            _beamObj.FadeOutImmediately();
        }

        if (_treasurePrefabMgr != null)
        {
            // Removal happens before the open animation plays.
            _treasurePrefabMgr.RemoveTreasureChest(this);
        }

        // The delegate is registered before PlayAnim("open") below, so it runs when the open
        // animation completes.
        Sprite.SetAnimCompleteDelegate(
            sprite =>
                {
                    if (_goodsPrefabContainer != null)
                    {
                        GameObject goodGO = _goodsPrefabContainer.GetGameObject(reward.Good, false);
                        goodGO.transform.parent = transform.parent;
                        goodGO.transform.localPosition = transform.localPosition;
                        var goodRender = goodGO.GetComponent<GoodRender>();
                        // The good starts 32 units below the chest and rises 64 units over 2.5
                        // seconds while its alpha fades over 2 seconds; the completion delegate
                        // destroys it.
                        goodGO.transform.localPosition += new Vector3(0, -32, 0);
                        goodRender.SetRenderType(GoodRenderType.Golden);
                        goodRender.PlayAnim(reward.Good);

                        // Fade out and float up
                        FadeSpriteAlpha.Do(goodRender.GoodSprite,
                                           EZAnimation.ANIM_MODE.FromTo,
                                           Color.gray,
                                           Color.clear,
                                           EZAnimation.expIn,
                                           2,
                                           0,
                                           null,
                                           null
                                           );
                        AnimatePosition.Do(
                                           goodGO,
                                           EZAnimation.ANIM_MODE.FromTo,
                                           goodGO.transform.localPosition,
                                           goodGO.transform.localPosition + new Vector3(0, 64, 0),
                                           EZAnimation.linear,
                                           2.5f,
                                           0,
                                           null,
                                           delegate { Destroy(goodGO); }
                                           );

                    }

                    // Display caption
                    GoodDescPackage goodDesc = _gameInstance.Game.Config.GoodDescMgr.LookupGoodsDescPackage(
                                                                                                            reward.Good);

                    if (goodDesc != null)
                    {
                        // The caption is placed one unit further in X and Y than the chest's
                        // location.
                        WorldLoc textLoc = CurrLoc;
                        textLoc.X ++;
                        textLoc.Y ++;
                        // The caption colour is halfway between yellow and black.
                        _gameInstance.BubbleTextMgr.Add(textLoc, string.Format("Golden Good: {0}", goodDesc.DisplayName), Color.Lerp(Color.yellow, Color.black, 0.5f));
                    }

                    // Fade out and destroy self
                    FadeSpriteAlpha.Do(Sprite,
                                       EZAnimation.ANIM_MODE.FromTo,
                                       Color.gray,
                                       Color.clear,
                                       EZAnimation.expIn,
                                       0.5f,
                                       0,
                                       null,
                                       delegate { Destroy(gameObject); }
                                       );
                }
            );


        // The "open" animation triggers the reveal delegate when it finishes.
        Sprite.PlayAnim("open");
    }

    IEnumerator Place(World world, int playerIndex, ScoreUpdater scoreUpdater)
    {
        // Waits one frame at a time until the score updater has finished processing.
        while (scoreUpdater.IsProcessing)
        {
            yield return null;
        }


        var possibleObjs = new List<WorldObject>();
        WorldObjectsMgr worldObjs = scoreUpdater.Game.WorldObjectsMgr;

        WorldObject spawnObj = null;
        // Any sell store found becomes the fallback spawn object, and the last one seen wins. Only
        // recipe altars that output GoodKey and have crafted at least one good become candidates.
        foreach (WorldObject worldObj in worldObjs.GetAllObjectsForPlayer(playerIndex))
        {
            if (worldObj is WOSellStore)
            {
                spawnObj = worldObj;
                continue;
            }
            var recipeObj = worldObj as WORecipeAltar;

            if (recipeObj == null)
            {
                continue;
            }

            if (recipeObj.GetOutputGoodKey() != GoodKey)
            {
                continue;
            }

            if (recipeObj.CraftedGoodsCount == 0)
            {
                continue;
            }

            possibleObjs.Add(recipeObj);
        }

        if (possibleObjs.Count > 0)
        {
            // A random matching altar is preferred over the sell store; the int Range excludes its
            // maximum, so the index stays in bounds.
            spawnObj = possibleObjs[Random.Range(0, possibleObjs.Count)];
        }

        bool success = false;
        int attempts = 0;

        // Makes at most 13 attempts around the spawn object, and stops early if that object is no
        // longer Alive.
        while (spawnObj != null && spawnObj.WorldObjectState == WorldObjectState.Alive && attempts < 13)
        {
            attempts++;
            var loc = spawnObj.Loc;
            var testLoc = loc.Clone();
            // The search radius grows every third attempt. Attempts 1 to 2 draw from -3 to 2,
            // attempts 3 to 5 from -6 to 5, and attempts 12 to 13 from -15 to 14, because the int
            // Range excludes its maximum.
            testLoc.X += Random.Range(-3*(attempts/3+1), 3*(attempts/3+1));
            testLoc.Y += Random.Range(-3*(attempts/3+1), 3*(attempts/3+1));

            // Truncates to whole cells before normalizing against the world size.
            testLoc.X = (int)testLoc.X;
            testLoc.Y = (int)testLoc.Y;
            

            testLoc.Normalize(world.XSize, world.YSize);
            var creepCellOwner = world.CreepGrid.GetPlayerIndex((int) testLoc.X, (int) testLoc.Y);
            // A cell with no creep owner (negative index) or the local player's creep is accepted,
            // provided no terrain object stands on it.
            if (creepCellOwner < 0 || creepCellOwner == playerIndex)
            {
                TerrainObject to = world.GetTerrainObject(testLoc);

                if (to == null)
                {
                    CurrLoc = testLoc;
                    // Centres the chest in the chosen cell.
                    CurrLoc.X += 0.5f;
                    CurrLoc.Y += 0.5f;
                    success = true;
                    break;
                }
            }
            // One attempt is made per frame.
            yield return null;
        }

        // The fallback search accepts only cells in the player's own creep, not unowned ones, and
        // keeps trying one random cell per frame until it finds one. The int Range picks x in
        // 0..XSize-2 and y in 0..YSize-2.
        while (!success)
        {
            var sizeX = world.XSize;
            var sizeY = world.YSize;

            var x = Random.Range(0, sizeX-1);
            var y = Random.Range(0, sizeY-1);

            int creepCellOwner = world.CreepGrid.GetPlayerIndex(x, y);
            if (creepCellOwner == playerIndex)
            {
                var loc = new WorldLoc(x + 0.5f, y + 0.5f);
                TerrainObject to = world.GetTerrainObject(loc);

                if (to == null)
                {
                    CurrLoc = loc;

                    break;
                }
            }
            yield return null;
        }

        gameObject.transform.localPosition = CameraController.WorldToGlobalScreen(CurrLoc);
        Sprite.Hide(false);
        ShadowSprite.Hide(false);

        // The beam is created once and reused when the chest is re-placed after a reset.
        if (_beamObj == null)
        {
            _beamObj = (Instantiate(Beam) as GameObject).GetComponent<BeamRender>();
            _beamObj.transform.parent = gameObject.transform;
            _beamObj.transform.localPosition = Vector3.zero;
        }

        // Restarts the beam's timing so it pulses every 10 seconds from the new placement.
        _beamObj.SetStartTime(DateTime.UtcNow, false);
        _beamObj.PulseTime = new TimeSpan(0, 0, 10);
        // Clearing the flag lets Update resume checking the spot.
        _isPlacing = false;
    }

    [UsedImplicitly]
    void Update()
    {
        // Nothing happens until Setup has supplied a game instance that has a local player.
        if (_gameInstance == null || _gameInstance.LocalPlayer == null)
        {
            return;
        }

        if (_isPlacing || _popped)
        {
            return;
        }

        // This can get cleaned up underneath us, check to see if the loc is still free
        if (CurrLoc != null)
        {
            TerrainObject to = _gameInstance.Game.World.GetTerrainObject(CurrLoc);

            // Killed
            if (to != null)
            {
                ClearForReset();
            }
            else
            {
                // Creep owner changed
                int playerIndex = _gameInstance.Game.World.CreepGrid.GetPlayerIndex((int) CurrLoc.X, (int) CurrLoc.Y);
                // Unowned cells (negative index) are tolerated, and only another player's creep
                // forces a reset.
                if (playerIndex != _gameInstance.LocalPlayer.PlayerIndex && playerIndex >= 0)
                {
                    ClearForReset();
                }
            }
        }

        // A still-valid location needs no action; a null one, including one cleared just above,
        // starts placement.
        if (CurrLoc != null)
        {
            return;
        }

        _isPlacing = true;
        StartCoroutine(Place(_gameInstance.Game.World, _gameInstance.LocalPlayer.PlayerIndex, _gameInstance.GameProcessing.ScoreUpdater));
    }

    public string ParseText(string orig, string key, Game game, out string caption)
    {
        caption = string.Empty;
        // The tooltip text is fixed and the caption is empty.
        return "Click to discover what treasures you've earned!";
    }
}
