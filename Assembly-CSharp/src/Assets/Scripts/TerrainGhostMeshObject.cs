/*
 * Draws an overlay of diamond quads over the cells at a radius table's offsets around a location,
 * in colorEnabled or colorDisabled depending on canPlace. RebuildMesh clears and refills this
 * object's own mesh on every call. It leaves out cells the creep grid gives to another player
 * unless anyPlayer is set. A radius of 0 leaves the mesh empty.
 */
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public class TerrainGhostMeshObject : MonoBehaviour
{
	public Color colorEnabled = new Color( 0.25f, 0.70f, 0.25f, 0.48f );
	public Color colorDisabled = new Color( 0.66f, 0.15f, 0.15f, 0.21f );

	public void RebuildMesh( int size, int baseCellX, int baseCellY, int locX, int locY, int radius, bool canPlace, bool anyPlayer )
	{
		var mesh = _meshFilter.sharedMesh;
		// Clearing first means a radius of 0 returns with an empty mesh, so nothing is drawn.
		mesh.Clear();

		if ( radius == 0 )
		{
			return;
		}

		var mapCellXSize = size;
		var mapCellYSize = size;
		var numQuads = mapCellXSize * mapCellYSize;

		// The arrays hold size * size quads but only the radius cells are filled, so
		// NumRad[radius] must not exceed size * size. Unfilled triangle entries stay 0 and
		// reference only vertex 0, so they cover no area.
		var vertices = new Vector3[ 4 * numQuads ];
		var colors = new Color[ 4 * numQuads ];
		var triangles = new int[ 6 * numQuads ];

		var vertIdx = 0;
		var triIdx = 0;

		var game = Globals.GameInstance.Game;
		// The first NumRad[radius] entries of RadX and RadY are the cell offsets from (locX, locY)
		// covered at this radius.
		var numRadTiles = game.Config.NumRad[ radius ];
		var color = ( canPlace ? colorEnabled : colorDisabled );
		var playerIdx = Globals.GameInstance.LocalPlayer.PlayerIndex;

		var radWorldLoc = new WorldLoc();
		for ( var radIdx = 0; radIdx < numRadTiles; radIdx++ )
		{
			radWorldLoc.X = locX + game.Config.RadX[ radIdx ];
			radWorldLoc.Y = locY + game.Config.RadY[ radIdx ];
			radWorldLoc.Normalize( game.World.XSize, game.World.YSize );

			var creepCell = game.World.CreepGrid.GetCell( (int)radWorldLoc.X, (int)radWorldLoc.Y );
			// A cell whose PlayerIndex is 0 or more and differs from the local player's is skipped
			// unless anyPlayer is set; cells with a negative index are always drawn.
			if ( ( creepCell.PlayerIndex >= 0 ) && ( creepCell.PlayerIndex != playerIdx ) && ( !anyPlayer ) )
			{
				// player owns this cell, don't render
				continue;
			}

			// The base offset is added only after the creep lookup, so the lookup uses the
			// normalized location while the drawn position is shifted by the base cell.
			radWorldLoc.X += baseCellX;
			radWorldLoc.Y += baseCellY;

			var screenPos = CameraController.WorldToGlobalScreen( radWorldLoc );

			// convert to local (to this object)
			screenPos -= gameObject.transform.position;

			// quad corners
			vertices[ vertIdx + 0 ].x = screenPos.x;
			// This is the same diamond as the base terrain quads: bottom, left, top, right, 64
			// wide and 32 tall.
			vertices[ vertIdx + 0 ].y = screenPos.y;
			vertices[ vertIdx + 0 ].z = 1;

			vertices[ vertIdx + 1 ].x = screenPos.x - 32f;
			vertices[ vertIdx + 1 ].y = screenPos.y + 16f;
			vertices[ vertIdx + 1 ].z = 1;

			vertices[ vertIdx + 2 ].x = screenPos.x + 0f;
			vertices[ vertIdx + 2 ].y = screenPos.y + 32f;
			vertices[ vertIdx + 2 ].z = 1;

			vertices[ vertIdx + 3 ].x = screenPos.x + 32f;
			vertices[ vertIdx + 3 ].y = screenPos.y + 16f;
			vertices[ vertIdx + 3 ].z = 1;

			// quad color
			colors[ vertIdx + 0 ] = color;
			colors[ vertIdx + 1 ] = color;
			colors[ vertIdx + 2 ] = color;
			colors[ vertIdx + 3 ] = color;

			// triangles
			triangles[ triIdx + 0 ] = vertIdx + 0;
			triangles[ triIdx + 1 ] = vertIdx + 1;
			triangles[ triIdx + 2 ] = vertIdx + 2;

			triangles[ triIdx + 3 ] = vertIdx + 0;
			triangles[ triIdx + 4 ] = vertIdx + 2;
			triangles[ triIdx + 5 ] = vertIdx + 3;

			// skip 4 vert, indexes, and 6 tri indexes
			vertIdx += 4;
			triIdx += 6;
		}

		mesh.vertices = vertices;
		mesh.colors = colors;
		mesh.triangles = triangles;
		mesh.bounds = new Bounds( new Vector3( 0, 0, 0 ), new Vector3( 100000, 100000, 100000 ) );
	}

	[UsedImplicitly]
	private void Awake()
	{
		_meshFilter = gameObject.GetComponent<MeshFilter>();
		_meshFilter.sharedMesh = new Mesh();
	}

	private MeshFilter _meshFilter;
}
