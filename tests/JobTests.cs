/*
 * Drives the game's form through whole jobs by raising its clicks and keys and reading its private
 * state back. The jobs are opening a project, going from the title through the intro to the table,
 * new games, playing and discarding, the info box, the computer's reply, the game's end, the about
 * box, sound and exit. Each test builds a Table for a named project and uses Open to stop at the
 * title or Start to reach the table. The using block disposes the Table when the test ends. Saved
 * reads values back from the written XML, and the tests read Modal's result as the text of the
 * message box an action raised.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Mravenci.Tests
{
	/// <summary>
	/// One test a job that the program offers, each through the form as Program.Main creates it.
	/// </summary>
	public class JobTests
	{
		/// <summary>
		/// Raises a control's Click handlers by invoking its protected OnClick through reflection,
		/// because PictureBox has no public PerformClick; RuleTests uses this too.
		/// </summary>
		internal static void Click(Control c)
		{
			typeof(Control).GetMethod("OnClick", Table.All).Invoke(c, new object[] { EventArgs.Empty });
		}

		[Fact]
		public void ProjectOpensWithTitlePictureAndTitle()
		{
			using (Table t = new Table("title").Open())
			{
				// Open stops on the title screen, where the caption, the background image and the
				// menu text come from the project and the deck holds three cards.
				Assert.Equal("Test title", t.Form.Text);
				Assert.NotNull(((PictureBox)t.Get("bg")).Image);
				Assert.Equal("Nová", ((MenuItem)t.Get("menuItem2")).Text);
				Assert.Equal(3, ((Hashtable)t.Get("cards")).Count);
			}
		}

		[Fact]
		public void NoArgumentTakesTheXmlBesideTheProgramAndAMissingOneIsReported()
		{
			// The program runs as its own process in a fresh temporary folder, so the only XML
			// beside it is the one written here and no earlier log can satisfy the check.
			string dir = Path.Combine(Path.GetTempPath(), "logicard-noarg");
			Directory.CreateDirectory(dir);
			// Copies the libraries and the Logicard.exe files so that mono can load the program
			// from that folder.
			foreach (string f in Directory.GetFiles(Table.Dir))
				if (f.EndsWith(".dll") || f.EndsWith(".so") || Path.GetFileName(f).StartsWith("Logicard.exe"))
					File.Copy(f, Path.Combine(dir, Path.GetFileName(f)), true);
			File.WriteAllText(Path.Combine(dir, "_solo.xml"), "<logicard title=\"Solo\"><conf/><cards/></logicard>");
			File.Delete(Path.Combine(dir, "_solo.log"));
			ProcessStartInfo start = new ProcessStartInfo("mono", "Logicard.exe");
			start.WorkingDirectory = dir;
			start.UseShellExecute = false;
			using (Process program = Process.Start(start))
			{
				string log = Path.Combine(dir, "_solo.log");
				// Polls every 200 ms, at most 100 times (about 20 seconds), until the log shows
				// the program waiting for a player; the kill happens either way, so a timeout
				// surfaces as the failed Contains below.
				for (int i = 0; i < 100 && !(File.Exists(log) && File.ReadAllText(log).Contains("Waiting for player")); i++)
					Thread.Sleep(200);
				program.Kill();
				Assert.Contains("_solo.xml", File.ReadAllText(log));
			}

			// A project whose XML is absent reports the file name in a message box and leaves the
			// about picture showing instead of the table.
			Logicard missing = new Logicard("nothere");
			Assert.Contains("File nothere.xml not found!", Table.Modal(() => missing.Show()));
			Assert.True(((PictureBox)typeof(Logicard).GetField("about", Table.All).GetValue(missing)).Visible);
			missing.Dispose();
		}

		[Fact]
		public void TitleThenIntroThenTableWithBothHandsDealt()
		{
			using (Table t = new Table("intro").Open())
			{
				PictureBox bg = (PictureBox)t.Get("bg");
				// Escape on the title leaves the background's Tag null, so nothing advances; each
				// click then moves one stage, title to intro to the dealt table, with Tag marking
				// the stage.
				t.Key(Keys.Escape);
				Assert.Null(bg.Tag);
				Click(bg);
				Assert.Equal("intro", bg.Tag);
				Click(bg);
				Assert.Equal("ok", bg.Tag);
				Assert.True(((Panel)t.Get("cardPanel")).Visible);
				// No null slot in either hand means both hands were dealt in full.
				Assert.DoesNotContain(null, t.P(0).cards);
				Assert.DoesNotContain(null, t.P(1).cards);
			}
		}

		[Fact]
		public void NewGameResetsBothSidesAndCountsTheMatch()
		{
			// The match counter starts at 0 and is saved again on each new game, whether started
			// from the menu or with F5.
			using (Table t = new Table("newgame", Table.Players + "<matches>0</matches>").Open())
			{
				((MenuItem)t.Get("menuItem2")).PerformClick();
				Assert.True(((Panel)t.Get("cardPanel")).Visible);
				Assert.Equal("1", t.Saved("/logicard/conf/matches"));
				// Disturbs tower, stock and hand so that F5 must restore each one: tower 30, res2
				// 5 and a full hand.
				t.P(0).tgt = 50;
				t.P(1).res2 = 0;
				t.P(0).cards[3] = null;
				t.Key(Keys.F5);
				Assert.Equal(30, t.P(0).tgt);
				Assert.Equal(5, t.P(1).res2);
				Assert.DoesNotContain(null, t.P(0).cards);
				Assert.Equal("2", t.Saved("/logicard/conf/matches"));
			}
		}

		[Fact]
		public void PlayingACardPaysAppliesAndPassesTheTurn()
		{
			using (Table t = new Table("play").Start())
			{
				// The hands are replaced so the cards in play are known, z for the player and x
				// for the computer.
				t.Hand(0, "z");
				t.Hand(1, "x");
				t.Click(0, MouseButtons.Left);
				// z costs 2 of res1 and builds 3 tower and 2 wall; after the computer's turn the
				// player collects production 2 of each.
				Assert.Equal(new[] { 5, 7, 33, 12 }, new[] { t.P(0).res1, t.P(0).res2, t.P(0).tgt, t.P(0).def });
				// From stocks of 5, tower 30 and wall 10: res1 is 5 − 2 + 2 = 5, res2 is 5 + 2 =
				// 7, tower 33 and wall 12; rounds reaching 2 counts one turn for each side.
				Assert.Equal(0, t.Get("ap"));
				Assert.Equal(2, t.Get("rounds"));
			}
		}

		[Fact]
		public void RightClickDiscardsAndPassesTheTurn()
		{
			using (Table t = new Table("discard").Start())
			{
				t.Hand(0, "z");
				t.Hand(1, "x");
				t.Click(0, MouseButtons.Right);
				// A discard pays and applies nothing, so res1 only gains production, 5 + 2 = 7,
				// and tower and wall stay at 30 and 10.
				Assert.Equal(new[] { 7, 30, 10 }, new[] { t.P(0).res1, t.P(0).tgt, t.P(0).def });
				Assert.Equal(2, t.Get("rounds"));
			}
		}

		[Fact]
		public void InfoBoxOpensStepsAndToggles()
		{
			using (Table t = new Table("info").Start())
			{
				t.Hand(0, "z", "x");
				Panel info = (Panel)t.Get("cardInfo");
				// D3 opens the info box without playing, the arrows step through cards, and A
				// hides and shows the box.
				t.Key(Keys.D3);
				Assert.True(info.Visible);
				t.Key(Keys.Right);
				t.Key(Keys.Right);
				t.Key(Keys.Left);
				Assert.Equal(3, t.Get("infoCardId"));
				t.Key(Keys.A);
				Assert.False(info.Visible);
				t.Key(Keys.A);
				Assert.True(info.Visible);
				// While the box is open, a middle or left click only points it at that card, so
				// rounds stays 0.
				t.Click(5, MouseButtons.Middle);
				Assert.Equal(5, t.Get("infoCardId"));
				t.Click(1, MouseButtons.Left);
				Assert.Equal(1, t.Get("infoCardId"));
				Assert.Equal(0, t.Get("rounds"));
			}
		}

		[Fact]
		public void ComputerPlaysAfterTheHuman()
		{
			using (Table t = new Table("computer").Start())
			{
				t.Hand(0, "z");
				t.Hand(1, "u");
				t.Click(0, MouseButtons.Left);
				// The computer's u costs 3 of res2 and takes 5 off the player's wall of 12.
				Assert.Equal(7, t.P(0).def);
				// The computer's res2 is 5, less u's cost of 3, plus production of 2, giving 4.
				Assert.Equal(4, t.P(1).res2);
			}
		}

		[Fact]
		public void GameEndsWithTheWinnerSavedAndAClickStartsAnother()
		{
			using (Table t = new Table("end").Start())
			{
				t.Hand(0, "u");
				// With no wall, u's 5 take the computer's tower from 3 below 1, and the player
				// wins.
				t.P(1).tgt = 3;
				t.P(1).def = 0;
				string text = Table.Modal(() => t.Click(0, MouseButtons.Left));
				Assert.Contains("Vyhrál Hráč.", text);
				Assert.False((bool)t.Get("game"));
				// The win is stored as player[1]'s score and shown on the label; a click on the
				// background then deals a fresh game with the tower back at 30.
				Assert.Equal("1", t.Saved("/logicard/conf/player[1]/@score"));
				Assert.Equal("Hráč: 1", ((Label)t.Get("p1score")).Text);
				Click((PictureBox)t.Get("bg"));
				Assert.True((bool)t.Get("game"));
				Assert.Equal(30, t.P(1).tgt);
			}
		}

		[Fact]
		public void AboutOpensAndAClickClosesIt()
		{
			using (Table t = new Table("about").Start())
			{
				PictureBox about = (PictureBox)t.Get("about");
				// F1 shows the about picture and disables the game menu while it is up; clicking
				// the picture brings the table back.
				t.Key(Keys.F1);
				Assert.True(about.Visible);
				Assert.False(((MenuItem)t.Get("menuItem1")).Enabled);
				Click(about);
				Assert.False(about.Visible);
				Assert.True(((Panel)t.Get("cardPanel")).Visible);
			}
		}

		[Fact]
		public void SoundSwitchIsSavedAndCardsPlayTheirSound()
		{
			using (Table t = new Table("sound", Table.Players + "<sound>1</sound>").Open())
			{
				CheckBox sound = (CheckBox)t.Get("PlaySoundSwitch");
				// Changing Checked does not save by itself, so the handler is called after each
				// change and writes 0 or 1 into conf/sound.
				sound.Checked = false;
				t.Call("PlaySoundSwitch_Click", sound, EventArgs.Empty);
				Assert.Equal("0", t.Saved("/logicard/conf/sound"));
				sound.Checked = true;
				t.Call("PlaySoundSwitch_Click", sound, EventArgs.Empty);
				Assert.Equal("1", t.Saved("/logicard/conf/sound"));

				// Two presses of A take the game from the title to the table, as the two clicks do
				// in the intro test.
				t.Key(Keys.A);
				t.Key(Keys.A);
				t.Hand(0, "z");
				t.Click(0, MouseButtons.Left);
				Assert.True((bool)t.Get("playSound"));
				Assert.IsType<Logicard.Sound>(((Hashtable)t.Get("sounds"))["card"]);
			}
		}

		[Fact]
		public void EscapeTwiceExits()
		{
			using (Table t = new Table("exit").Start())
			{
				// An A between two Escapes cancels the first one, so the form survives; two
				// Escapes in a row dispose it.
				t.Key(Keys.Escape);
				t.Key(Keys.A);
				t.Key(Keys.Escape);
				Assert.False(t.Form.IsDisposed);
				t.Key(Keys.Escape);
				Assert.True(t.Form.IsDisposed);
				// Application.Exit leaves a quit message for this thread's next message loop.
				Application.DoEvents();
			}
		}

		[Fact]
		public void ProjectSettingsDealAffordableCardsOnlyAndLog()
		{
			// In hasres mode only cards the receiver can afford are dealt, so x reaches neither
			// hand, and loading is logged to _settings.log in the working folder.
			using (Table t = new Table("_settings", Table.Players + "<mode>hasres</mode>").Start())
			{
				Assert.DoesNotContain("x", t.P(0).cards);
				Assert.DoesNotContain("x", t.P(1).cards);
				Assert.Contains("loadXML", File.ReadAllText("_settings.log"));
				// With nothing in the deck affordable any more, the drawn card stands.
				t.Hand(0, "z");
				t.Hand(1, "x");
				// After z's cost of 2, every stock is 0; the turn still completes, with rounds at
				// 2 and tower at 33.
				t.P(0).res1 = 2;
				t.P(0).res2 = t.P(0).res3 = 0;
				t.Click(0, MouseButtons.Left);
				Assert.Equal(new[] { 2, 33 }, new[] { (int)t.Get("rounds"), t.P(0).tgt });
			}
		}
	}
}
