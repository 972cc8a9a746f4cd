/*
 * Draws an edge-of-screen marker for a player's base location. Each frame, Update sets a label: a
 * name, a boss name or a time readout. It then projects the location into top-down screen pixels.
 * If the point is off screen, it puts an arrow, the label and a click area on the border of the
 * confining rectangle, facing the target. Tapping the marker focuses the camera on the player, and
 * hovering tints the label. The owner must supply the game instance, rectangle, camera, Player and
 * Loc before the marker can appear.
 */
using System;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public class NavPointer : MonoBehaviour, GameTextParser
{
    /// <summary>
    /// Gap in pixels between the arrow sprite and the label placed beside it.
    /// </summary>
    private const float Padding = 5;

    public PackedSprite Sprite;
    public SpriteText SpriteText;
    public BTButton MouseDetection;
    public EZScreenPlacement ScreenPlacement;
    /// <summary>
    /// Screen-pixel rectangle with y growing downward; its centre is where the direction ray
    /// starts, and the marker is clamped inside it.
    /// </summary>
    private Rect _confiningRect;
    
    public Player Player { get; set; }
    public WorldLoc Loc { get; set; }
    public bool InUse { get; set; }
    public GameInstance GameInstance { get; private set; }

    public void SetGameInstance(GameInstance gameInstance)
    {
        this.GameInstance = gameInstance;
    }

    public string ParseText(string orig, string id, Game game, out string caption)
    {
        caption = null;
        // Text fields using this parser show a fixed text for non-human players and the human
        // player's current score, formatted culture-invariant.
        if (!Player.IsHuman)
        {
            return "Ice Fortress";
        }
        return GameInstance.GameProcessing.ScoreUpdater.GetCurrentScore(Player.PlayerIndex).ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public void SetConfiningRect(Rect rect)
    {
        _confiningRect = rect;
    }

    #region InputHandling
    public void OnInput(ref POINTER_INFO ptr)
    {
        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.MOVE:
                // Hovering tints the label; MOVE_OFF restores white.
                SpriteText.Color = new Color(0.93333334f, 0.8784314f, 0.5372549f, 1f);
                return;
            
            case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
                SpriteText.Color = new Color(1f, 1f, 1f, 1f);
                return;

            case POINTER_INFO.INPUT_EVENT.TAP:
                GameInstance.MasterRenderMgr.CameraController.FocusOnPlayer(GameInstance.Game, Player, true);
                return;
        }
    }
    #endregion

    public void Awake()
    {
        MouseDetection.AddInputDelegate(OnInput);
        ScreenPlacement = GetComponent<EZScreenPlacement>();
    }
    
    public void SetCamera(Camera renderCamera)
    {
        ScreenPlacement.RenderCamera = renderCamera;
        Sprite.RenderCamera = renderCamera;
        SpriteText.RenderCamera = renderCamera;
        MouseDetection.RenderCamera = renderCamera;
    }

    [UsedImplicitly]
    private void Update()
    {
        // With no target, every part is hidden and the click area's object is deactivated so it
        // takes no input.
        if (Loc == null || Player == null)
        {
            Sprite.Hide(true);
            SpriteText.Hide(true);
            MouseDetection.Hide(true);
            MouseDetection.gameObject.SetActive(false);
            return;
        }
        if (GameInstance == null || GameInstance.LocalPlayer == null || !GameInstance.IntroCompleted)
        {
            Sprite.Hide(true);
            SpriteText.Hide(true);
            MouseDetection.Hide(true);
            MouseDetection.gameObject.SetActive(false);
            return;
        }
        var cameraController = GameInstance.MasterRenderMgr.CameraController;
        
        if (Player.IsHuman)
        {
            if (Player.PrinceID == Globals.GameInstance.LocalPlayer.PrinceID)
            {
                // The local player reads "You"; "!" marks an online player and a suffix marks a
                // cheater.
                SpriteText.Text = "You" + (Player.IsOnline ? "!" : string.Empty) + (Player.IsCheater ? " (cheater)" : string.Empty);
            }
            else
            {
                string fullName = GameUiUtil.ExtractNameFromPlayerDisplayName(Player.DisplayName);
                // Other humans show the name extracted from their display name, with the cheater
                // note on its own line.
                string playerName = string.Format("{0}{1}{2}", fullName, (Player.IsOnline ? "!" : string.Empty), (Player.IsCheater ? "\n(cheater)" : string.Empty));
                SpriteText.Text = playerName;
            }
        }
        else
        {
            if (GameInstance.Game.GameIsOver || !GameInstance.Game.MapDesc.ShowTimer)
            {
                string displayName = "Unknown";
                if (GameInstance.Game.MapDesc != null)
                {
                    // The boss shown is looked up by this player's index in the map's boss list;
                    // after a victorious game the name reads as an epitaph.
                    var bossMapDesc = GameInstance.Game.MapDesc.MapBossDescs[Player.PlayerIndex];
                    Assert.Test(bossMapDesc != null, "bossMapDesc != null");
                    displayName = bossMapDesc.BossDesc.DisplayName;
                }
                if (GameInstance.Game.WasVictorious())
                {
                    SpriteText.Text = "Here lies " + displayName;
                }
                else
                {
                    SpriteText.Text = displayName;
                }
            }
            else
            {
                // A timed map shorter than 100 days shows time remaining. A 30-day timed game
                // shows the countdown, while a 200-day or untimed one shows the time to beat the
                // boss.
                bool isTimed = GameInstance.Game.MapDesc.TimedGame && GameInstance.Game.MapDesc.GameLength.TotalDays < 100;
                if (isTimed)
                {
                    SpriteText.Text = GameInstance.Game.TimeRemaining.ToShortString();
                }
                else
                {
                    SpriteText.Text = GameInstance.Game.GameDescription.TimeToBeatBoss().ToShortString();
                }
            }
            
        }

        // Converts to top-left-origin pixels: the position is made camera-relative, x is shifted
        // by half the width, and y is flipped. On a 1920x1080 screen, a point 100 right and 50
        // above the camera's position becomes (1060, 490).
        var pos = CameraController.WorldToGlobalScreen(cameraController.NearestWorldLoc(Loc, false));
        pos -= cameraController.transform.position;
        pos.x += Screen.width / 2f;
        pos.y = Screen.height / 2f - pos.y;

        var origin = new Vector2((_confiningRect.xMin + _confiningRect.xMax) / 2, (_confiningRect.yMin + _confiningRect.yMax) / 2);
        var target = new Vector2(pos.x, pos.y);

        // A strictly on-screen target needs no pointer, so everything is hidden.
        if (target.x > 0 && target.y > 0 && target.x < Screen.width && target.y < Screen.height)
        {
            Sprite.Hide(true);
            SpriteText.Hide(true);
            MouseDetection.Hide(true);
            MouseDetection.gameObject.SetActive(false);
            return;
        }

        Sprite.Hide(false);
        SpriteText.Hide(false);
        MouseDetection.Hide(false);
        MouseDetection.gameObject.SetActive(true);

        // Unit direction from the rectangle's centre toward the target; the ray along it finds the
        // border point.
        var d = target - origin;
        d.Normalize();

        float t;
        int xOff = 0;
        int yOff = 0;
        SpriteRoot.ANCHOR_METHOD anchor;
        // The dominant axis picks which border is hit, plus the arrow frame, the anchor and the
        // side of the label. For example, with origin (960,540), xMax 1900 and d=(0.8,0.6):
        // t=(1900-960)/0.8=1175, frame 2, MIDDLE_RIGHT, and the label moves left.
        if (Mathf.Abs(d.x) > Mathf.Abs(d.y))
        {
            if (d.x < 0)
            {
                Sprite.PlayAnim(0, 1);
                t = (_confiningRect.xMin - origin.x) / d.x;
                anchor = SpriteRoot.ANCHOR_METHOD.MIDDLE_LEFT;
                xOff = 1;
            }
            else
            {
                Sprite.PlayAnim(0, 2);
                t = (_confiningRect.xMax - origin.x) / d.x;
                anchor = SpriteRoot.ANCHOR_METHOD.MIDDLE_RIGHT;
                xOff = -1;
            }
            
        }
        else
        {
            if (d.y < 0)
            {
                Sprite.PlayAnim(0, 3);
                t = (_confiningRect.yMin - origin.y) / d.y;
                anchor = SpriteRoot.ANCHOR_METHOD.UPPER_CENTER;
                yOff = 1;
            }
            else
            {
                Sprite.PlayAnim(0, 0);
                t = (_confiningRect.yMax - origin.y) / d.y;
                anchor = SpriteRoot.ANCHOR_METHOD.BOTTOM_CENTER;
                yOff = -1;
            }
        }
        // PlayAnim selects the direction frame and pausing holds it as a still image.
        Sprite.PauseAnim();

        // The other coordinate can overshoot near corners (540+0.6*1175=1245 in the example
        // above), so both are clamped back onto the rectangle.
        var x = Mathf.Clamp(origin.x + d.x * t, _confiningRect.xMin, _confiningRect.xMax);
        var y = Mathf.Clamp(origin.y + d.y * t, _confiningRect.yMin, _confiningRect.yMax);

        // The label is pushed inward by the arrow's size plus padding along the chosen axis; y is
        // negated because local up points opposite to top-down screen y.
        float xSignX = xOff * (Sprite.PixelSize.x + Padding);
        float xSignY = yOff * (Sprite.PixelSize.y + Padding);
        SpriteText.transform.localPosition = new Vector3(xSignX, -xSignY);

        Sprite.SetAnchor(anchor);
        SpriteText.SetAnchor(anchor);
        MouseDetection.SetAnchor(anchor);
        // The click area spans the label plus the offset, so the arrow and the label are both
        // clickable.
        MouseDetection.SetSize(SpriteText.PixelSize.x + Mathf.Abs(xSignX), SpriteText.PixelSize.y + Mathf.Abs(xSignY));

        // y is negated back to the placement's convention, and both coordinates are rounded to
        // whole pixels.
        ScreenPlacement.screenPos = new Vector3(Mathf.Round(x), -Mathf.Round(y), 0);
        ScreenPlacement.PositionOnScreen();
    }
}
