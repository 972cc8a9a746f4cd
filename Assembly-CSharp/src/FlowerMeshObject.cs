using System.Linq;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

//-----------------------------------------------------------------
public class FlowerMeshObject : MonoBehaviour
{
	//-----------------------------------------------------------------
	private struct Flower
	{
		public Vector2 position;
		public float	weight;
		public float	size;
		public float	alpha;
	}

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
		private System.Collections.Generic.List<Color> colors = new System.Collections.Generic.List<Color>();
		private Rect[] transitionAtlasUVs;
		
		//-----------------------------------------------------------------
		public MeshBuilder(Rect[] transitionAtlasUVs)
		{
			this.transitionAtlasUVs = transitionAtlasUVs;
		}
		
		//-----------------------------------------------------------------
		public void addFlower(int spriteIndex, WorldLoc center, float size, float alpha)
		{
			float szx = 21.0f;
			float szy = 15.0f;
			
			// Generate the quad centered at the flower's screen position.
			Vector3 pos = CameraController.WorldToGlobalScreen(center);
			pos.x = Mathf.Round(pos.x); pos.y = Mathf.Round(pos.y);
			pos.z = 100.0f;
			vertices.Add(pos + new Vector3(-szx/2.0f * size, -szy/2.0f * size, 0.0f));
			vertices.Add(pos + new Vector3(-szx/2.0f * size, szy/2.0f * size, 0.0f));
			vertices.Add(pos + new Vector3(szx/2.0f * size, szy/2.0f * size, 0.0f));
			vertices.Add(pos + new Vector3(szx/2.0f * size, -szy/2.0f * size, 0.0f));
			
			// And set its UVs from the atlas entry for spriteIndex.
			uvs.Add(new Vector2(transitionAtlasUVs[spriteIndex].Left(), transitionAtlasUVs[spriteIndex].Bottom()));
			uvs.Add(new Vector2(transitionAtlasUVs[spriteIndex].Left(), transitionAtlasUVs[spriteIndex].Top()));
			uvs.Add(new Vector2(transitionAtlasUVs[spriteIndex].Right(), transitionAtlasUVs[spriteIndex].Top()));
			uvs.Add(new Vector2(transitionAtlasUVs[spriteIndex].Right(), transitionAtlasUVs[spriteIndex].Bottom()));
			
			// Order the triangles in the usual way
			tris.Add(currVert);
			tris.Add(currVert+1);
			tris.Add(currVert+2);
			tris.Add(currVert);
			tris.Add(currVert+2);
			tris.Add(currVert+3);

			var color = new Color(0.5f, 0.5f, 0.5f, alpha);
			colors.Add(color);
			colors.Add(color);
			colors.Add(color);
			colors.Add(color);
			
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
			mesh.colors = colors.ToArray();
		}
	}

	//-----------------------------------------------------------------
	//-----------------------------------------------------------------
	public bool LinkOpacityAndSize;
	//-----------------------------------------------------------------
	private MeshFilter _meshFilter;
	private Flower[] _flowers;
	public float FlowerPercent = 3f;
	public float SmallestFlower = 0.5f;
	public float BiggestFlower = 1.1f;
	public float HighestOpacity = 0.7f;
	public float LowestOpacity = 0.7f;

	//-----------------------------------------------------------------
	[UsedImplicitly]
	void Start()
	{		
		_meshFilter = gameObject.GetComponent<MeshFilter>();
		_meshFilter.sharedMesh = new Mesh();
	}

	//-----------------------------------------------------------------
	void CreateFlowers(World world)
	{
		int flowerCount = world.XSize * world.YSize;
		_flowers = new Flower[flowerCount];
		for(int i=0;i<flowerCount;i++)
		{
			_flowers[i].position = new Vector2(UnityEngine.Random.Range(0f, world.XSize - 0.01f), UnityEngine.Random.Range(0f, world.YSize - 0.01f));
			_flowers[i].weight = UnityEngine.Random.Range(0f, 1f);
			_flowers[i].size = UnityEngine.Random.Range(0f, 1f);
			_flowers[i].alpha = UnityEngine.Random.Range(0f, 1f);
		}
	}
	
	//-----------------------------------------------------------------
	// The main call chain for rebuilding the mesh. The thing to note here is
	// the cellColorInfos, which is a block of CellInfo-structs (see the file
	// TerrainCellInfo.cs for all its fields); each flower inspects the cell
	// it lies in to decide whether it is drawn.
	public void RebuildMesh(World world, int size, int baseCellX, int baseCellY, TerrainCellInfo[,] cellColorInfos, Texture2D transitionAtlas, Rect[] transitionAtlasUVs)
	{
		if (_flowers == null)
		{
			CreateFlowers(world);
		}

		MeshBuilder mb = new MeshBuilder(transitionAtlasUVs);
		gameObject.renderer.material.mainTexture = transitionAtlas;

		foreach (Flower flower in _flowers)
		{
			//align with grid
			int flowerGridX = Mathf.FloorToInt(flower.position.x);
			int flowerGridY = Mathf.FloorToInt(flower.position.y);
			
			Assert.Test(flowerGridX < world.XSize, "bad flower x cell");
			Assert.Test(flowerGridY < world.YSize, "bad flower y cell");
			
			if (cellColorInfos[flowerGridX, flowerGridY].areaCode >= 0 &&
				(cellColorInfos[flowerGridX, flowerGridY].areaCode & 1) == 0 && //don't place flowers in rat-controlled areas
				cellColorInfos[flowerGridX, flowerGridY].distance > 1 && //don't place on a border because it will feel like they belong to the wrong player
				flower.weight < FlowerPercent/100f)
			{
				float flowerAlpha = Mathf.Lerp(LowestOpacity, HighestOpacity, LinkOpacityAndSize ? flower.size : flower.alpha);
				mb.addFlower(16 + cellColorInfos[flowerGridX, flowerGridY].areaCode/2, new WorldLoc(flower.position.x, flower.position.y), flower.size * (BiggestFlower - SmallestFlower) + SmallestFlower, flowerAlpha);
			}
		}
	mb.setMesh(_meshFilter.sharedMesh);
	}
}
