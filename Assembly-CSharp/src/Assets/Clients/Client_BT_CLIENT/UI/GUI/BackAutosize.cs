/*
 * Resizes a background sprite to fit a stack of text labels whose contents change at run time.
 * DoPrep forces the sprite, texts and corner objects to start up, then records their first sizes,
 * positions and gaps as the baseline. The texts stay hidden until SetReady is called. Update
 * compares each label's text with the last seen value and relays out only when one has changed.
 * DoLayout restacks the labels with the gaps they started with. It grows the background by the
 * total height change and the widest width change, and moves the bottom-right objects and optional
 * anchor to match.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

public class BackAutosize : MonoBehaviour
{
	[UsedImplicitly]
	public BTButton BackSprite;
	[UsedImplicitly]
	public List<SpriteText> SpriteTexts = new List<SpriteText>();
	[UsedImplicitly]
	public List<GameObject> BottomRightGOs = new List<GameObject>();
	[UsedImplicitly]
	public GameObject BottomAnchorPoint;
	[UsedImplicitly]
	public bool FixupEZScreenPlacement;

	//Done this way intentionally so that we can autosize in Awake and come back to tweaking these values before the first
	//layout in Start
	private Vector2 _origBackSpriteDimensions;
	private float _origTextStartY;
	private Vector3 _origBottomAnchorPoint;
	private bool _hasPrepped;

	/// <summary>
	/// Index-aligned with the sorted SpriteTexts: the gap from the bottom of text i to the top of
	/// text i + 1.
	/// </summary>
	private readonly List<float> _origSpacings = new List<float>();
	private readonly List<Vector3> _origTextPositions = new List<Vector3>();
	private readonly List<Vector2> _origDimensions = new List<Vector2>();
	private readonly List<Vector3> _origBottomRightGOPositions = new List<Vector3>();
	/// <summary>
	/// Starts as empty strings, so the first Update that finds any non-empty text triggers a
	/// layout.
	/// </summary>
	private readonly List<string> _lastTexts = new List<string>();
	private Vector3 _screenOffset = Vector3.zero;

	[UsedImplicitly]
    void Start()
    {
		this.DoPrep();
   	}

	public void DoPrep()
	{
		// Guards against a second run, which would append a second set of baselines to the lists.
		if ( this._hasPrepped )
			return;

		this._hasPrepped = true;
        // Starting the sprite, texts and corner objects first makes their sizes and positions
        // valid before StoreOrigSettings captures them.
        this.BackSprite.Start();
		foreach ( SpriteText spriteText in this.SpriteTexts )
		{
			spriteText.Start();
		}
		foreach ( GameObject br in this.BottomRightGOs )
		{
			br.BroadcastMessage( "Start", SendMessageOptions.DontRequireReceiver );
		}

		this.StoreOrigSettings();

		// The back and texts stay hidden until SetReady, so the caller can place them before they
		// show.
		this.BackSprite.Hide( true );
		foreach ( SpriteText spriteText in this.SpriteTexts )
		{
			spriteText.Hide( true );
		}
		if ( this.BottomAnchorPoint != null )
		{
			this._origBottomAnchorPoint = this.BottomAnchorPoint.transform.localPosition;
		}
	}

	public void SetReady( Vector3 screenOffset )
	{
		this._screenOffset = screenOffset;
		this.BackSprite.Hide( false );
		foreach ( SpriteText spriteText in this.SpriteTexts )
		{
			spriteText.Hide( false );
		}
	}

	/// <summary>
	/// How many pixels wider the back is now than at prep time; YSDiff below gives the same for
	/// height.
	/// </summary>
	public int XSDiff
	{
		get { return (int) ( this.BackSprite.PixelSize.x - this._origBackSpriteDimensions.x ); }
	}
	public int YSDiff
	{
		get { return (int) ( this.BackSprite.PixelSize.y - this._origBackSpriteDimensions.y ); }
	}

	private void StoreOrigSettings()
	{
		this._origBackSpriteDimensions = this.BackSprite.PixelSize;
		foreach ( GameObject br in this.BottomRightGOs )
		{
			this._origBottomRightGOPositions.Add( br.transform.localPosition );
		}

		if ( this.SpriteTexts.Count > 0 )
		{
			// Sorts by descending local y, so index 0 is the topmost label and list order matches
			// the stacking order used by DoLayout.
			this.SpriteTexts.Sort(( st1, st2 ) =>
			{
				if ( st1.transform.localPosition.y > st2.transform.localPosition.y )
					return -1;
				if ( st1.transform.localPosition.y < st2.transform.localPosition.y )
					return 1;
				return 0;
			} );

			this._origTextStartY = this.SpriteTexts[0].transform.localPosition.y;

			//calculate spacings we should have
			for ( int i = 0 ; i < this.SpriteTexts.Count - 1 ; i++ )
			{
				// Y grows upward, so with text 0 at y 0 and height 20 and text 1 at y -25, the gap
				// is -25 - (0 - 20) = -5.
				this._origSpacings.Add( this.SpriteTexts[i + 1].transform.localPosition.y -
					( this.SpriteTexts[i].transform.localPosition.y - this.SpriteTexts[i].PixelSize.y ) );
			}

			//Extend to the actual count; last one is 0 since we don't need to compare text to text
			this._origSpacings.Add( 0 );

			//Store who we are when we start out for rechecking later
			foreach ( SpriteText st in this.SpriteTexts )
			{
				this._origTextPositions.Add( st.transform.localPosition );
				this._origDimensions.Add( st.PixelSize );
				// Each label's baseline is stored at the same index as its spacing, so DoLayout
				// can read all three lists with one index.
				this._lastTexts.Add( string.Empty );
			}
		}
	}

	private void DoLayout()
	{
		float maxXSDiff = 0;
		float ySDiffSum = 0;

		float origYPos = this._origTextStartY;
		for ( int i = 0 ; i < this.SpriteTexts.Count ; i++ )
		{
			SpriteText st = this.SpriteTexts[i];
			Vector2 currPixelSize = st.PixelSize;

			float xSDiff = currPixelSize.x - this._origDimensions[i].x;
			float ySDiff = currPixelSize.y - this._origDimensions[i].y;
			ySDiffSum += ySDiff;
			maxXSDiff = Mathf.Max( xSDiff, maxXSDiff );

			//Adjust the y posistions
			st.transform.localPosition = new Vector3( st.transform.localPosition.x,
				Mathf.Round( origYPos ), st.transform.localPosition.z );
			// Moves down by this label's current height, then adds the original gap; if text 0
			// grows from 20 to 30, text 1 goes to 0 - 30 - 5 = -35.
			origYPos += -st.PixelSize.y + this._origSpacings[i];
		}

		//Adjust the bottom right corners
		for ( int i = 0 ; i < this.BottomRightGOs.Count ; i++ )
		{
			// Corner objects move right by the largest width growth and down by the total height
			// growth, measured from where they started rather than where they are now.
			this.BottomRightGOs[i].transform.localPosition = this._origBottomRightGOPositions[i] + 
				new Vector3( maxXSDiff, -ySDiffSum, 0 );
		}

		//Adjust the back
		float newHeight = this._origBackSpriteDimensions.y + ySDiffSum + ((int)ySDiffSum & 1);
		float newWidth = this._origBackSpriteDimensions.x + maxXSDiff + ((int)maxXSDiff & 1);
		this.BackSprite.SetSizeOnScreen( (int)newWidth, (int)newHeight );
        this.BackSprite.Start();

		if ( this.BottomAnchorPoint != null )
		{//Allow a "anchor" to move with the layout
			this.BottomAnchorPoint.transform.localPosition = this._origBottomAnchorPoint +
				new Vector3( 0, -ySDiffSum, 0 );
		}
	}

	[UsedImplicitly]
	public void Update()
	{
		bool hasDifferences = false;
		//check if there are any changes
		for ( int i = 0 ; i < this.SpriteTexts.Count ; i++ )
		{
			// Records each new text while checking, so the same change does not cause another
			// layout on the next frame.
			if ( this.SpriteTexts[i].Text != this._lastTexts[i] )
			{
				hasDifferences = true;
				this._lastTexts[i] = this.SpriteTexts[i].Text;
			}
		}

		if ( !hasDifferences )
			return;
		
		this.DoLayout();

		if ( this.FixupEZScreenPlacement )
		{
			EZScreenPlacement ezScreenPlacement = this.gameObject.GetComponent<EZScreenPlacement>();
			if ( ezScreenPlacement != null )
			{
				// Sets the screen position so the resized back stays centred on the offset passed
				// to SetReady, whatever its new size.
				ezScreenPlacement.screenPos.x = -(int)( this.BackSprite.sizeOnScreen.x / 2 ) + _screenOffset.x;
				ezScreenPlacement.screenPos.y = (int)( this.BackSprite.sizeOnScreen.y / 2 ) + _screenOffset.y;
				ezScreenPlacement.SetCamera();
			}
		}
	}
}
