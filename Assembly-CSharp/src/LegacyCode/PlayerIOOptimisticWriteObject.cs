/*
 * Base for objects written to BigDB with optimistic saves. AttemptSave reports Success, Error or
 * Retry. On StaleVersion it reloads the row into Obj, so a subclass can reapply its change and
 * call again.
 */
using System;
using PlayerIOClient;

public class PlayerIOOptimisticWriteObject {
  private const int MaxRetries = 4;
  protected enum LevelSaveResult { Error, Success, Retry }

  private readonly BigDB _bigDb;
  private readonly string _tableName;

  protected PlayerIOOptimisticWriteObject(BigDB bigDb, DatabaseObject obj, string tableName) {
    _bigDb = bigDb;
    Obj = obj;
    _tableName = tableName;
  }

  protected DatabaseObject Obj { get; private set; }

  protected void AttemptSave(Action<LevelSaveResult, string> completed) {
    // A save error other than StaleVersion, or a failed reload, yields Error with the save error's
    // text.
    Obj.Save(true, false, delegate {
      completed(LevelSaveResult.Success, string.Empty);
    }, delegate(PlayerIOError error) {
      if (error.ErrorCode == ErrorCode.StaleVersion) {
        _bigDb.Load(_tableName, Obj.Key, delegate(DatabaseObject newObj) {
          Obj = newObj;
          completed(LevelSaveResult.Retry, string.Empty);
        }, delegate (PlayerIOError loadError) {
          completed(LevelSaveResult.Error, error.ToString());
        });
      } else {
        completed(LevelSaveResult.Error, error.ToString());
      }
    });
  }
}
