/*
 * Init stores the block's origin and size, finds the child mesh components and builds the base
 * mesh, and it must run before Update does anything. Each Update compares the creep grid's change
 * tick with the last one seen; on a change it rebuilds the shared cell-info array, hands it to the
 * border and flower meshes and marks the colours dirty. A dirty flag, also set by SetGhostCreep,
 * recolours every cell and passes the colours to the base mesh, so moving the ghost never rebuilds
 * the territory data.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

// One block of terrain (TerrainRenderMgr makes them): its meshes (the coloured ground, the player and snow
// borders, the flowers) are rebuilt from the world's creep grid whenever the territories or the ghost creep change.
public class TerrainRenderObject : MonoBehaviour
{
	[UsedImplicitly]
	public Texture2D TransitionAtlas;
	[UsedImplicitly]
	public Rect[] TransitionAtlasUVs;
	[UsedImplicitly]
	public Color[] PlayerColors = new Color[ 0 ];
	[UsedImplicitly]
	public Color NeutralColor = Color.white;
	[UsedImplicitly]
	public Color GhostCanPlaceColor = new Color( 0f, 1f, 0f );
	[UsedImplicitly]
	public Color GhostCannotPlaceColor = new Color( 1f, 0f, 0f );

	public void Init( World world, int baseCellX, int baseCellY, int size )
	{
		_world = world;
		_baseCellX = baseCellX;
		_baseCellY = baseCellY;
		_size = size;
		// Makes the first Update that has grid cells rebuild, unless the grid itself reports
		// int.MinValue.
		_lastChangedTick = int.MinValue;

		var baseMeshes = GetComponentsInChildren<TerrainBaseMeshObject>( true );
		var flowerMeshes = GetComponentsInChildren<FlowerMeshObject>( true );
		// Inactive children are searched too; only the first base and first flower mesh are used,
		// while every border mesh is kept.
		_baseMesh = baseMeshes.Length > 0 ? baseMeshes[ 0 ] : null;
		_borderMeshes = GetComponentsInChildren<PlayerBorderMeshObject>( true );
		_flowerMesh = flowerMeshes.Length > 0 ? flowerMeshes[ 0 ] : null;

		if ( _baseMesh != null )
		{
			_baseMesh.BuildMesh( size, baseCellX, baseCellY );
		}
	}

	public void SetGhostCreep( int x, int y, int radius, bool canPlace, bool anyPlayer )
	{
		_ghostX = x;
		_ghostY = y;
		_ghostRadius = radius;
		_ghostCanPlace = canPlace;
		_ghostAnyPlayer = anyPlayer;
		// Only the colours change, so the next Update recolours without rebuilding the cell infos
		// or the border meshes.
		_dirty = true;
	}

	[UsedImplicitly]
	private void Update()
	{
		// There is nothing to read before Init or while the creep grid has no cells.
		if ( _world == null || _world.CreepGrid.RawCells == null )
		{
			return;
		}

		if ( _world.CreepGrid.LastChangedTick != _lastChangedTick )
		{
			_lastChangedTick = _world.CreepGrid.LastChangedTick;
			// The cell infos are rebuilt before the border and flower meshes read them, and they
			// are recoloured later in this same Update.
			BuildCellInfos();
			_dirty = true;

			foreach ( var border in _borderMeshes )
			{
				border.RebuildMesh( _world, _size, _baseCellX, _baseCellY, _cellInfos, TransitionAtlas, TransitionAtlasUVs );
			}
			if ( _flowerMesh != null )
			{
				_flowerMesh.RebuildMesh( _world, _size, _baseCellX, _baseCellY, _cellInfos, TransitionAtlas, TransitionAtlasUVs );
			}
		}

		if ( _dirty )
		{
			_dirty = false;
			ColorCells();
			if ( _baseMesh != null )
			{
				_baseMesh.UpdateColors( _size, _baseCellX, _baseCellY, _cellInfos );
			}
		}
	}

	// The cells cover the world and, wrapped, whatever part of the last block runs past its edge.
	private void BuildCellInfos()
	{
		var xs = _world.XSize;
		var ys = _world.YSize;
		var players = Globals.GameInstance != null && Globals.GameInstance.Game != null ? Globals.GameInstance.Game.Players : null;

		// Reaches one cell past the block's far edge, which can run past the world: a world 64
		// wide with a block at 60 of size 8 gives 69 columns, and the extra ones repeat columns
		// 0..4 by modulo below.
		var infoXS = Mathf.Max( xs, _baseCellX + _size + 1 );
		var infoYS = Mathf.Max( ys, _baseCellY + _size + 1 );
		_cellInfos = new TerrainCellInfo[ infoXS, infoYS ];

		var areaCodes = new int[ xs, ys ];
		var distances = new int[ xs, ys ];
		var edge = new Queue<int>();
		for ( var x = 0; x < xs; x++ )
		for ( var y = 0; y < ys; y++ )
		{
			var playerIndex = _world.CreepGrid.GetPlayerIndex( x, y );
			var isComputer = players != null && playerIndex >= 0 && playerIndex < players.Length && !players[ playerIndex ].IsHuman;
			// Player 2 gives 4 as a human and 5 as a computer; an unowned cell gives -1. With no
			// game players known, every owner counts as human.
			areaCodes[ x, y ] = playerIndex < 0 ? -1 : playerIndex * 2 + ( isComputer ? 1 : 0 );
			distances[ x, y ] = -1;
		}

		// Cells next to another territory are at distance 1; the rest count outwards from them.
		for ( var x = 0; x < xs; x++ )
		for ( var y = 0; y < ys; y++ )
		{
			// Neighbours wrap around the world's edges by modulo, so cells on opposite edges count
			// as adjacent.
			if ( areaCodes[ x, y ] != areaCodes[ ( x + 1 ) % xs, y ] || areaCodes[ x, y ] != areaCodes[ ( x + xs - 1 ) % xs, y ] ||
				areaCodes[ x, y ] != areaCodes[ x, ( y + 1 ) % ys ] || areaCodes[ x, y ] != areaCodes[ x, ( y + ys - 1 ) % ys ] )
			{
				distances[ x, y ] = 1;
				edge.Enqueue( x + y * xs );
			}
		}
		// Breadth-first search: each cell gets one more than the neighbour it was reached from, so
		// a cell two steps inside a border gets 3. If the whole world is one area, no cell is at
		// an edge and every distance stays -1.
		while ( edge.Count > 0 )
		{
			var cell = edge.Dequeue();
			var cx = cell % xs;
			var cy = cell / xs;
			foreach ( var next in new[] { new Vector2( ( cx + 1 ) % xs, cy ), new Vector2( ( cx + xs - 1 ) % xs, cy ),
				new Vector2( cx, ( cy + 1 ) % ys ), new Vector2( cx, ( cy + ys - 1 ) % ys ) } )
			{
				var nx = (int)next.x;
				var ny = (int)next.y;
				if ( distances[ nx, ny ] < 0 )
				{
					distances[ nx, ny ] = distances[ cx, cy ] + 1;
					edge.Enqueue( nx + ny * xs );
				}
			}
		}

		for ( var x = 0; x < infoXS; x++ )
		for ( var y = 0; y < infoYS; y++ )
		{
			_cellInfos[ x, y ].areaCode = areaCodes[ x % xs, y % ys ];
			// Cells no edge reached, which happens only when the whole world is one area, get
			// int.MaxValue.
			_cellInfos[ x, y ].distance = distances[ x % xs, y % ys ] < 0 ? int.MaxValue : distances[ x % xs, y % ys ];
		}
	}

	// Each territory takes its player's colour; the ghost creep of a building being placed tints the cells it would claim.
	private void ColorCells()
	{
		var localPlayer = Globals.GameInstance != null ? Globals.GameInstance.LocalPlayer : null;
		var xs = _world.XSize;
		var ys = _world.YSize;

		for ( var x = 0; x < _cellInfos.GetLength( 0 ); x++ )
		for ( var y = 0; y < _cellInfos.GetLength( 1 ); y++ )
		{
			var areaCode = _cellInfos[ x, y ].areaCode;
			// Undoes the area code: 5 / 2 gives player 2, dropping the computer bit.
			var playerIndex = areaCode < 0 ? -1 : areaCode / 2;
			var color = playerIndex >= 0 && playerIndex < PlayerColors.Length ? PlayerColors[ playerIndex ] : NeutralColor;

			// A radius of 0 means no ghost creep is shown.
			if ( _ghostRadius > 0 )
			{
				// Distance to the ghost's centre on each axis, the shorter way round the wrapped
				// world: with xs 64, x 2 and ghostX 62, dx is min(60, 4) = 4.
				var dx = Mathf.Abs( x % xs - _ghostX );
				var dy = Mathf.Abs( y % ys - _ghostY );
				dx = Mathf.Min( dx, xs - dx );
				dy = Mathf.Min( dy, ys - dy );
				var ownCell = playerIndex < 0 || ( localPlayer != null && playerIndex == localPlayer.PlayerIndex );
				// The tinted area is a square of side 2 * radius + 1; unless anyPlayer is set,
				// only unowned cells and the local player's are tinted.
				if ( dx <= _ghostRadius && dy <= _ghostRadius && ( _ghostAnyPlayer || ownCell ) )
				{
					color = _ghostCanPlace ? GhostCanPlaceColor : GhostCannotPlaceColor;
				}
			}

			_cellInfos[ x, y ].color = color;
		}
	}

	private World _world;
	private int _baseCellX;
	private int _baseCellY;
	private int _size;
	/// <summary>
	/// The creep grid's change tick the cell infos were last built from.
	/// </summary>
	private int _lastChangedTick;
	private bool _dirty;
	/// <summary>
	/// Indexed by world cell rather than by block-relative cell, and shared with the border, flower
	/// and base meshes.
	/// </summary>
	private TerrainCellInfo[,] _cellInfos;

	private TerrainBaseMeshObject _baseMesh;
	private PlayerBorderMeshObject[] _borderMeshes;
	private FlowerMeshObject _flowerMesh;

	private int _ghostX;
	private int _ghostY;
	private int _ghostRadius;
	private bool _ghostCanPlace;
	private bool _ghostAnyPlayer;
}
