/*
 * Shows the local player's score for the current cycle and their rank among all players, and
 * supplies the "CurrentHaul" text for the game's text parsing. Update finds the GameInstance
 * object by name lazily, waits for a local player, then rebuilds the ranked label every frame.
 */
using System;
using System.Collections.Generic;
using LanleVo.Simulation;
using UnityEngine;

public class PlayerIncomePanel : MonoBehaviour, GameTextParser {

  private GameInstance _gameInstance;
  private Game _game;
  private Player _localPlayer;

  private SpriteText _label;
  private SpriteText _text;

  /// <summary>
  /// Returns the original text unchanged until a game instance and a local player exist; only the
  /// "CurrentHaul" key is replaced.
  /// </summary>
  public string ParseText(string orig, string key, Game game, out string caption) {
    caption = null;
    if (_gameInstance == null) {
      return orig;
    }

    if (_gameInstance.LocalPlayer == null) {
      return orig;
    }

    if (key == "CurrentHaul") {
      return string.Format("{0} gold earned last cycle", _gameInstance.LocalPlayer.CycleScore);
    }

    return orig;
  }

  void Start() {
    _label = transform.Find("Label").GetComponent<SpriteText>();
    _text = transform.Find("Bar/Text").GetComponent<SpriteText>();
    _label.Text = "Your Income";
    _text.Text = string.Empty;
  }

  void Update() {
    if (_gameInstance == null) {
      GameObject gameObject = GameObject.Find("GameInstance");
      if (gameObject != null) {
        _gameInstance = gameObject.GetComponent<GameInstance>();
        _game = _gameInstance.Game;
      }
    }

    if (_game == null || _gameInstance == null) {
      return;
    }

    if (_localPlayer == null) {
      if (_gameInstance.LocalPlayer != null)
        _localPlayer = _gameInstance.LocalPlayer;
      else
        return;
    }

    string label = "Current Haul ";

    // Sorts a copy, highest CycleScore first. Tied players compare equal, and List.Sort is not
    // stable, so their order is not fixed.
    List<Player> players = new List<Player>(_game.Players);
    players.Sort(delegate(Player p1, Player p2) {
      if (p1.CycleScore > p2.CycleScore)
        return -1;
      else if (p1.CycleScore < p2.CycleScore)
        return 1;
      else
        return 0;
    });

    // Rank is the local player's 1-based position in the sorted copy; if that player is not in the
    // list, it becomes the player count plus one.
    int rank = 1;
    foreach (Player p in players) {
      if (p == _localPlayer)
        break;
      rank++;
    }

    label += "(";
    label += rank.ToString();
    // Only ranks 1, 2 and 3 get their own suffixes; every other rank gets "th".
    switch (rank) {
      case 1:
        label += "st";
        break;
      case 2:
        label += "nd";
        break;
      case 3:
        label += "rd";
        break;
      default:
        label += "th";
        break;
    }
    label += ")";

    _label.Text = label;
    _text.Text = _localPlayer.CycleScore.ToString();
  }
}
