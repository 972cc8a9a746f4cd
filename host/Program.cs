// The host: does Unity's part for the game. It builds the startup scene, runs frames, feeds input from commands
// (standard input, or a script file) and prints the screen. Online by default, against the PlayerIO service
// stand-in (started here when nothing answers on its port); --standalone plays with the game's own server.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LanleVo.Simulation;
using UnityEngine;

namespace LanleVoHost
{
	public static class Program
	{
		private const string Usage = "usage: host [--standalone] [--script FILE] [--delta SECONDS]";

		private static float _delta = 1f / 30f;

		public static int Main(string[] args)
		{
			bool standalone = false;
			TextReader commands = Console.In;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--standalone")
					standalone = true;
				else if (args[i] == "--script" && i + 1 < args.Length)
					commands = File.OpenText(args[++i]);
				else if (args[i] == "--delta" && i + 1 < args.Length)
					_delta = float.Parse(args[++i], CultureInfo.InvariantCulture);
				else
				{
					Console.Error.WriteLine(Usage);
					return 2;
				}
			}

			Process service = standalone ? null : StartService();
			Start(standalone);
			string line;
			bool running = true;
			while (running && (line = commands.ReadLine()) != null)
			{
				try
				{
					running = Run(line.Trim());
				}
				catch (Exception e)
				{
					Console.WriteLine("command failed: " + line + ": " + (e.InnerException ?? e).Message);
				}
			}
			SceneBuilder.Quit();
			if (service != null)
			{
				service.Kill();
				service.WaitForExit();
			}
			return 0;
		}

		// Starts the client as Unity would: the DebugMgr setting "Standalone" (read from PlayerPrefs) picks the mode.
		public static void Start(bool standalone)
		{
			PlayerPrefs.SetInt("Standalone", standalone ? 1 : 0);
			SceneBuilder.Build();
		}

