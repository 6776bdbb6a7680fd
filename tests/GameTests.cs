/*
 * Drives the game's classes frame by frame with fixed time steps, sets mouse and key state through
 * Engine.Input, and checks the results through the game's state and the engine's log files. Mouse
 * and key state stays in the process between calls, so a test that holds a button or key releases
 * it in a finally block. Otherwise the next test, which runs after it and not in parallel, would
 * start with it still held. Tests that set their own log file call Core.Shutdown before they read
 * that file back.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Elf2D;
using TheStory;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The game's jobs, through its own classes as MainGameLoop joins them; the engine stand-in logs what they draw and play.
	/// </summary>
	public class GameTests
	{
		/// <summary>
		/// One frame at 60 frames per second, about 0.0167 s, so 600 frames make ten seconds of
		/// game time.
		/// </summary>
		private const float Frame = 1f / 60f;

		private static Font LoadFont()
		{
			return new Font("Data/Fonts/Font.fnt", "Data/Fonts/Font.tga");
		}

		/// <summary>
		/// Reads a private Player field of Game by its name. If no private instance field has that
		/// name, GetField returns null and the GetValue call throws.
		/// </summary>
		private static float Love(Game game, string player)
		{
			return ((Player)typeof(Game).GetField(player, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game)).Love;
		}

		[Fact]
		public void TheGameStartsRunsAFrameAndLogs()
		{
			// Runs the built game as its own process in the test output folder. Its standard input
			// is closed at once, and the test waits for it to exit and expects exit code 0.
			ProcessStartInfo start = new ProcessStartInfo("dotnet", "TheStory.dll");
			start.WorkingDirectory = AppContext.BaseDirectory;
			start.RedirectStandardInput = true;
			start.RedirectStandardOutput = true;
			Process game = Process.Start(start);
			game.StandardInput.Close();
			string output = game.StandardOutput.ReadToEnd();
			game.WaitForExit();

			Assert.Equal(0, game.ExitCode);
			Assert.Contains("Preloaded Elf2D DLL", output);
			// The log is read from the output folder, which was the game's working directory.
			string log = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "elf2d.log.txt"));
			Assert.Contains("window 800x600 windowed \"The Story\"", log);
			Assert.Contains("texture Data/Fonts/Font.tga 416x16", log);
			Assert.Contains("sound TakeGood loaded", log);
			Assert.Contains("frame 1", log);
		}

		[Fact]
		public void AfterTheIntroAClickOnPlayStartsTheGame()
		{
			// The mouse is put at 700,530 with the left button held before the first frame, and
			// both stay that way for ten seconds of frames.
			MainMenu menu = new MainMenu(LoadFont());
			Engine.Input("mouse 700 530");
			Engine.Input("down LEFT");
			try
			{
				for (int frame = 0; frame < 600; frame++)
				{
					menu.Update(Frame);
					menu.Render();
				}
				Assert.False(menu.HasEnded);

				// One second with the mouse at 100,530 still leaves the menu running. Back at
				// 700,530 with the button still held, a single frame ends it.
				Engine.Input("mouse 100 530");
				for (int frame = 0; frame < 60; frame++)
				{
					menu.Update(Frame);
					menu.Render();
				}
				Assert.False(menu.HasEnded);

				Engine.Input("mouse 700 530");
				menu.Update(Frame);
				Assert.True(menu.HasEnded);

				// Back from the end, the intro plays again before PLAY can be clicked.
				menu.Reset();
				menu.Update(Frame);
				menu.Render();
				Assert.False(menu.HasEnded);
			}
			finally
			{
				// Releases the button even if an assert failed.
				Engine.Input("up LEFT");
			}
		}

		[Fact]
		public void PlayThrowsMessagesAndBonusesAndShowsBothLoves()
		{
			// The log goes to a file in the current directory, read back once Shutdown has run.
			Core.ConfigSetSystemLogMode(LogMode.File, "play.log.txt");
			Game game = new Game();
			game.Init();
			game.Reset();
			// Three seconds of frames with the mouse at 400,100.
			Engine.Input("mouse 400 100");
			for (int frame = 0; frame < 180; frame++)
			{
				game.Update(Frame);
				game.Render();
			}
			Core.Shutdown();

			string log = File.ReadAllText("play.log.txt");
			Assert.True(Regex.Matches(log, "sound Message 0.9 0").Count >= 4);
			// The escaped backslash matches the path separator, and the group accepts any of the
			// three bonus textures.
			Assert.Matches(@"quad Data\\Bonus(Phone|Tv|Broom)\.tga", log);
			Assert.Contains("quad IndicatorMale", log);
			Assert.Contains("quad IndicatorFemale", log);
			Assert.False(game.HasEnded);
		}

		[Fact]
		public void CatchingChangesLoveWithinZeroToHundredWithAnExplosion()
		{
			Core.ConfigSetSystemLogMode(LogMode.File, "catch.log.txt");
			Game game = new Game();
			game.Init();
			game.Reset();
			// A separate male player catches messages at its own position, and its love is checked
			// after each catch. The expected sequence is 100, 60, 65, 25, 0, so each change is
			// checked against the love the previous catch left.
			Player player = new Player(PlayerGender.Male);
			MessageType[] caught = { MessageType.Heart, MessageType.BadHeart, MessageType.Phone, MessageType.BadTalk, MessageType.VeryBadMessage };
			float[] loves = { 100f, 60f, 65f, 25f, 0f };
			for (int i = 0; i < caught.Length; i++)
			{
				player.OnCollision(game, new Message(PlayerGender.Male, caught[i], player.Position, -1f, 100f));
				Assert.Equal(loves[i], player.Love);
			}
			// One render after the catches, so that the effects it draws reach the log before it
			// is read.
			game.Render();
			Core.Shutdown();

			string log = File.ReadAllText("catch.log.txt");
			Assert.Contains("sound TakeGood 0.9 0", log);
			Assert.Contains("sound TakeBad 0.9 0", log);
			Assert.Contains("quad EffectHeart", log);
			Assert.Contains("quad EffectBroken", log);
		}

		[Fact]
		public void HoldingSpaceDrainsBothLovesUntilTheGameEnds()
		{
			Game game = new Game();
			game.Init();
			game.Reset();
			Engine.Input("down SPACE");
			try
			{
				for (int frame = 0; frame < 100; frame++)
				{
					game.Update(Frame);
				}
				// After 100 frames, about 1.67 s, both loves equal 95 when rounded to two
				// decimals.
				Assert.Equal(95f, Love(game, "malePlayer"), 2);
				Assert.Equal(95f, Love(game, "femalePlayer"), 2);

				// Stops as soon as the game ends, with 3000 frames (50 s) as the most the loop
				// will run.
				for (int frame = 0; frame < 3000 && !game.HasEnded; frame++)
				{
					game.Update(Frame);
				}
				Assert.True(game.HasEnded);
			}
			finally
			{
				Engine.Input("up SPACE");
			}
		}

		[Fact]
		public void TheEndEndsOnlyAfterEightSeconds()
		{
			// 79 steps of 0.1 s make about 7.9 s and 82 steps about 8.2 s. Sums of 0.1 are not
			// exact in float, so these two checks sit either side of 8 s rather than on it.
			TheEnd end = new TheEnd(LoadFont());
			end.Reset();
			for (int frame = 0; frame < 79; frame++)
			{
				end.Update(0.1f);
				end.Render();
			}
			Assert.False(end.HasEnded);

			for (int frame = 0; frame < 3; frame++)
			{
				end.Update(0.1f);
				end.Render();
			}
			Assert.True(end.HasEnded);
		}
	}
}
