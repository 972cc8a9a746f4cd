/*
 * Fills one row of the boss-selection list, either for a boss map held in inventory or for an
 * existing game that can be joined or was offered by invitation. Each Init overload writes the
 * row's labels and star display once. Update re-reads the map description every frame to set the
 * required-map icon and to rebuild the timer text from the stored end time or invite expiry. A
 * click hands the row's key or game ID back to the owning SelectBossPanel.
 */
using System;
using UnityEngine;
using LanleVo.Simulation;
using JetBrains.Annotations;

public class SelectBossEntry : MonoBehaviour
{
    public SpriteText BossName;
    public SpriteText SlotsFilled;
    public SpriteText InviteText;
    public SpriteText TimeRemaining;
    public BTButton Background;
    public BTButton Button;
    public SpriteText Difficulty;
    public PackedSprite MoteIcon;
    public PackedSprite[] Stars;
    public MouseoverGoal[] StarMouseovers;

    /// <summary>
    /// Set by Init and used by OnClick, so Init must run before the row can be clicked.
    /// </summary>
    private SelectBossPanel _parent;
    private GameDescription _gameDescription;
    private MapShortDesc _mapDesc;

    private DateTime _gameOverTime;
    private DateTime _inviteExpires;
    private int _numPlayers;
    private string _invitedBy;
    /// <summary>
    /// Only set by the inventory overload; a row built from a game leaves it null and relies on
    /// _gameDescription instead.
    /// </summary>
    private string _keyID;

    public void Init(string keyID, LanleVo.Simulation.MapShortDesc mapDescription, PrinceDescription prince, LanleVo.Simulation.Config config, int index, SelectBossPanel parent)
    {
        // Every odd-indexed row has its "Back" child button set to the disabled state.
        if (index % 2 == 1)
        {
            GameObject back = transform.Find("Back").gameObject;
            back.GetComponent<BTButton>().SetControlState(UIButton.CONTROL_STATE.DISABLED);
        }

        _keyID = keyID;
        _mapDesc = mapDescription;
        // Zero players makes Update show the map's full GameLength rather than a countdown.
        _numPlayers = 0;

        Difficulty.Text = "Level " + _mapDesc.Level + " (" + config.MapDescMgr.GetDifficultyFromLevel(_mapDesc.Level) + ")";
        BossName.Text = "Map to the " + _mapDesc.DisplayName;
        SlotsFilled.Text = "Use Map";
        // For an unused map, the end time is simply now plus the map's length.
        _gameOverTime = DateTime.UtcNow + _mapDesc.GameLength;
        _parent = parent;

        if (InviteText != null )
        {
            InviteText.Text = "The map will be destroyed when you use it.";
        }

        Button.scriptWithMethodToInvoke = this;
        Button.methodToInvoke = "OnClick";

        // Stars[i] and StarMouseovers[i] are indexed together, so StarMouseovers must be at least
        // as long as Stars.
        int numStarsEarned = prince.StarsEarnedForMap(_mapDesc.Key);

        for (int i = 0; i < Stars.Length; ++i)
        {
            if (i < mapDescription.MapGoalDescs.Count)
            {
                StarMouseovers[i].SetGoal(mapDescription.MapGoalDescs[i]);
            }
            else
            {
                StarMouseovers[i].enabled = false;
            }

            if (i < numStarsEarned )
            {
                Stars[i].PlayAnim(0, 1);
                Stars[i].PauseAnim();
            }
            else
            {
                // Past index 2, only the first unearned slot is drawn empty; later ones get 100
                // added to z. For example, with 5 stars and 3 earned, stars 0-2 are filled, star 3
                // is empty, and star 4 is moved.
                if (i > 2 && (i - numStarsEarned > 0))
                {
                    Stars[i].transform.position -= new Vector3(0, 0, -100);
                }
                else
                {
                    Stars[i].PlayAnim(0, 0);
                    Stars[i].PauseAnim();
                }
            }
        }
    }

