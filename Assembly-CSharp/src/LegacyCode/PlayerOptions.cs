/*
 * Holds tutorial progress as a map from name to number and converts it to and from a Serializer
 * stream, a BigDB DatabaseObject and a PlayerIO Message. Each writer emits the count and then the
 * key-value pairs, and the matching reader must consume them in that order.
 */
using System.Collections.Generic;
using PlayerIOClient;

public class PlayerOptions {
  public PlayerOptions() {
    ResetToDefaults();
  }
  
  public Dictionary<string, int> TutorialState { get; private set; }

  public void ResetToDefaults() {
    TutorialState = new Dictionary<string, int>();
  }

  public void Save(Serializer serializer) {
    // A null map is replaced with an empty one, so the count is written as zero.
    if (TutorialState == null) TutorialState = new Dictionary<string, int>();
    serializer.Add(TutorialState.Count);
    foreach (KeyValuePair<string, int> pair in TutorialState) {
      serializer.Add(pair.Key);
      serializer.Add(pair.Value);
    }
  }

  public void Load(Serializer serializer) {
    TutorialState = new Dictionary<string, int>();
    int count = serializer.GetInt();
    for (int i = 0; i < count; i++) {
      string key = serializer.GetString();
      int val = serializer.GetInt();
      // A repeated key in the stream makes Add throw.
      TutorialState.Add(key, val);
    }
  }

  public void CopyToDatabaseObject(DatabaseObject obj) {
    DatabaseObject tutorialState = new DatabaseObject();
    foreach (KeyValuePair<string, int> pair in TutorialState) {
      tutorialState.Set(pair.Key, pair.Value);
    }
    obj.Set("TutorialState", tutorialState);
  }

  public void LoadFromDatabaseObject(DatabaseObject obj) {
    TutorialState = new Dictionary<string, int>();
    if (obj.Contains("TutorialState")) {
      DatabaseObject tutorialState = obj.GetObject("TutorialState");
      // The keys come from the nested object's properties. A missing TutorialState leaves the map
      // empty.
      foreach (string key in tutorialState.Properties) {
        if (TutorialState.ContainsKey(key)) {
          TutorialState[key] += tutorialState.GetInt(key);
        } else {
          TutorialState.Add(key, tutorialState.GetInt(key));
        }
      }
    }
  }

  public void CopyToMessage(Message msg) {
    if (TutorialState == null) TutorialState = new Dictionary<string, int>();
    msg.Add(TutorialState.Count);
    foreach (KeyValuePair<string, int> pair in TutorialState) {
      msg.Add(pair.Key);
      msg.Add(pair.Value);
    }
  }

  /// <summary>
  /// After the count slot, each entry uses two slots, and the returned offset points past them. For
  /// example, count 2 at offset 5 reads keys and values from 6 to 9 and returns 10.
  /// </summary>
  public uint LoadFromMessage(Message msg, uint offset) {
    int count = msg.GetInt(offset++);
    TutorialState = new Dictionary<string, int>();
    for (int i = 0; i < count; i++) {
      TutorialState.Add(msg.GetString(offset++), msg.GetInt(offset++));
    }
    return offset;
  }
}
