/*
 * Shows one hint goal at a time as a panel that slides in, bounces every five seconds, and leaves
 * with a completion-icon effect before sliding out. Callers call ShowGoal repeatedly. It returns
 * false while an animation runs or while the previous goal is being animated out. A new goal is
 * installed only once _goal has been cleared at the end of AnimateOut. Each animation chain is
 * tracked in _runningAnims. OnDestroy cancels them and nulls the list, so any completion callback
 * that still fires returns early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;

public class HintGoalDisplay : MonoBehaviour
{
	[UsedImplicitly]
	public SpriteText GoalText;
	[UsedImplicitly]
	public UIButton HintButton;
	[UsedImplicitly]
	public PackedSprite CompletedIcon;
	[UsedImplicitly]
	public PackedSprite CheckBox;
	[UsedImplicitly]
	public BTButton Backing;
	[UsedImplicitly]
	public AutoFitBackToText AutoFit;

	/// <summary>
	/// The goal on display; it is set in ShowGoal and cleared only when the slide-out animation
	/// finishes.
	/// </summary>
	private HintGoal _goal;
	private GameUI _gameUI;

	private float _origLocalX;
	private bool _isAnimating;
	/// <summary>
	/// MaxValue means no bounce is scheduled; a finished slide-in or bounce sets it to five seconds
	/// ahead.
	/// </summary>
	private DateTime _nextBounceTime = DateTime.MaxValue;
	private List<EZAnimation> _runningAnims = new List<EZAnimation>();

	void Awake()
	{
        this.HintButton.AddInputDelegate( OnHintButton );
		this.GoalText.gameObject.SetActive( false );
		this.Backing.gameObject.SetActive( false );
        this.CompletedIcon.gameObject.SetActive( false );
		this.CheckBox.gameObject.SetActive( false );

		this._origLocalX = this.gameObject.transform.localPosition.x;
	}

	void Update()
	{
	}

	public bool ShowGoal( HintGoal goal, GameInstance gameInstance, GameUI gameUI )
	{
		this._gameUI = gameUI;

		// All state changes wait until the running animation finishes; the caller sees false and
		// must try again.
		if ( this._isAnimating )
			return false;

		if ( !ReferenceEquals( this._goal, goal ) )  // need a new display
		{
            if ( _goal != null )
			{
				// The old goal has to leave first; once AnimateOut finishes and clears _goal, a
				// later call shows the new goal.
				this.AnimateOut();
				return false;
			}

			this._goal = goal;
			string goalText = goal.DisplayText( gameInstance, gameUI );
			this.GoalText.Text = goalText;

			//Keep the max off players at 5 so the action chat won't fill up
			if ( gameInstance.Game.Players.Length < 6 )
			{
				LanleVo.Simulation.PlayerActionChat playerAction = new LanleVo.Simulation.PlayerActionChat( gameInstance.LocalPlayer,
					string.Format("<Starting to work on the goal: \n\"{0}\">", goalText), false, null );
				Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction( playerAction );
			}

			// Without a help link the hint button is hidden and the backing keeps 20 pixels of
			// bottom padding instead of the 35 that leave room for the button.
			if ( string.IsNullOrEmpty( goal.HintGoalDesc.HelpURL ) )
            {
			    this.HintButton.gameObject.SetActive( false );
				this.AutoFit.PaddingBottomRight.y = 20;
			}
			else
            {
			    this.HintButton.gameObject.SetActive( true );
				this.AutoFit.PaddingBottomRight.y = 35;
            }

			this.AutoFit.AdjustBack();

			this.AnimateIn();
		}
		else if ( DateTime.UtcNow >= this._nextBounceTime )
		{
			// Two chained moves make the bounce: down 20 pixels in 0.5 s, then back up in 0.5 s
			// with a bounce ease. The next bounce is scheduled only when both are done.
			this._nextBounceTime = DateTime.MaxValue;
			Vector3 pos = this.gameObject.transform.localPosition;
			Vector3 to = new Vector3( GetXPos(), -20, pos.z );
			Vector3 from = new Vector3( GetXPos(), 0, pos.z  );
			this._isAnimating = true;
			this._runningAnims.Add(
				AnimatePosition.Do( this.gameObject, EZAnimation.ANIM_MODE.FromTo,
					from,
					to,
					EZAnimation.quadraticIn,
					0.5f, 0, null,
					( anim ) =>
					{
						if ( this._runningAnims == null )
							return;
						this._runningAnims.Remove( anim );
						this._runningAnims.Add(
						AnimatePosition.Do( this.gameObject, EZAnimation.ANIM_MODE.FromTo,
							to,
							from,
							EZAnimation.bounceOut,
							0.5f, 0, null,
							( anim2 ) =>
							{
								if ( this._runningAnims == null )
									return;
								this._runningAnims.Remove( anim2 );
								this._isAnimating = false;
								this._nextBounceTime = DateTime.UtcNow.AddSeconds( 5 );
							} ) );
					}
				)
			);
		}

		return true;
	}

	private int GetXPos()
	{
		float minPos = float.MaxValue;
		// Finds the leftmost active tab back button, then steps back by the backing width so the
		// panel would end at that button.
		Array.ForEach( Globals.NavPanel.NavPanelTab.TabGroupBackButtons, ( button ) =>
		{
			if ( button.gameObject.activeSelf )
			{
				minPos = Mathf.Min( minPos, button.gameObject.transform.position.x );
			}
		} );

		minPos -= this.AutoFit.Back.width;

		minPos += Screen.width / 2;

		// The panel never goes left of its starting x; otherwise it sits halfway between that and
		// the limit. For example, a button at 100, width 200 and screen 1024 give 412, and with a
		// starting x of 300 the result is (300 + 412) / 2 = 356.
		if ( minPos < this._origLocalX )
			return (int)this._origLocalX;

		return (int)((this._origLocalX + minPos)/2);
	}


	public void HideGoal()
	{
		// With no goal and nothing moving there is nothing to animate, so the panel is simply
		// turned off; a request made during an animation is ignored.
		if ( this._goal == null && !this._isAnimating )
		{
			this.gameObject.SetActive( false );
			return;
		}

		if ( this._isAnimating )
			return;

		this.AnimateOut();
	}

	private void AnimateIn()
	{
		this.GoalText.gameObject.SetActive( true );
		this.Backing.gameObject.SetActive( true );
        this.CompletedIcon.gameObject.SetActive( true );
		this.CheckBox.gameObject.SetActive( true );

		// Pins the checkbox 34 pixels in from the backing's right edge.
		this.CheckBox.transform.localPosition = new Vector3( Backing.width - 34, -3, -2 );

		Assert.Test( !this._isAnimating );
		this._isAnimating = true;

		// The completed icon stays hidden while the panel slides in; AnimateOut shows it later.
		this.CompletedIcon.gameObject.SetActive( false );

		Vector3 pos = this.gameObject.transform.localPosition;
		Vector3 from = new Vector3( GetXPos(), 60, pos.z );
		Vector3 to = new Vector3( GetXPos(), 0, pos.z );

		this._runningAnims.Add(
			AnimatePosition.Do( this.gameObject, EZAnimation.ANIM_MODE.FromTo,
				from,
				to,
				EZAnimation.expOut,
				2.0f, 0, null,
				( anim ) =>
				{
					if ( this._runningAnims == null )
						return;
					this._runningAnims.Remove( anim );
					this._isAnimating = false;
					this._nextBounceTime = DateTime.UtcNow.AddSeconds( 5 );

					// The goal is told it is visible only after the two-second slide-in ends, and
					// the first bounce is due five seconds later.
					if ( this._goal != null )
						this._goal.OnShow();
				}
			)
		);
	}

	private void AnimateOut()
	{
		Assert.Test( !this._isAnimating );
		this._isAnimating = true;
		Vector3 pos = this.gameObject.transform.localPosition;
		Vector3 to = new Vector3( GetXPos(), 60, pos.z );
		Vector3 from = new Vector3( GetXPos(), pos.y, pos.z );

		// The exit runs in three steps: the completed icon shrinks from 3x to normal size, a
		// half-second crash effect plays on it, and then the panel slides up to y 60.
		this._runningAnims.Add(
			AnimateScale.Do( this.CompletedIcon.gameObject, EZAnimation.ANIM_MODE.FromTo,
				new Vector3( 3, 3, 1 ),
				new Vector3( 1, 1, 1 ),
				EZAnimation.expIn,
				1.0f, 0, null,
				( anim ) =>
				{
					if ( this._runningAnims == null )
						return;
					this._runningAnims.Remove( anim );
					this._runningAnims.Add(
					Crash.Do( this.CompletedIcon.gameObject, new Vector3( 5, 5, 0 ), 0.5f, 0, null,
						( anim2 ) =>
						{
							if ( this._runningAnims == null )
								return;
							this._runningAnims.Remove( anim2 );
							this._runningAnims.Add( 
							AnimatePosition.Do( this.gameObject, EZAnimation.ANIM_MODE.FromTo,
								from,
								to,
								EZAnimation.expIn,
								1.0f, 0, null,
								( anim3 ) =>
								{
									if ( this._runningAnims == null )
										return;
									this._runningAnims.Remove( anim3 );
									// Clearing the goal only here keeps ShowGoal from installing
									// the next goal until the panel is fully off screen.
									this._goal = null;
									this._isAnimating = false;
								}
							) );
						}
					) );
				}
			)
		);

        // The icon is turned on as soon as its scale animation is queued, so the first animated
        // frame shows it at 3x.
        this.CompletedIcon.gameObject.SetActive( true );
	}

	private void OnHintButton( ref POINTER_INFO ptr )
	{
		if ( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP )
		{
			var gameUI = Globals.WindowMgr.GetMainWindow() as GameUI;
			Assert.Test( gameUI != null, "gameUI != null" );
			// The hint button is only active when the goal has a help link, so the tap opens that
			// link and then records a help-shown event under the goal's key.
			gameUI.OpenHelpPage( this._goal.HintGoalDesc.HelpURL );

			KontagentApi.Instance.TrackCustomEvent( this._goal.HintGoalDesc.Key, new KontagentApi.CustomEventParams {subtype1 = "help", subtype2 = "shown"}, string.Empty );
		}
	}

	[UsedImplicitly]
	void OnDestroy()
	{
		// Cancels from the end of the list, since a cancelled animation's callback may remove it
		// from the list; clearing the list afterwards stops all later callbacks.
		for ( int i = this._runningAnims.Count - 1; i >= 0; i-- )
		{
			EZAnimator.instance.Cancel( this._runningAnims[i] );
		}
		this._runningAnims = null;
	}
}
