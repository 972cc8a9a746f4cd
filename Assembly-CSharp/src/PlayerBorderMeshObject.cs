using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

//-----------------------------------------------------------------
public class PlayerBorderMeshObject : MonoBehaviour
{
	//-----------------------------------------------------------------
	// This is the main class for building mesh geometry to render a
	// batch of sprites from the transition-tile spritesheet.
	class MeshBuilder
	{
		//-----------------------------------------------------------------
		private int currVert;
		private int currTri;
		private System.Collections.Generic.List<Vector3> vertices = new System.Collections.Generic.List<Vector3>();
		private System.Collections.Generic.List<int> tris = new System.Collections.Generic.List<int>();
		private System.Collections.Generic.List<Vector2> uvs = new System.Collections.Generic.List<Vector2>();
		private Rect[] transitionAtlasUVs;

		//-----------------------------------------------------------------
		public MeshBuilder(Rect[] transitionAtlasUVs)
		{
			this.transitionAtlasUVs = transitionAtlasUVs;
		}
	
		//-----------------------------------------------------------------
		// Uses the 2x2 quads to flip horizontal/vertical (not rotate)
		// each of the 4 corners in the incoming quad
		public void addSprite(int spriteIndex, WorldLoc[] locs, int locOffset, bool mirrored)
		{
			// Simply add the corresponding corner to the verts list (and snag its derived UVs)
			for (int i = 0; i < 4; i++)
			{
				int subIndex = (locOffset+ i + (mirrored && (i%2==1) ? 2 : 0) )%4;
				WorldLoc l = locs[subIndex];
				Vector3 pos = CameraController.WorldToGlobalScreen(l);
				pos.z = 1.0f;
				vertices.Add(pos);
			}
			uvs.Add(new Vector2(transitionAtlasUVs[spriteIndex].Left(), transitionAtlasUVs[spriteIndex].Bottom()));
			uvs.Add(new Vector2(transitionAtlasUVs[spriteIndex].Left(), transitionAtlasUVs[spriteIndex].Top()));
			uvs.Add(new Vector2(transitionAtlasUVs[spriteIndex].Right(), transitionAtlasUVs[spriteIndex].Top()));
			uvs.Add(new Vector2(transitionAtlasUVs[spriteIndex].Right(), transitionAtlasUVs[spriteIndex].Bottom()));

			// And order the vertex indices.
			tris.Add(currVert);
			tris.Add(currVert+1);
			tris.Add(currVert+2);
			tris.Add(currVert);
			tris.Add(currVert+2);
			tris.Add(currVert+3);

			// And update the counter of vertices and indices.
			currVert += 4;
			currTri += 6;
		}

		//-----------------------------------------------------------------
		public void setMesh(Mesh mesh)
		{
			// Build the final Unity3D mesh.
			mesh.Clear();
			mesh.vertices = vertices.ToArray();
			mesh.uv = uvs.ToArray();
			mesh.triangles = tris.ToArray();
		}
	}

	//-----------------------------------------------------------------
	public enum BorderFunctionEnum
	{
		PlayerBorder,
		SnowBorder,
	}
	
	//-----------------------------------------------------------------
	public BorderFunctionEnum BorderFunction;
	//-----------------------------------------------------------------------
	private MeshFilter _meshFilter;

	//-----------------------------------------------------------------
	[UsedImplicitly]
	void Start()
	{		
		_meshFilter = gameObject.GetComponent<MeshFilter>();
		_meshFilter.sharedMesh = new Mesh();
	}
	
	//-----------------------------------------------------------------
	bool BorderBetween(TerrainCellInfo[,] cellColorInfos, int x1, int y1, int x2, int y2)
	{
		return cellColorInfos[x1, y1].areaCode >= 0 &&
			cellColorInfos[x2, y2].areaCode >= 0 &&
			cellColorInfos[x1, y1].areaCode != cellColorInfos[x2, y2].areaCode;
	}

	//-----------------------------------------------------------------
	// The main call chain for rebuilding the mesh. The thing to note here is
	// the cellColorInfos, which is a block of CellInfo-structs (see the file
	// TerrainCellInfo.cs for all its fields). A lot of the code here works at the
	// meta-level, i.e. edges of batches and such, but some work does access this
	// block to inspect the cell's more detailed informations.
	public void RebuildMesh(World world, int size, int baseCellX, int baseCellY, TerrainCellInfo[,] cellColorInfos, Texture2D transitionAtlas, Rect[] transitionAtlasUVs)
	{
		MeshBuilder mb = new MeshBuilder(transitionAtlasUVs);
		Assert.Test(gameObject.renderer != null, "gameObject.renderer != null");
		Assert.Test(gameObject.renderer.material != null, "gameObject.renderer.material != null");
		Assert.Test(cellColorInfos != null, "cellColorInfos != null");

		gameObject.renderer.material.mainTexture = transitionAtlas;

		for (int x = 0; x <= size; x++)
		{
			for (int y = 0; y <= size; y++)
			{
				//align with grid
				int mapCellX = (x + baseCellX) % world.XSize;
				int mapCellY = (y + baseCellY) % world.YSize;

				int prevX = (mapCellX + world.XSize - 1) % world.XSize;
				int prevY = (mapCellY + world.YSize - 1) % world.YSize;
				
				int matchType = 0;
				if (BorderFunction == BorderFunctionEnum.PlayerBorder)
				{
					// Define the match case for the centerpoint (default is zero == nothing to draw)
					matchType = (BorderBetween(cellColorInfos, mapCellX, mapCellY, mapCellX, prevY) ? 1 : 0) +
						(BorderBetween(cellColorInfos, mapCellX, prevY, prevX, prevY) ? 2 : 0) +
						(BorderBetween(cellColorInfos, prevX, mapCellY, prevX, prevY) ? 4 : 0) +
						(BorderBetween(cellColorInfos, prevX, mapCellY, mapCellX, mapCellY) ? 8 : 0);
				}
				else
				{
					// Define the match case for the centerpoint (default is zero == nothing to draw)
					matchType = (cellColorInfos[mapCellX, mapCellY].areaCode<0 ? 1 : 0) +
						(cellColorInfos[mapCellX, prevY].areaCode<0 ? 2 : 0) +
						(cellColorInfos[prevX, prevY].areaCode<0 ? 4 : 0) +
						(cellColorInfos[prevX, mapCellY].areaCode<0 ? 8 : 0);
					if( matchType == 15 ) matchType = 0;
				}
				if (matchType != 0)
				{
					WorldLoc[] locs = new[] 
					{
						new WorldLoc(((float)(x + baseCellX - 1)), ((float)(y + baseCellY))),
						new WorldLoc(((float)(x + baseCellX)), ((float)(y + baseCellY + 1))),
						new WorldLoc(((float)(x + baseCellX + 1)), ((float)(y + baseCellY))),
						new WorldLoc(((float)(x + baseCellX)), ((float)(y + baseCellY - 1))),
					};
					mb.addSprite(matchType, locs, 0, false);
				}
			} // y for
		} // x for
		mb.setMesh(_meshFilter.sharedMesh);
	}
}
