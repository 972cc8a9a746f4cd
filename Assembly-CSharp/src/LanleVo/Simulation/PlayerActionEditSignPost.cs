/*
 * Sends an edited terrain object's state for the object at its location. The constructor captures
 * the location and serializes the object's edit data into a byte array, using a ByteSerializer at
 * the ReduceGameBinary save version. Save writes the location and then the bytes. DoAction finds
 * the object at the location and, only in edit mode, loads the bytes back into it. CanDoAction
 * requires edit mode.
 */
using System.Text;

namespace LanleVo.Simulation
{
	class PlayerActionEditSignPost : PlayerAction
	{
		private byte[] _bytes;

		public PlayerActionEditSignPost(Player player, TerrainObject terrainObject) : base(player)
		{
			Loc = terrainObject.Loc.Clone();

			ByteSerializer serializer = new ByteSerializer();
			serializer.SaveVersion = SaveVersion.ReduceGameBinary;
			terrainObject.EditSave(serializer);
			// The bytes are captured when the action is built, so later edits to the object are
			// not included.
			_bytes = serializer.GetBytes(false);
		}

		public PlayerActionEditSignPost()
		{
		}

		public WorldLoc Loc { get; private set; }

		public override PlayerActionProcessingFlag PlayerActionProcessingFlags
		{
			get
			{
				return PlayerActionProcessingFlag.ServerRelayToClients;
			}
		}

		public override void Save(Serializer serializer)
		{
			base.Save(serializer);
			serializer.Add(Loc.X);
			serializer.Add(Loc.Y);
			serializer.Add(_bytes);
		}

		public override void Load(Serializer serializer)
		{
			base.Load(serializer);
			float x = serializer.GetFloat();
			float y = serializer.GetFloat();
			Loc = new WorldLoc(x, y);
			_bytes = serializer.GetSubBytes();
		}

		public override PlayerActionType ActionType
		{
			get { return PlayerActionType.EditSignPost; }
		}

		public override void DoAction(Game game, bool isRollback)
		{
			base.DoAction(game, isRollback);
			TerrainObject wo = game.World.GetTerrainObject(Loc);
			// If nothing stands at the location any more, the edit is dropped.
			if (wo == null)
				return;
			Assert.Test(game.IsEditMode);
			if (!game.IsEditMode)
				return;
			// The bytes must be read with the same EditSave layout used in the constructor, and
			// reading has to begin before EditLoad.
			ByteSerializer serializer = new ByteSerializer(_bytes, false);
			serializer.BeginRead();
			wo.EditLoad(serializer);
		}

		public override bool CanDoAction(Game game)
		{
			Player player = game.GetPlayerByIndex(PlayerIndex);
			Assert.Test(player != null);
			return game.IsEditMode;
		}
	}
}
