/*
 * Draws a debug overlay of movement-grid connections. While the debug flag is set, Update counts
 * every connected direction of each cell's movement connector each frame. It rebuilds the
 * MeshFilter's mesh, with one yellow triangle per connection, only when no mesh exists or the
 * world's terrain change marker differs from the one last built.
 */
using System.Collections.Generic;
using LanleVo.Simulation;
using UnityEngine;

//-----------------------------------------------------------------
public class DebugRenderWorld : MonoBehaviour
{
	public GameInstance GameInstance;
	public MeshFilter MeshFilter;

	int _lastTerrainObjectChangeMarker = -1;

	//------------------------------------------------------------
	public void Update()
	{
		if (!Globals.DebugMgr.IsSet("ShowMovementConnections"))
		{
			// Dropping the mesh hides the overlay. Because the skip check below needs a non-null
			// mesh, it also forces a full rebuild when the flag is turned back on.
			MeshFilter.sharedMesh = null;
			return;
		}
		
		World world = GameInstance.Game.World;
		MovementGrid grid = world.MovementGrid;
		MovementGridCell[] cells = grid.AllCells;
		
		//count the connections
		List<MovementConnector> connectors = new List<MovementConnector>();
		if (cells == null)
			return;

		int verts = 0;
		// verts ends up as the number of connected directions over all connectors, which is one
		// triangle each. For example, two connectors with three links each give 6 triangles, so
		// tris is 18 vertex slots.
		foreach (MovementGridCell cell in cells)
		{
			if (cell.MovementConnector == null)
				continue;
			connectors.Add(cell.MovementConnector);

			for (int i = 0; i < 4; i++)
			{
				if (cell.MovementConnector.IsConnected(i))
					verts++;
			}
		}
		
		//start building the mesh
		int tris = verts * 3;

		//skip the rebuild if nothing changed since the last one
		if (MeshFilter.sharedMesh != null && world.TerrainObjectChangeMarker == _lastTerrainObjectChangeMarker)
		{
			return;
		}
		
		_lastTerrainObjectChangeMarker = world.TerrainObjectChangeMarker;
		
		MeshFilter.sharedMesh = new Mesh();
		Mesh mesh = MeshFilter.sharedMesh;

		int nextVert = 0;
		Vector2[] uvs = new Vector2[tris];
		Vector3[] verticesv = new Vector3[tris];
		int[] trisv = new int[tris];
		Color[] colors = new Color[tris];

		foreach (MovementConnector mc in connectors)
		{
			for (int i = 0; i < 4; i++)
			{
				if (!mc.IsConnected(i))
					continue;
				
				Vector3 c = CameraController.WorldToGlobalScreen(mc.Loc);
				
				//fake the uvs and triangles
				trisv[nextVert] = nextVert;
				trisv[nextVert + 1] = nextVert + 1;
				trisv[nextVert + 2] = nextVert + 2;

				colors[nextVert] = Color.yellow;
				colors[nextVert + 1] = Color.yellow;
				colors[nextVert + 2] = Color.yellow;

				// Each triangle has an 8-unit base centred on the connector's screen point and an
				// apex 16 units out sideways and 8 up or down: direction 0 points right-up, 1
				// left-up, 2 left-down and 3 right-down.
				switch (i)
				{
				case 0:
					verticesv[nextVert] = new Vector3(c.x - 4f, c.y, 0.8f);
					verticesv[nextVert + 1] = new Vector3(c.x + 16f, c.y + 8f, 0.8f);
					verticesv[nextVert + 2] = new Vector3(c.x + 4f, c.y, 0.8f);
					break;
				case 1:
					verticesv[nextVert] = new Vector3(c.x - 4f, c.y, 0.8f);
					verticesv[nextVert + 1] = new Vector3(c.x - 16f, c.y + 8f, 0.8f);
					verticesv[nextVert + 2] = new Vector3(c.x + 4f, c.y, 0.8f);
					break;
				case 2:
					verticesv[nextVert] = new Vector3(c.x - 4f, c.y, 0.8f);
					verticesv[nextVert + 1] = new Vector3(c.x - 16f, c.y - 8f, 0.8f);
					verticesv[nextVert + 2] = new Vector3(c.x + 4f, c.y, 0.8f);
					break;
				case 3:
					verticesv[nextVert] = new Vector3(c.x - 4f, c.y, 0.8f);
					verticesv[nextVert + 1] = new Vector3(c.x + 16f, c.y - 8f, 0.8f);
					verticesv[nextVert + 2] = new Vector3(c.x + 4f, c.y, 0.8f);
					break;
				}
				nextVert += 3;
			}
		} //mc for
		mesh.vertices = verticesv;
		mesh.colors = colors;
		mesh.uv = uvs;
		mesh.triangles = trisv;
	}
}