		// Runs one command; false on quit.
		public static bool Run(string line)
		{
			string[] words = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#"))
				return true;
			string rest = words.Length > 1 ? words[1] : string.Empty;
			string[] values = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			switch (words[0])
			{
				case "frames":
					Frames(int.Parse(rest, CultureInfo.InvariantCulture));
					break;
				case "press":
					UIManager.instance.Press(Control<IUIObject>(rest));
					Frames(1);
					break;
				case "type" when rest.StartsWith("gui "):
					// Keys typed into the GUI text control that has the keyboard focus (a click in it gave it).
					Input.Type(rest.Substring(4));
					Frames(1);
					break;
				case "type":
					int split = rest.IndexOf(' ');
					string typed = split < 0 ? string.Empty : rest.Substring(split + 1);
					SpriteRoot area = Control<SpriteRoot>(split < 0 ? rest : rest.Substring(0, split));
					int insert = 0;
					if (area is UITextField)
						((UITextField)area).SetInputText(typed, ref insert);
					else
					{
						// A text control the game draws with GUI over the sprite: a click in the sprite's middle gives it the
						// keyboard focus, then the keys are typed. One UI unit is one pixel from the screen's middle.
						Vector3 middle = area.transform.position + area.GetCenterPoint();
						Run("click " + (middle.x + UnityEngine.Screen.width / 2f).ToString(CultureInfo.InvariantCulture) + " " + (middle.y + UnityEngine.Screen.height / 2f).ToString(CultureInfo.InvariantCulture));
						Input.Type(typed);
					}
					Frames(1);
					break;
				case "key":
					// Keys joined by '+' are held together (LeftShift+LeftAlt+D): the last goes down once the others are held.
					string[] keys = rest.Split('+');
					foreach (string held in keys)
					{
						Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), held), true);
						if (held != keys[keys.Length - 1])
							Frames(1);
					}
					Frames(1);
					foreach (string held in keys)
						Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), held), false);
					Frames(1);
					break;
				case "mouse":
				case "click":
				case "rightclick":
					Vector3 at = values[0] == "gui" ? GuiPoint(rest.Substring(4)) : ScreenPoint(values);
					Input.SetMousePosition(at.x, at.y);
					Frames(1);
					if (words[0] != "mouse")
					{
						int button = words[0] == "click" ? 0 : 1;
						Input.SetMouseButton(button, true);
						Frames(1);
						Input.SetMouseButton(button, false);
						Frames(1);
					}
					break;
				case "drag":
					// The left button goes down where the mouse is, the mouse moves to the point while held, then the button goes up.
					Vector3 to = ScreenPoint(values);
					Input.SetMouseButton(0, true);
					Frames(1);
					Input.SetMousePosition(to.x, to.y);
					Frames(1);
					Input.SetMouseButton(0, false);
					Frames(1);
					break;
				case "observe":
					// Follows an observer link, as GameInputMgr copies it, as its page does: the client is handed the player and
					// the place to watch (the observer string) and observes the world from the main menu.
					Dictionary<string, string> query = new Dictionary<string, string>();
					foreach (string pair in rest.Substring(rest.IndexOf('?') + 1).Split('&'))
						query[pair.Split('=')[0]] = pair.Substring(pair.IndexOf('=') + 1);
					Globals.DebugMgr.UseObserverString = true;
					Globals.DebugMgr.ForcedObserverString = query["player"] + "," + query["x"] + "," + query["y"];
					((MainMenu)Globals.WindowMgr.GetMainWindow()).LaunchObserver(query["observe"], () => { });
					Frames(1);
					break;
				case "print":
					Console.Write(Screen());
					break;
				case "quit":
					return false;
				default:
					Console.WriteLine("unknown command: " + line + " (commands: frames N, press PATH, press PATH N, type PATH TEXT (a text field, or a sprite a GUI text control is drawn over), type gui TEXT, key KEY, mouse X Y, click X Y, rightclick X Y, mouse world X Y|free, click world X Y|free, rightclick world X Y, mouse gui TEXT [+N], click gui TEXT [+N], drag X Y, drag world X Y, observe LINK, print, quit)");
					break;
			}
			return true;
		}

		// Runs frames in real time, as the player does: the service's answers come while they run.
		public static void Frames(int count)
		{
			for (int frame = 0; frame < count; frame++)
			{
				Stopwatch frameTime = Stopwatch.StartNew();
				Engine.RunFrame(_delta);
				int left = (int)(_delta * 1000f - frameTime.ElapsedMilliseconds);
				if (left > 0)
					Thread.Sleep(left);
			}
		}

		// A screen point ("X Y"), or the screen point of a world point through the game's camera ("world X Y"), or of the
		// middle of the free tile nearest the player's palace that the picked resource may go on ("world free").
		private static Vector3 ScreenPoint(string[] values)
		{
			bool world = values[0] == "world";
			Vector3 point = world && values[1] == "free" ? FreeTile() : new Vector3(
				float.Parse(values[world ? 1 : 0], CultureInfo.InvariantCulture), float.Parse(values[world ? 2 : 1], CultureInfo.InvariantCulture), 0f);
			if (!world)
				return point;
			// The game's own mapping (GameInputMgr.ScreenToWorld) turned round: the point's place on the whole map, less the camera's.
			Vector3 global = CameraController.WorldToGlobalScreen(point) - Globals.GameInstance.CameraController.transform.position;
			return new Vector3(global.x + UnityEngine.Screen.width / 2f, global.y + UnityEngine.Screen.height / 2f, 0f);
		}

		// The middle of the GUI control that drew the text (as print shows it after "gui: ") in the last frame, or of the one
		// drawn N after it ("TEXT +N": an empty text field after its label); GUI points are counted from the top left of the screen.
		private static Vector3 GuiPoint(string text)
		{
			int after = 0;
			int split = text.LastIndexOf(" +", StringComparison.Ordinal);
			if (split >= 0 && int.TryParse(text.Substring(split + 2), NumberStyles.None, CultureInfo.InvariantCulture, out after))
				text = text.Substring(0, split);
			int drawn = GUILayoutUtility.Drawn.FindIndex(shown => shown.Replace("\n", " | ") == text);
			if (drawn < 0 || drawn + after >= GUILayoutUtility.Drawn.Count)
				throw new ArgumentException("no GUI control shows " + text);
			Vector2 middle = GUILayoutUtility.DrawnAt[drawn + after].center;
			return new Vector3(middle.x, UnityEngine.Screen.height - middle.y, 0f);
		}

		// The game builds its worlds at random: the tile is found with the game's own placement rule (Player.CanPlaceResource).
		private static Vector3 FreeTile()
		{
			Game game = Globals.GameInstance.Game;
			Player player = Globals.GameInstance.LocalPlayer;
			string resource = Globals.GameInstance.GameInputMgr.GetSelectedResourceButton();
			WorldLoc home = player.GetBaseLoc(game);
			for (int distance = 1; distance < game.World.XSize / 2; distance++)
			{
				for (int dx = -distance; dx <= distance; dx++)
				{
					for (int dy = -distance; dy <= distance; dy++)
					{
						WorldLoc beside = new WorldLoc((float)Math.Floor(home.X) + dx, (float)Math.Floor(home.Y) + dy);
						WorldLoc loc = beside.Clone();
						loc.Normalize(game.World.XSize, game.World.YSize);
						// The click goes to the tile beside the palace as found: the game's own mapping wraps the point clicked.
						if (player.CanPlaceResource(game, loc, resource, true, false, reason => { }))
							return new Vector3(beside.X + 0.5f, beside.Y + 0.5f, 0f);
					}
				}
			}
			throw new InvalidOperationException("no free tile for " + resource);
		}

		// The control at the path; "PATH N": the Nth of the active objects at that path, in the order print lists them
		// (GameObject.Find gives the first).
		private static T Control<T>(string path) where T : class
		{
			int nth;
			int split = path.LastIndexOf(' ');
			GameObject go;
			if (split > 0 && int.TryParse(path.Substring(split + 1), NumberStyles.None, CultureInfo.InvariantCulture, out nth))
			{
				List<GameObject> found = new List<GameObject>();
				foreach (Transform root in UnityEngine.Object.FindObjectsOfType(typeof(Transform)))
				{
					if (root.parent == null)
						FindAll(root, root.name, path.Substring(0, split), found);
				}
				go = nth >= 1 && nth <= found.Count ? found[nth - 1] : null;
			}
			else
				go = GameObject.Find(path);
			if (go == null)
				throw new ArgumentException("no active object " + path);
			foreach (Component component in go.GetComponents<Component>())
			{
				if (component is T)
					return component as T;
			}
			throw new ArgumentException(path + " has no " + typeof(T).Name);
		}

		private static void FindAll(Transform at, string atPath, string path, List<GameObject> found)
		{
			if (("/" + atPath).EndsWith("/" + path, StringComparison.Ordinal))
				found.Add(at.gameObject);
			foreach (Transform child in at)
			{
				if (child.gameObject.activeSelf)
					FindAll(child, atPath + "/" + child.name, path, found);
			}
		}

		// What the screen shows: each window (its texts, values and buttons by path) and the world's objects.
		public static string Screen()
		{
			StringBuilder screen = new StringBuilder();
			foreach (Window window in UnityEngine.Object.FindObjectsOfType(typeof(Window)))
			{
				if (window.transform.parent == null)
				{
					screen.AppendLine("window " + window.name + " (" + window.GetType().Name + ")");
					Controls(window.transform, window.name, screen);
				}
			}
			foreach (MouseoverDisplay tooltip in UnityEngine.Object.FindObjectsOfType(typeof(MouseoverDisplay)))
			{
				screen.AppendLine("tooltip " + tooltip.name);
				Controls(tooltip.transform, "tooltip", screen);
			}
			foreach (string text in GUILayoutUtility.Drawn)
				screen.AppendLine("gui: " + text.Replace("\n", " | "));
			// What the clipboard holds (an observer link that Ctrl+C or the options' copy put there).
			if (TextEditor.CopyBuffer != null)
				screen.AppendLine("clipboard: " + TextEditor.CopyBuffer);
			// The prompts the tutorial and the hints show over the world, the tutorial's info at the top, a recipe altar's prompt, the palace's, an
			// empty seat's invite prompt or its invite pending over the palace, and a world object's message while its panel is brought in.
			foreach (Type shown in new[] { typeof(HintPrompt), typeof(TutorialStaticInfoDisplay), typeof(RecipeAltarPrompt), typeof(PalacePrompt), typeof(EmptyThronePrompt), typeof(InviteSentPrompt), typeof(WORenderDialog) })
			{
				foreach (MonoBehaviour prompt in UnityEngine.Object.FindObjectsOfType(shown))
				{
					if (prompt is WORenderDialog && ((WORenderDialog)prompt).DialogPanel.Dismissed)
						continue;
					screen.AppendLine("prompt " + prompt.name + " (" + shown.Name + ")");
					Controls(prompt.transform, prompt.name, screen);
				}
			}
			if (Globals.GameInstance != null && Globals.GameInstance.Game != null)
			{
				Game game = Globals.GameInstance.Game;
				Player local = Globals.GameInstance.LocalPlayer;
				screen.AppendLine("world " + game.World.XSize + "x" + game.World.YSize + ", cycle " + game.CurrCycleIncrementAcrossPhases + (local == null ? string.Empty : ", you are player " + local.PlayerIndex) + ", camera on " + Globals.GameInstance.CameraController.ScreenCenter());
				foreach (WorldObject wo in game.WorldObjectsMgr.AllWorldObjects)
					screen.AppendLine("  " + wo.ObjectID + " " + wo.WODesc.Key + " at " + wo.Loc.X + "," + wo.Loc.Y + (wo.Rotation != 0 ? " turned " + wo.Rotation : string.Empty) + (wo.PlayerIndex >= 0 ? " of player " + wo.PlayerIndex : string.Empty) + (wo.IsGhost ? " (ghost)" : string.Empty) + Recipe(wo));
			}
			return screen.ToString();
		}

		// What a recipe altar makes, once its recipe is set.
		private static string Recipe(WorldObject wo)
		{
			WORecipeAltar altar = wo as WORecipeAltar;
			return altar != null && altar.HasValidRecipe() ? " making " + altar.GetOutputGoodKey() + " level " + altar.GetOutputGoodLevel() : string.Empty;
		}

		private static void Controls(Transform at, string path, StringBuilder screen)
		{
			foreach (Component component in at.gameObject.GetComponents<Component>())
			{
				SpriteText text = component as SpriteText;
				AutoSpriteControlBase control = component as AutoSpriteControlBase;
				if (text != null && !text.IsHidden() && !string.IsNullOrEmpty(text.Text) && !(at.parent != null && at.parent.GetComponent<AutoSpriteControlBase>() != null))
					screen.AppendLine("  text " + path + ": " + text.Text);
				else if (control is UITextField)
					screen.AppendLine("  field " + path + ": " + control.Text);
				else if (control is UIStateToggleBtn)
				{
					// A book of the vault shows the item it holds as an icon: its key stands for it.
					LibraryBook book = control.GetComponent<LibraryBook>();
					screen.AppendLine("  toggle " + path + ": " + (book != null ? book.ItemType : control.Text) + " [state " + ((UIStateToggleBtn)control).StateNum + "]");
				}
				else if (control is UIRadioBtn)
				{
					// A button of the resources panel shows the world object it places as an icon: its key stands for it.
					ResourceButton resource = control.GetComponent<ResourceButton>();
					screen.AppendLine("  radio " + path + ": " + (resource != null ? resource.resource : control.Text) + " [" + ((UIRadioBtn)control).Value + "]");
				}
				else if (control != null && !control.IsHidden())
					screen.AppendLine("  button " + path + (string.IsNullOrEmpty(control.Text) ? string.Empty : ": " + control.Text) + (control.controlIsEnabled ? string.Empty : " (disabled)"));
			}
			foreach (Transform child in at)
			{
				if (child.gameObject.activeSelf)
					Controls(child, path + "/" + child.name, screen);
			}
		}

		// The service stand-in, started from its program beside this one unless something answers on its port already.
		private static Process StartService()
		{
			string port = Environment.GetEnvironmentVariable("PLAYERIO_PORT") ?? "8790";
			Environment.SetEnvironmentVariable("PLAYERIO_URL", "http://127.0.0.1:" + port);
			try
			{
				using (new TcpClient("127.0.0.1", int.Parse(port, CultureInfo.InvariantCulture)))
					return null;
			}
			catch (SocketException)
			{
			}
			string data = Environment.GetEnvironmentVariable("PLAYERIO_DATA") ?? Path.Combine(Directory.GetCurrentDirectory(), "playerio-data");
			return StartService(port, data);
		}

		// The service stand-in as a process of its own, from its program beside this one, serving 127.0.0.1 on the port with
		// its data in the folder (the config, news and help it serves put in its gamefs/). Its first line says where it serves;
		// what it writes after that is read and let go, so that it never waits on a full pipe.
		public static Process StartService(string port, string data)
		{
			foreach (string file in new[] { "Config.xml", "News.xml", "Help/contents.xml" })
			{
				Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(data, "gamefs", file)));
				File.Copy(Path.Combine(AppContext.BaseDirectory, "Data", file), Path.Combine(data, "gamefs", file), true);
			}
			ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "PlayerIOService.dll"));
			start.Environment["PLAYERIO_PORT"] = port;
			start.Environment["PLAYERIO_DATA"] = data;
			start.RedirectStandardOutput = true;
			Process service = Process.Start(start);
			Console.WriteLine(service.StandardOutput.ReadLine());
			service.StandardOutput.BaseStream.CopyToAsync(Stream.Null);
			return service;
		}
	}
}
