/*
 * Builds and recolors a flat grid of diamond-shaped quads, one per map cell, in a mesh that
 * belongs to this object alone. Awake gives the object a fresh Mesh and hides its renderer.
 * BuildMesh lays out size × size quads with white vertex colors. UpdateColors later overwrites
 * those colors from a cell-info table and shows the renderer on its first pass that gets past the
 * local-player check. Both methods walk cells X-outer, Y-inner, so a cell's four vertices sit at
 * the same indices in both.
 */
using JetBrains.Annotations;
using UnityEngine;

public class TerrainBaseMeshObject : MonoBehaviour
{
	public void BuildMesh( int size, int baseCellX, int baseCellY )
	{
		var mesh = _meshFilter.sharedMesh;

		var mapCellXSize = size;
		var mapCellYSize = size;
		var numQuads = mapCellXSize * mapCellYSize;

		var vertices = new Vector3[ 4 * numQuads ];
		var colors = new Color[ 4 * numQuads ];
		var triangles = new int[ 6 * numQuads ];

		var vertIdx = 0;
		var triIdx = 0;

		// The quad index is mapCellX * size + mapCellY; with size 2, cell (1,0) starts at vertex 8
		// and triangle index 12, and UpdateColors relies on this same order.
		for ( var mapCellX = 0; mapCellX < mapCellXSize; mapCellX++ )
		for ( var mapCellY = 0; mapCellY < mapCellYSize; mapCellY++ )
		{
			var color = Color.white;

			var worldLocX = mapCellX + baseCellX;
			var worldLocY = mapCellY + baseCellY;
			var screenPos = CameraController.WorldToGlobalScreen( new LanleVo.Simulation.WorldLoc( worldLocX, worldLocY ) );

			// convert to local (to this object)
			screenPos -= gameObject.transform.position;

			// quad corners
			vertices[ vertIdx + 0 ].x = screenPos.x;
			vertices[ vertIdx + 0 ].y = screenPos.y;
			vertices[ vertIdx + 0 ].z = 1;

			// Corners run bottom, left, top, right: a diamond 64 units wide and 32 tall whose
			// bottom tip is the cell's local screen position.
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

			// The two triangles (0,1,2) and (0,2,3) share the bottom-to-top diagonal.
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
		// The bounds are a fixed large box around the local origin rather than computed from the
		// vertices.
		mesh.bounds = new Bounds( new Vector3( 0, 0, 0 ), new Vector3( 100000, 100000, 100000 ) );
	}

	public void UpdateColors( int size, int baseCellX, int baseCellY, TerrainCellInfo[,] cellColorInfos )
	{
		// player isn't in a game. this could happen
		// if a new war is displayed with debug keys
		if ( Globals.GameInstance.LocalPlayer == null )
		{
			return;
		}

		var mesh = _meshFilter.sharedMesh;
		Assert.Test( mesh != null );

		// BuildMesh must have run with the same size first, since the loop writes 4 * size * size
		// entries into the colors array it created.
		var mapCellXSize = size;
		var mapCellYSize = size;

		// Mesh.colors returns a copy, so the edited array has to be assigned back below for the
		// change to take effect.
		var colors = mesh.colors;

		var vertIdx = 0;

		for ( var mapCellX = 0; mapCellX < mapCellXSize; mapCellX++ )
		for ( var mapCellY = 0; mapCellY < mapCellYSize; mapCellY++ )
		{
			// cellColorInfos is indexed in world cells, so it must cover baseCell + size - 1 on
			// both axes.
			var color = cellColorInfos[ baseCellX + mapCellX, baseCellY + mapCellY ].color;

			// quad color
			colors[ vertIdx + 0 ] = color;
			colors[ vertIdx + 1 ] = color;
			colors[ vertIdx + 2 ] = color;
			colors[ vertIdx + 3 ] = color;

			// skip 4 vert indexes
			vertIdx += 4;
		}

		mesh.colors = colors;

		// Enable this after the 1st time the colors are updated,
		// so it doesn't show the garbage gray colors
		if ( _meshRenderer != null )
		{
			_meshRenderer.enabled = true;
			// Clearing the field makes this enable step happen only once.
			_meshRenderer = null;
		}
	}

	[UsedImplicitly]
	private void Awake()
	{
		_meshFilter = gameObject.GetComponent<MeshFilter>();
		// Each object gets its own Mesh, so building or recoloring one object leaves the others'
		// meshes alone.
		_meshFilter.sharedMesh = new Mesh();

		_meshRenderer = gameObject.GetComponent<MeshRenderer>();
		if ( _meshRenderer != null )
		{
			_meshRenderer.enabled = false;
		}
	}

	private MeshFilter _meshFilter;
	private MeshRenderer _meshRenderer;
}