    public void Init(GameDescription gameDescription, PrinceDescription prince, LanleVo.Simulation.Config config, int index, SelectBossPanel parent)
    {
        if (index % 2 == 1)
        {
            GameObject back = transform.Find("Back").gameObject;
            back.GetComponent<BTButton>().SetControlState(UIButton.CONTROL_STATE.DISABLED);
        }

        _mapDesc = gameDescription.MapShortDesc;
        Assert.Test(_mapDesc != null, "_mapDesc != null");

        _gameDescription = gameDescription;
        // Mentors are excluded, so the "Join x/y" count and the countdown choice in Update use
        // real players only.
        _numPlayers = gameDescription.Princes.Count - gameDescription.NumPrinceMentors;

        Difficulty.Text = "Level " + _mapDesc.Level + " (" + config.MapDescMgr.GetDifficultyFromLevel(_mapDesc.Level) + ")";
        BossName.Text = _mapDesc.DisplayName;
        SlotsFilled.Text = string.Format("Join {0}/{1}", _numPlayers, _gameDescription.MapShortDesc.NumJoinablePlayers);
        // A running game ends at its start time plus its length, and Update counts down to that.
        _gameOverTime = gameDescription.StartTime + gameDescription.GameLength;
        _parent = parent;
        _invitedBy = gameDescription.InvitedBy;
        _inviteExpires = gameDescription.InviteExpires;

        if ( InviteText != null && !string.IsNullOrEmpty(_invitedBy) )
        {
            InviteText.Text = _invitedBy + " has invited you to join in";
        }

        Button.scriptWithMethodToInvoke = this;
        Button.methodToInvoke = "OnClick";

        int numStarsEarned = prince.StarsEarnedForMap(_gameDescription.MapShortDesc.Key);

        for (int i = 0; i < Stars.Length; ++i)
        {
            // A StartTime of MinValue is read as not started, so the map's own goal descriptions
            // are shown; after the start, the game's goals are used.
            if (gameDescription.StartTime == DateTime.MinValue)
            {
                if (i < gameDescription.MapShortDesc.MapGoalDescs.Count)
                {
                    StarMouseovers[i].SetGoal(gameDescription.MapShortDesc.MapGoalDescs[i]);
                }
                else
                {
                    StarMouseovers[i].enabled = false;
                }
            }
            else
            {
                if (i < gameDescription.Goals.Count)
                {
                    StarMouseovers[i].SetGoal(gameDescription.Goals[i]);
                }
                else
                {
                    StarMouseovers[i].enabled = false;
                }
            }


            if (i >= numStarsEarned)
            {
                // This uses the same rule as the other overload: with 1 earned, star 0 is filled,
                // stars 1 and 2 are empty, and stars 3 and up get 100 added to z.
                if (i > 2 && (i - numStarsEarned > 0))
                {
                    Stars[i].transform.position -= new Vector3(0, 0, -100);
                }
                else
                {
                    Stars[i].PlayAnim(0, 0);
                    Stars[i].PauseAnim();
                }
            }
            else
            {
                Stars[i].PlayAnim(0, 1);
                Stars[i].PauseAnim();
            }
        }
    }

    [UsedImplicitly]
    private void Update()
    {
        if (_mapDesc != null)
        {
            var configurationPropertyBag = Globals.ConnectionMgr.LibraryConfig;
            var mapDescMgr = configurationPropertyBag.MapDescMgr;
            // This is looked up every frame, so the icon follows any change in the library config.
            var isRequiredMap = mapDescMgr.IsRequiredMap(null, _mapDesc.Key);

            if (isRequiredMap)
            {
                if( MoteIcon != null )
                {
                    MoteIcon.PlayAnim( "Tutorial" );
                    MoteIcon.PauseAnim();
                }
            }
            else if( MoteIcon != null )
            {
                MoteIcon.StopAnim();
            }
        }

        if (_mapDesc == null)
        {
            TimeRemaining.Hide( true );
            return;
        }

        // A map counts as closing only if it is timed and lasts under 100 days; longer or untimed
        // maps show elapsed time instead.
        bool _isClosingMap = (_mapDesc.TimedGame && _mapDesc.GameLength.TotalDays < 100);

        if (_mapDesc.ShowTimer)
        {
            TimeRemaining.Hide( false );

            if (!_isClosingMap)
            {
                TimeSpan timeToBeatBoss = new TimeSpan();

                if (_gameDescription != null)
                {
                    // Inventory rows have no game, so they show a zero elapsed time.
                    timeToBeatBoss = _gameDescription.TimeToBeatBoss();
                }

                TimeRemaining.Text = timeToBeatBoss.ToPurtyString() + " passed";
            }
            else
            {
                TimeSpan timeLeft;

                // If we are joining the game, use the time in-game to show the remaining time
                if (_numPlayers > 0)
                {
                    timeLeft = _gameOverTime - DateTime.UtcNow;
                }
                // Otherwise, show the full time of the game
                else
                {
                    timeLeft = _mapDesc.GameLength;
                }

                // An invitation overrides both cases above, and the countdown runs to the invite's
                // expiry.
                if ( !string.IsNullOrEmpty( _invitedBy ) )
                {
                    timeLeft = _inviteExpires - DateTime.UtcNow;
                }

                string timeText = string.Empty;

                // Parts are appended largest first. For example, 2 days 3 hours 0 minutes gives "2
                // days and 3 hours left". Once timeLeft is negative, every component is negative
                // and the text stays empty.
                if (timeLeft.Days > 0)
                {
                    timeText += timeLeft.Days + " days ";

                    if( timeLeft.Hours != 0 || timeLeft.Minutes != 0 )
                    {
                        timeText += "and ";
                    }
                }

                if (timeLeft.Hours > 0)
                {
                    timeText += timeLeft.Hours + " hours ";

                    if (timeLeft.Minutes == 0)
                    {
                        timeText += "left";
                    }
                    else
                    {
                        timeText += "and ";
                    }
                }

                if (timeLeft.Minutes > 0)
                {
                    timeText += timeLeft.Minutes + " minutes left";
                }

                if ( string.IsNullOrEmpty(_invitedBy) )
                {
                    TimeRemaining.Text = timeText;
                }
                else
                {
                    TimeRemaining.Text = timeText + " to accept";
                }
            }          
        }
        else
        {
            TimeRemaining.Hide( true );
        }
    }

    [UsedImplicitly]
    private void OnClick()
    {
        // Only inventory rows lack a game description, and they must carry a key so the parent can
        // use the map.
        if (_gameDescription == null)
        {
            Assert.Test(!string.IsNullOrEmpty(_keyID), "!string.IsNullOrEmpty(_keyID)");
            _parent.OnClick(_keyID);
        }
        else
        {
            _parent.OnClick(_gameDescription.GameID, _gameDescription.MapShortDesc.Key);
        }
    }
}
