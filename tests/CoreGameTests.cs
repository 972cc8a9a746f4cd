using System;
using System.Globalization;
using System.IO;
using System.Linq;
using LanleVo.Simulation;
using Xunit;

// The simulation core: a game made from the XML config and a map description, run by the server's
// processing through full day and night cycles, saved and loaded back.
[Collection("Engine")]
public class CoreGameTests
{
	// The game's code reads the client's globals where they stand (a prince's recipes, the local game): no client of an
	// earlier test may still run.
	public CoreGameTests()
	{
		if (UnityEngine.GameObject.Find("Globals") != null)
			LanleVoHost.SceneBuilder.Quit();
	}

	private static Config LoadConfig()
	{
		var config = new Config();
		config.LoadFromXml(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "Config.xml")), 0f);
		return config;
	}

	// The world is built at random around the palaces: make games until the cells the test builds on are free.
	private static Game NewGameWithFreeRow(Config config, int y, int fromX, int toX)
	{
		for (int tries = 0; ; tries++)
		{
			var mapDesc = new MapDesc("map_test", MapSize.Tiny, false, "default");
			var gameDesc = new GameDescription("game_test", "Pub", new MapShortDesc(mapDesc), 1234);
			var game = new Game(GameUseFlags.IsServer, gameDesc, config, mapDesc, null);
			bool free = Enumerable.Range(fromX, toX - fromX + 1).All(x =>
				game.World.GetTerrainObject(new WorldLoc(x, y)) == null && game.World.GetTerrainObject(new WorldLoc(x, y + 1)) == null);
			if (free || tries == 50)
			{
				return game;
			}
		}
	}

	private static byte[] Save(Game game)
	{
		var serializer = new ByteSerializer();
		serializer.Add((int)SaveVersion.CurrVersion);
		game.Save(serializer, Config.SaveType.Full);
		return serializer.GetBytes(false);
	}

	// Everything of a saved game but the players' gold clocks, which a load restarts on purpose ("premit gold").
	private static byte[] SaveWorld(Game game)
	{
		var serializer = new ByteSerializer();
		game.MapDesc.Save(serializer, Config.SaveType.Full);
		game.GameDescription.Save(serializer, Config.SaveType.Full);
		game.World.Save(serializer);
		game.WorldObjectsMgr.Save(serializer);
		foreach (Player player in game.Players)
		{
			serializer.Add(player.CurrencySetPlayer.GetGold());
			serializer.Add(player.CycleScore);
		}
		return serializer.GetBytes(false);
	}

	// The config writes its numbers with a dot, which a machine whose culture writes a comma reads alike.
	[Fact]
	public void ConfigReadsItsNumbersAlikeInACommaDecimalCulture()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			Xunit.Assert.Equal(0.1f, LoadConfig().GoodTradeBonus);
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void AntsCarryBerriesToThePalaceEachCycleAndTheGameSavesAndLoads()
	{
		Config config = LoadConfig();
		// Player 1's palace stands at 9.5,9.5 (cells 8..11); the road runs along its top side, past a berry bush.
		Game game = NewGameWithFreeRow(config, 12, 5, 12);
		Player player = game.Players[1];
		// The bush is the world's only harvestable, so that the ants carry nothing else (as the editor clears them).
		foreach (WOHarvestable harvestable in game.WorldObjectsMgr.AllWorldObjects.OfType<WOHarvestable>().ToList())
		{
			harvestable.Die(game);
		}
		var bush = (TerrainObject)game.WorldObjectsMgr.CreateWorldObject(game.World, config, "wo_berry_bush", null, -1, -3, 0, false);
		bush.SetLoc(game.World, new WorldLoc(7, 13));
		player.PlaceResource(game, new WorldLoc(5, 12), "wo_house", null, -3, game.GameCycle);
		for (int x = 6; x <= 12; x++)
		{
			player.PlaceResource(game, new WorldLoc(x, 12), "wo_road", null, -3, game.GameCycle);
		}
		int berryValue = 10;

		var processing = new GameProcessingServer(null, game);
		for (int cycle = 1; cycle <= 3; cycle++)
		{
			Xunit.Assert.True(processing.InitialProcessing(false));
			Xunit.Assert.Equal(berryValue, player.CycleScore);
		}

		byte[] saved = Save(game);
		Game loaded = Game.LoadFromBytes(config, saved, GameUseFlags.IsServer);
		Xunit.Assert.NotNull(loaded);
		Xunit.Assert.Equal(SaveWorld(game), SaveWorld(loaded));
		Xunit.Assert.Equal(saved.Length, Save(loaded).Length);

		// The loaded game goes on as the saved one would.
		new GameProcessingServer(null, loaded).InitialProcessing(false);
		Xunit.Assert.Equal(berryValue, loaded.Players[1].CycleScore);
	}
}
