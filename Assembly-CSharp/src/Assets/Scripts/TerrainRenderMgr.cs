/*
 * Keeps a set of terrain render objects and rebuilds it whenever the simulated world's size
 * changes, splitting the world into chunks with one instantiated prefab each. Update waits until
 * the game instance has synced and has a game, then recreates the chunks on a size change and
 * toggles them with the WhiteTerrain debug flag. Ghost creep calls are forwarded to every chunk.
 * The last arguments are cached so that repeated identical calls do nothing.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public class TerrainRenderMgr : MonoBehaviour
{
	public UnityEngine.Object TerrainObjectPrefab;
	public GameInstance GameInstance;

	public int TerrainObjectSizing = 60;

	[UsedImplicitly]
	public void SetCamera( Camera camera )
	{
		// Zeroing the cached size forces the next Update to rebuild the terrain objects for any
		// nonzero world.
		_currXS = 0;
		_currYS = 0;
	}

	public void SetGhostCreep( int x, int y, int radius, bool canPlace, bool anyPlayer )
	{
		// The forward is skipped when all five arguments match the previous call.
		if ( ( x == _lastX ) && ( y == _lastY ) && ( radius == _lastRadius ) && ( canPlace == _lastCanPlace ) && ( anyPlayer == _lastAnyPlayer ) )
		{
			return;
		}
		_lastX = x;
		_lastY = y;
		_lastRadius = radius;
		_lastCanPlace = canPlace;
		_lastAnyPlayer = anyPlayer;

		foreach ( var rMgr in _terrainRenderObjects )
		{
			rMgr.SetGhostCreep( x, y, radius, canPlace, anyPlayer );
		}
	}

	public void UnsetGhostCreep()
	{
		foreach ( var rMgr in _terrainRenderObjects )
		{
			rMgr.SetGhostCreep( 0, 0, 0, false, false );
		}
		// Setting _lastX to -1 makes the next SetGhostCreep differ from the cache and forward
		// again, as long as its x isn't -1.
		_lastX = -1;
	}

	private void Update()
	{
		var gameInstance = GameInstance;
		if ( !gameInstance.HasBeenSynced )
		{
			return;
		}

		var game = gameInstance.Game;
		if ( game == null )
		{
			return;
		}

		var world = game.World;

		var xs = world.XSize;
		var ys = world.YSize;

		if ( ( xs != _currXS ) || ( ys != _currYS ) || ( xs != _currTerrainObjectSizing ) )
		{
			_currXS = xs;
			_currYS = ys;
			// The chunk size follows the world's X size, so each chunk spans the full width and
			// CreateTerrainObjects makes a single column of chunks.
			_currTerrainObjectSizing = world.XSize;

			CreateTerrainObjects( world, world.XSize, world.YSize );
		}

		// keep updating whether this is being shown, for debugging
		var isActive = !Globals.DebugMgr.IsSet( "WhiteTerrain" );
		// Only the first object's state is checked, because all of them are switched together
		// below.
		if ( ( _terrainRenderObjects.Count > 0 ) && ( isActive != _terrainRenderObjects[ 0 ].gameObject.activeSelf ) )
		{
			foreach ( var trObj in _terrainRenderObjects )
			{
				trObj.gameObject.SetActive( isActive );
			}

			var clearCameraObj = GameObject.Find( "Clear Camera" );
			if ( clearCameraObj != null )
			{
				var clearCamera = clearCameraObj.GetComponent<Camera>();
				if ( clearCamera != null )
				{
					// The clear camera's background switches between a fixed tint while the
					// terrain shows and white while it is hidden.
					clearCamera.backgroundColor = ( isActive ? new Color( 0.58431375f, 0.65882355f, 0.13725491f, 0.019607844f ) : Color.white );
				}
			}
		}
	}

	private void CreateTerrainObjects( World world, int xs, int ys )
	{
		foreach ( var trObj in _terrainRenderObjects )
		{
			Destroy( trObj.gameObject );
		}
		// Existing objects are destroyed and the list is emptied before the new set is made.
		_terrainRenderObjects.Clear();

		var numObjsX = _currXS / _currTerrainObjectSizing;
		var numObjsY = _currYS / _currTerrainObjectSizing;

		// The counts are rounded up so partial chunks cover the world's edge. With a 100×150 world
		// and a chunk size of 100, numObjsX is 1 and numObjsY goes from 1 to 2, giving chunks at
		// base cells (0,0) and (0,100).
		if ( numObjsX * _currTerrainObjectSizing < _currXS )
		{
			numObjsX++;
		}
		if ( numObjsY * _currTerrainObjectSizing < _currYS )
		{
			numObjsY++;
		}

		for ( var objIdxX = 0; objIdxX < numObjsX; objIdxX++ )
		{
			for ( var objIdxY = 0; objIdxY < numObjsY; objIdxY++ )
			{
				var baseCellX = objIdxX * _currTerrainObjectSizing;
				var baseCellY = objIdxY * _currTerrainObjectSizing;

				var screenPosition = CameraController.WorldToGlobalScreen( new LanleVo.Simulation.WorldLoc( baseCellX, baseCellY ) );

				// The prefab must be a GameObject carrying a TerrainRenderObject, and it is placed
				// at the screen position of its base cell.
				var trObjGO = Instantiate( TerrainObjectPrefab, screenPosition, Quaternion.identity ) as GameObject;
				var trObj = trObjGO.GetComponent<TerrainRenderObject>();
				trObj.Init( world, baseCellX, baseCellY, _currTerrainObjectSizing );
				trObj.transform.parent = gameObject.transform;

				_terrainRenderObjects.Add( trObj );
			}
		}
	}

	private int _currTerrainObjectSizing;
	private readonly List<TerrainRenderObject> _terrainRenderObjects = new List<TerrainRenderObject>();
	private int _currXS;
	private int _currYS;

	private int _lastX;
	private int _lastY;
	private int _lastRadius;
	private bool _lastCanPlace;
	private bool _lastAnyPlayer;
}
