/*
 * Shows at most one treasure chest for the local player's golden-goods rewards, checking the
 * reward table every ten seconds from a coroutine started in Start. Observers disable the
 * component instead. When the connection or table is missing, all chests are destroyed. An
 * existing chest is destroyed when no unpopped reward is left or the first unpopped reward names a
 * different good, and with no chest, one is created for the first unpopped reward.
 * PopTreasureChestAtLoc asks the connection to pop a golden good and plays the pop on the matching
 * chest.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;
using Object = UnityEngine.Object;

public class TreasurePrefabMgr : MonoBehaviour
{
	[UsedImplicitly] public GameObject TreasurePrefab;
	[UsedImplicitly] public GameInstance GameInstance;
	[UsedImplicitly] public GameObject Root;

	private readonly List<TreasureChest> _activeTreasureChests = new List<TreasureChest>();

	[UsedImplicitly]
	private void Start()
	{
		if (GameInstance.IsObserver)
		{
			enabled = false;
			return;
		}

		StartCoroutine(MonitorGoldenGoodsTable());
	}

	public bool HasTreasureChestAt(WorldLoc loc)
	{
		if (loc == null)
		{
			return false;
		}

		foreach (var treasureChest in _activeTreasureChests)
		{
			// Compares with IsSameCell and skips chests that have no current location.
			if (treasureChest.CurrLoc != null && treasureChest.CurrLoc.IsSameCell(loc))
			{
				return true;
			}
		}

		return false;
	}

	public TreasureChest GetTreasureChestAt(WorldLoc loc)
	{
		if (loc == null)
		{
			return null;
		}

		foreach (var treasureChest in _activeTreasureChests)
		{
			if (treasureChest.CurrLoc != null && treasureChest.CurrLoc.IsSameCell(loc))
			{
				return treasureChest;
			}
		}

		return null;
	}

	public void RemoveTreasureChest(TreasureChest chest)
	{
		_activeTreasureChests.Remove(chest);
	}

	public void PopTreasureChestAtLoc(WorldLoc loc)
	{
		if (loc == null)
		{
			return;
		}

		TreasureChest found = null;
		foreach (var tc in _activeTreasureChests)
		{
			if (tc.CurrLoc != null && tc.CurrLoc.IsSameCell(loc))
			{
				found = tc;
				break;
			}
		}

		// Nothing happens when no chest is at loc or there is no connection manager.
		if (found != null && Globals.ConnectionMgr != null)
		{
			Globals.ConnectionMgr.PopGoldenGood(
				(success, dbKeyOrError) =>
					{
						// The chest pops only on success and when the returned key exists in the
						// reward table; a failure or an unknown key leaves the chest in place.
						if (success && Globals.ConnectionMgr.PlayerGoldenGoodsRewardTable != null &&
							Globals.ConnectionMgr.PlayerGoldenGoodsRewardTable.GoldenGoodRewards.ContainsKey(dbKeyOrError))
						{
							var goodReward = Globals.ConnectionMgr.PlayerGoldenGoodsRewardTable.GoldenGoodRewards[dbKeyOrError];							
							found.DoPop(goodReward);
						}
					});
		}
	}

	private TreasureChest CreateNew(string goodKey)
	{
		GameObject listItem = Instantiate(TreasurePrefab) as GameObject;
		// A failed instantiation asserts and returns null, and the caller skips adding it.
		if (listItem == null)
		{
			Assert.Test(false, "Failed to instantiate TreasurePrefab");
			return null;
		}

		// The chest is parented under Root, and Setup receives the game instance, this manager and
		// the good key.
		listItem.transform.parent = Root.transform;
		var gob = listItem.GetComponent<TreasureChest>();
		gob.Setup(GameInstance, this, goodKey);
		return gob;
	}

	private IEnumerator MonitorGoldenGoodsTable()
	{
		while (true)
		{
			if (Globals.ConnectionMgr == null || Globals.ConnectionMgr.PlayerGoldenGoodsRewardTable == null)
			{
				ClearAll();
			}
			else
			{
				var goodRewardsTable = Globals.ConnectionMgr.PlayerGoldenGoodsRewardTable.GoldenGoodRewards;
				if (_activeTreasureChests.Count > 0)
				{
					PlayerGoldenGoodReward found =
						goodRewardsTable.Where(pair => !pair.Value.HasBeenPopped).Select(pair => pair.Value).FirstOrDefault();

					// Only index 0 is destroyed, because chests are added only when the list is
					// empty, so it holds at most one.
					if (found == null || _activeTreasureChests[0].GoodKey != found.Good)
					{
						Destroy(_activeTreasureChests[0].gameObject);
						_activeTreasureChests.Clear();
					}
				}
				else if (goodRewardsTable.Count > 0)
				{
					PlayerGoldenGoodReward found =
						goodRewardsTable.Where(pair => !pair.Value.HasBeenPopped).Select(pair => pair.Value).FirstOrDefault();

					if (found != null)
					{
						var chest = CreateNew(found.Good);
						if(chest != null)
						{
							_activeTreasureChests.Add(chest);
						}
					}
				}
			}

			// Table changes show up within about ten seconds.
			yield return new WaitForSeconds(10f);
		}
	}

	/// <summary>
	/// Runs on every poll while the connection or reward table is missing, destroying each chest's
	/// scene object and emptying the list.
	/// </summary>
	private void ClearAll()
	{
		foreach (var activeTreasureChest in _activeTreasureChests)
		{
			Object.Destroy(activeTreasureChest.gameObject);
		}

		_activeTreasureChests.Clear();
	}

	public void SetupGameInstance()
	{
	}
}
