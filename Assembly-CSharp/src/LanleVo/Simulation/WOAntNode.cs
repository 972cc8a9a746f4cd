/*
 * Spawns and tracks the ants belonging to a node on the movement grid, up to one per entry in the
 * node's AutoCreates list. Each cycle start clears the list and spawns one ant. Each move tick
 * drops ants that are no longer alive and spawns another only while the list is short and every
 * current ant has moved. Rotation, death and destruction of the node are passed on to its ants.
 */
using System.Collections.Generic;

namespace LanleVo.Simulation
{
	public class WOAntNode : TerrainObject
	{
		private MovementConnectorAntNode _movementConnector;
		/// <summary>
		/// Target number of ants, one per AutoCreates entry.
		/// </summary>
		private int _numToCreate;
		private List<WOAnt> _ants = new List<WOAnt>();
		
		#region WorldObject
		public override MovementConnector MovementConnect { get { return _movementConnector; } }
		
		public List<WOAnt> GetAnts()
		{
			return _ants;
		}
		
		public WOAnt GetFirstAnt()
		{
			return _ants.Count > 0 ? _ants[0] : null;
		}
		
		public override void Init(World world, WODescPackage woDescPackage, WorldObjectMetadata metadata, int playerIndex, int objectID, bool isGhost, bool isTutorialObject)
		{
			base.Init(world, woDescPackage, metadata, playerIndex, objectID, isGhost, isTutorialObject);
			_movementConnector = new MovementConnectorAntNode(this, WODesc.CanPath, WODesc.MoveCost);
			_numToCreate = WODesc.AutoCreates.Count;
		}

		public override void BeginProcessing(Game game)
		{
			game.WorldObjectsMgr.AddToProcessingList(this, ProcessBeginCycle, ProcessingType.BeginCycle, 1);
			game.WorldObjectsMgr.AddToProcessingList(this, ProcessEndCycle, ProcessingType.EndNightCycle, 1);
			game.WorldObjectsMgr.AddToProcessingList(this, ProcessMove, ProcessingType.Move, WODesc.MoveCost);
		}

		public override void Destroy(Game game)
		{
			// Ants outliving the node lose their back-reference.
			base.Destroy(game);
			foreach(var ant in _ants)
			{
				ant.Node = null;
			}
		}

		public void ProcessMove(Game game)
		{
			// Walks backwards so RemoveAt does not skip entries.
			for(int i = _ants.Count-1; i >= 0; i--)
			{
				WOAnt ant = _ants[i];
				if(ant.WorldObjectState != WorldObjectState.Alive)
				{
					_ants.RemoveAt(i);
				}
			}
			if(_ants.Count == _numToCreate)
			{
				return;
			}
			
			if(IsFrozen())
			{
				return;
			}

			// A new ant is created only once every existing ant has moved.
			foreach(var ant in _ants)
			{
				if(!ant.HasMoved)
				{
					return;
				}
			}
			CreateAnt(game);
		}

		public override void SetRotation(World world, int rotation)
		{
			base.SetRotation(world, rotation);
			if(MovementConnect != null && world != null)
			{
				_movementConnector.UpdateSurroundingRoads(world.MovementGrid);
			}
			
			if(_ants.Count == 0)
			{
				return;
			}
			
			foreach(var ant in _ants)
			{
				// Only ants still on the node, with no previous connector, turn with it.
				if(ant.PrevConnector == null)
				{
					ant.SetRotation(world, Rotation);
				}
			}
		}
		
		private void CreateAnt(Game game)
		{
			if(game.IsEditMode && !game.MapTesting)
			{
				return;
			}
			Assert.Test(Loc != null);
			Assert.Test(PlayerIndex != -1);
			// Picks the first AutoCreates key not already taken, removing one occurrence per
			// existing ant; e.g. AutoCreates [a, a, b] with one a alive creates another a.
			string toCreate = WODesc.AutoCreates[0];
			if(_ants.Count > 0)
			{
				List<string> toCreates = new List<string>(WODesc.AutoCreates);
				foreach(var existingAnt in _ants)
				{
					toCreates.Remove(existingAnt.WODesc.Key);
				}
				toCreate = toCreates[0];
			}
			
			WOAnt ant = game.WorldObjectsMgr.CreateWorldObject(game.World, game.Config, toCreate, null, PlayerIndex, -2, game.GameCycle, false, IsTutorialObject, false, false) as WOAnt;
			Assert.Test(ant != null);
			ant.SetRotation(game.World, Rotation);
			ant.SetLocation(_movementConnector, game.GameTicks);
			Assert.Test(ant.CurrConnector != null, "ant.CurrConnector != null", false);
			ant.Node = this;
			_ants.Add(ant);
		}

		public void ProcessBeginCycle(Game game)
		{
			if(IsFrozen())
			{
				return;
			}
			
			_ants.Clear();
	
			CreateAnt(game);
		}

		public void ProcessEndCycle(Game game)
		{
			// Forgets the ants without killing them.
			_ants.Clear();
		}

		public void RespawnAnt(Game game)
		{
			// Kills and forgets every ant; the next ProcessMove sees an empty list and spawns
			// again.
			foreach(var ant in _ants)
			{
				ant.Die(game);
			}
			_ants.Clear();
		}
		
		public override void Die(Game game)
		{
			base.Die(game);
			foreach(var ant in _ants)
			{
				ant.Die(game);
			}
			_ants.Clear();
		}

		#endregion
	}
}
