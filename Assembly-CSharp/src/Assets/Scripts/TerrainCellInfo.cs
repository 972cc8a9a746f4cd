using UnityEngine;

// What the terrain meshes draw for one world cell: whose territory it is (areaCode: -1 none, else
// playerIndex * 2, plus 1 for a computer player's), how many cells it lies from the territory's edge, and its colour.
public struct TerrainCellInfo
{
	public int areaCode;
	public int distance;
	public Color color;
}
