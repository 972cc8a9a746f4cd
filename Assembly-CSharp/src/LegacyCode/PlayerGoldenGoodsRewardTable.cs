/*
 * Keeps one player's golden-good reward records from the GoldenGoodRewards BigDB table, keyed and
 * ordered by database key, and lets callers claim, count and delete them. Create loads the
 * player's rows, plus the rows under an alternate id when one is given, and passes the built table
 * to a callback. Save and the Serializer constructor move the table through a byte stream.
 * PopReward marks the first unclaimed reward as popped in the database. GatherRewards picks popped
 * rewards that match the requested goods, and ConsumeRewards deletes those keys in the database
 * and then locally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PlayerIOClient;

public class PlayerGoldenGoodsRewardTable {
  private const string TableName = "GoldenGoodRewards";
  private const int MaxRetries = 4;

  private readonly BigDB _bigDb;
  private readonly string _playerId;

  /// <summary>
  /// Both row sets go into one dictionary, so a key present in both makes Add throw
  /// ArgumentException.
  /// </summary>
  private PlayerGoldenGoodsRewardTable(BigDB bigDb, string playerId, DatabaseObject[] dbEntries, DatabaseObject[] dbEntriesAKA) {
    _bigDb = bigDb;
    _playerId = playerId;
    GoldenGoodRewards = new SortedDictionary<string, PlayerGoldenGoodReward>();
    foreach (var dbEntry in dbEntries) {
      PlayerGoldenGoodReward newReward = new PlayerGoldenGoodReward(dbEntry);
      GoldenGoodRewards.Add(newReward.DbKey, newReward);
    }
    if (dbEntriesAKA != null) {
      foreach (var dbEntry in dbEntriesAKA) {
        PlayerGoldenGoodReward newReward = new PlayerGoldenGoodReward(dbEntry);
        GoldenGoodRewards.Add(newReward.DbKey, newReward);
      }
    }
  }

  /// <summary>
  /// Reads the fields in the order Save writes them: player id, count, then each reward. _bigDb
  /// stays null here, so PopReward and ConsumeRewards need an instance made by Create.
  /// </summary>
  public PlayerGoldenGoodsRewardTable(Serializer serializer) {
    _playerId = serializer.GetString();
    int count = serializer.GetInt();
    GoldenGoodRewards = new SortedDictionary<string, PlayerGoldenGoodReward>();
    for (int i = 0; i < count; i++) {
      PlayerGoldenGoodReward newReward = new PlayerGoldenGoodReward(serializer);
      GoldenGoodRewards.Add(newReward.DbKey, newReward);
    }
  }

  public SortedDictionary<string, PlayerGoldenGoodReward> GoldenGoodRewards { get; private set; }

  public static void Create(BigDB bigDb, string playerId, string playerAKA, Action<PlayerGoldenGoodsRewardTable, string> completed) {
    // Each query returns at most 1000 rows for its id. The callback gets the table and an empty
    // string on success, or null and the error text if either load fails.
    bigDb.LoadRange(TableName, "PlayerId", new object[] {playerId}, null, null, 1000, delegate(DatabaseObject[] objs) {
      if (!string.IsNullOrEmpty(playerAKA)) {
        bigDb.LoadRange(TableName, "PlayerId", new object[] {playerAKA}, null, null, 1000, delegate(DatabaseObject[] objsAKA) {
          PlayerGoldenGoodsRewardTable rewards = new PlayerGoldenGoodsRewardTable(bigDb, playerId, objs, objsAKA);
          completed(rewards, string.Empty);
        }, delegate(PlayerIOError error) {
          completed(null, error.ToString());
        });
      } else {
        PlayerGoldenGoodsRewardTable rewards = new PlayerGoldenGoodsRewardTable(bigDb, playerId, objs, null);
        completed(rewards, string.Empty);
      }
    }, delegate(PlayerIOError error) {
      completed(null, error.ToString());
    });
  }
  
  public void Save(ByteSerializer serializer) {
    serializer.Add(_playerId);
    serializer.Add(GoldenGoodRewards.Count);
    foreach (KeyValuePair<string, PlayerGoldenGoodReward> pair in GoldenGoodRewards) {
      pair.Value.Save(serializer);
    }
  }

  public void PopReward(Action<string, string> completed) {
    PopRewardInternal(completed, 0);
  }

  /// <summary>
  /// Each retry path adds one to retry, so at most four loads run (retry 0 to 3), and the call that
  /// reaches 4 reports failure.
  /// </summary>
  private void PopRewardInternal(Action<string, string> completed, int retry) {
    if (retry == MaxRetries) {
      completed(null, "PopReward failed for too many retries.");
      return;
    }
    
    // Because the dictionary is sorted, this picks the unpopped reward with the lowest key.
    PlayerGoldenGoodReward found = GoldenGoodRewards.Where(pair => !pair.Value.HasBeenPopped).Select(pair => pair.Value).FirstOrDefault();
    if (found == null) {
      completed(null, "No Rewards to pop");
    } else {
      _bigDb.Load(TableName, found.DbKey, delegate(DatabaseObject obj) {
        // A missing row is dropped locally, and a row already popped in the database is marked
        // popped locally. Both cases retry with the next candidate.
        if (obj == null) {
          GoldenGoodRewards.Remove(found.DbKey);
          PopRewardInternal(completed, ++retry);
        } else if (obj.Contains("HasBeenPopped") && obj.GetBool("HasBeenPopped")) {
          found.SetPopped();
          PopRewardInternal(completed, ++retry);
        } else {
          obj.Set("HasBeenPopped", true);
          // A StaleVersion or InvalidBigDBKey error from this save means the row changed or
          // vanished after it was loaded, so the search restarts. Any other error ends it.
          obj.Save(true, false, delegate {
            found.SetPopped();
            completed(found.DbKey, string.Empty);
          }, delegate(PlayerIOError err) {
            if (err.ErrorCode == ErrorCode.StaleVersion || err.ErrorCode == ErrorCode.InvalidBigDBKey) {
              PopRewardInternal(completed, ++retry);
            } else {
              completed(null, err.ToString());
            }
          });
        }
      }, delegate(PlayerIOError err) {
        completed(null, err.ToString());
      });
    }
  }

  /// <summary>
  /// Matches each requested good against popped rewards in key order and removes one occurrence per
  /// match, so a repeated good needs as many distinct rewards. Example: goods A, A, B with popped
  /// rewards k1 A, k2 B, k3 A returns k1, k2, k3. Without k3, one A is left over and the result is
  /// null.
  /// </summary>
  public List<string> GatherRewards(IEnumerable<string> goods) {
    List<string> remainingGoods = new List<string>(goods);
    List<PlayerGoldenGoodReward> foundRewards = new List<PlayerGoldenGoodReward>(remainingGoods.Count);
    foreach (KeyValuePair<string, PlayerGoldenGoodReward> pair in GoldenGoodRewards) {
      if (!pair.Value.HasBeenPopped) {
        continue;
      }
      if (remainingGoods.Contains(pair.Value.Good)) {
        foundRewards.Add(pair.Value);
        remainingGoods.Remove(pair.Value.Good);
      }
    }
    if (remainingGoods.Count > 0) {
      return null; // do not have enough goods
    }

    List<string> results = new List<string>();
    foreach (PlayerGoldenGoodReward reward in foundRewards) {
      results.Add(reward.DbKey);
    }
    return results;
  }

  /// <summary>
  /// A null or empty good counts every popped reward.
  /// </summary>
  public int CalculateNumberPopped(string good = null) {
    int count = 0;
    bool considerAll = string.IsNullOrEmpty(good);
    foreach (KeyValuePair<string, PlayerGoldenGoodReward> pair in GoldenGoodRewards) {
      if (!pair.Value.HasBeenPopped) {
        continue;
      }
      if (!considerAll && (good != pair.Value.Good)) {
        continue;
      }
      ++count;
    }
    return count;
  }

  public void ConsumeRewards(IEnumerable<string> dbKeys, Action<bool, string> completed) {
    string[] keys = dbKeys.ToArray();
    // An empty key list reports success without a database call.
    if (keys.Length == 0) {
      completed(true, string.Empty);
    } else {
      // Local entries are removed only after the database delete succeeds, so a failure leaves the
      // table unchanged.
      _bigDb.DeleteKeys(TableName, keys, delegate {
        foreach (string dbKey in dbKeys) {
          GoldenGoodRewards.Remove(dbKey);
        }
        completed(true, string.Empty);
      }, delegate(PlayerIOError err) {
        completed(false, err.ToString());
      });
    }
  }
}
