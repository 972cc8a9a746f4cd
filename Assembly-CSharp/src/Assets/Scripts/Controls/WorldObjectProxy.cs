/*
 * Binds a Unity scene object either to a simulation world object or, for a UI icon, to a bare
 * description. Each proxy gets one call to SetupWorldObject or SetupIcon, and both assert that
 * nothing is bound yet. The WODesc property reads through the bound world object when there is one
 * and otherwise returns the description cached by SetupIcon. Carried goods are placed with
 * per-slot render nodes and offsets, rotated by GoodRotation plus the object's own rotation.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public class WorldObjectProxy : MonoBehaviour
{
	[UsedImplicitly]
	public GameObject GoodRenderNode;

	[UsedImplicitly]
	public List<GameObject> GoodRenderNodeBySlot;

	[UsedImplicitly]
	public List<Vector2> GoodOffsets = new List<Vector2>();

	[UsedImplicitly]
	public float GoodRotation;

	public WorldObject WorldObject { get; private set; }
	public DynamicObject DynamicObject { get; private set; }
	public TerrainObject TerrainObject { get; private set; }

	private WODesc _cachedWODesc;
	public WODesc WODesc { get { return WorldObject != null ? WorldObject.WODesc : _cachedWODesc; } }

	public GameInstance GameInstance { get; private set; }

	public void SetupWorldObject(GameInstance gameInstance, WorldObject wo)
	{	
		Assert.Test(WorldObject == null);
		Assert.Test(WODesc == null);
		WorldObject = wo;			
		DynamicObject = wo as DynamicObject;
		TerrainObject = wo as TerrainObject;
	
		// When no per-slot nodes were assigned, GoodRenderNode becomes slot 0, which gives
		// GetGoodRenderNode its fallback entry.
		if (GoodRenderNodeBySlot.Count == 0)
		{
			GoodRenderNodeBySlot.Add(GoodRenderNode);
		}

		_cachedWODesc = null;
		GameInstance = gameInstance;

		if (TerrainObject != null && TerrainObject.Loc != null)
		{
			gameObject.transform.position = CameraController.WorldToGlobalScreen(TerrainObject.Loc);			
		}
	}

	public void SetupIcon(WODesc woDesc)
	{
		Assert.Test(WorldObject == null);
		Assert.Test(WODesc == null);

		WorldObject = null;
		DynamicObject = null;
		TerrainObject = null;	

		_cachedWODesc = woDesc;	
		GameInstance = null;
		
		// The layer change recurses through every child, so the whole icon hierarchy renders on
		// the GameUI layer.
		MoveToLayer(gameObject.transform, LayerMask.NameToLayer("GameUI"));
	}

	private static void MoveToLayer(Transform root, int layer) 
    {
	    root.gameObject.layer = layer;
    
	    foreach(Transform child in root)
	    {
		    MoveToLayer(child, layer);
	    }
    }

	public GameObject GetGoodRenderNode(int slot)
	{		
		// Slots past the end of the list reuse slot 0. With one node, slot 3 returns node 0.
		if (slot >= GoodRenderNodeBySlot.Count)
		{
			return GoodRenderNodeBySlot[0];
		}

		return GoodRenderNodeBySlot[slot];
	}

	/// <summary>
	/// Scratch location returned by GetGoodOffset. The editor-offset branch writes its X and Y in
	/// place, while the other branch replaces it with the world object's slot offset.
	/// </summary>
	private WorldLoc _dummyWorldLoc = new WorldLoc();
	public WorldLoc GetGoodOffset(int slot)
	{			
		Assert.Test(WorldObject != null);

		// The offset is rotated by both angles added together. GoodRotation 90 plus Rotation 45
		// rotates it by 135.
		float rot = GoodRotation + WorldObject.Rotation;
		if (slot < GoodOffsets.Count)
		{
			_dummyWorldLoc.X = GoodOffsets[slot].x;
			_dummyWorldLoc.Y = GoodOffsets[slot].y;
		}
		else
		{
			_dummyWorldLoc = WorldObject.GetSlotOffset(slot);
		}		

		return _dummyWorldLoc.Rotate(rot);
	}
}
