/*
 * Checks the rules under the jobs by calling the form's private methods directly: doAction for one
 * card's effects and the end test, getCard for dealing, the XML loading of settings and cards, and
 * the computer's choice through a helper that presets its stocks and hand. Each test builds its
 * own deck from card XML. The asserted numbers follow from starting stocks of 5, production of 2,
 * tower 30 and wall 10.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Xunit;

namespace Mravenci.Tests
{
	/// <summary>
	/// The rules that the jobs rest on: card effects, the game's end, affordability, dealing,
	/// the project's XML and the computer's choice.
	/// </summary>
	public class RuleTests
	{
		/// <summary>
		/// m exercises every kind of effect at once, with values that push several results into
		/// their floors; a carries two attacks, and t raises a tower by 5.
		/// </summary>
		const string Effects = "<card><id>m</id><res1c>2</res1c><res2c>1</res2c><res3c>1</res3c><lab11>1</lab11><res21>2</res21><lab21>-5</lab21>"
			+ "<tgt1>2</tgt1><def1>3</def1><lab32>-3</lab32><res12>-9</res12><ste3>9</ste3><tgt2>-4</tgt2><def2>-12</def2></card>"
			+ "<card><id>a</id><att1>3</att1><att2>10</att2></card>"
			+ "<card><id>t</id><tgt1>5</tgt1></card>";

		[Fact]
		public void CardEffectsPayProduceStealClampAndAttackTheWallFirst()
		{
			using (Table t = new Table("effects", Table.Players, Effects).Start())
			{
				t.P(1).res3 = 4;
				// Side 0: res1 5 − 2 = 3, production 2 + 1 = 3, res2 5 − 1 + 2 = 6, production 2 −
				// 5 held at 1, res3 5 − 1 + 4 stolen = 8, tower 32, wall 13.
				t.Call("doAction", 0, "m");
				Assert.Equal(new[] { 3, 3, 6, 1, 8, 32, 13 }, new[] { t.P(0).res1, t.P(0).lab1, t.P(0).res2, t.P(0).lab2, t.P(0).res3, t.P(0).tgt, t.P(0).def });
				// The steal gives only the 4 the opponent held; its stocks, production and wall stay at 0, 1 and 0.
				Assert.Equal(new[] { 0, 0, 1, 26, 0 }, new[] { t.P(1).res1, t.P(1).res3, t.P(1).lab3, t.P(1).tgt, t.P(1).def });

				// Played for side 1, a takes 3 off side 0's wall (13 to 10) and 10 off side 1,
				// where the wall of 4 goes first and the remaining 6 leave the tower at 20.
				t.P(1).def = 4;
				t.Call("doAction", 1, "a");
				Assert.Equal(new[] { 0, 20 }, new[] { t.P(1).def, t.P(1).tgt });
				Assert.Equal(new[] { 10, 32 }, new[] { t.P(0).def, t.P(0).tgt });
			}
		}

		[Fact]
		public void GameEndsOnTheOpponentsTowerBelowOneOrOwnAbove99()
		{
			using (Table t = new Table("towers", Table.Players, Effects).Start())
			{
				// a's 10 take the tower from 11 to 1, which is still in play; the second a takes
				// it below 1.
				t.P(1).tgt = 11;
				t.P(1).def = 0;
				Assert.Null(Table.Modal(() => t.Call("doAction", 1, "a")));
				Assert.Equal(1, t.P(1).tgt);
				Assert.Contains("Vyhrál Hráč.", Table.Modal(() => t.Call("doAction", 1, "a")));
				Assert.Equal("1", t.Saved("/logicard/conf/player[1]/@score"));

				t.Call("menuItem2_Click", t.Form, EventArgs.Empty);
				t.Set("ap", 1);
				// t adds 5: 94 to 99 is still in play, and 104 passes 99, so the computer wins.
				t.P(1).tgt = 94;
				Assert.Null(Table.Modal(() => t.Call("doAction", 1, "t")));
				Assert.Contains("Vyhrál Počítač.", Table.Modal(() => t.Call("doAction", 1, "t")));
				Assert.Equal("1", t.Saved("/logicard/conf/player[2]/@score"));
			}
		}

		[Fact]
		public void AGameOnTheComputersTurnBeginsWithItsMove()
		{
			// Each way of starting a game lets the computer move first, and w's 40 take side 0's
			// wall of 10 and tower of 30 to exactly 0; three wins give a saved score of 3.
			using (Table t = new Table("computerstarts", Table.Players + "<ap>1</ap>", "<card><id>w</id><res1c>1</res1c><att2>40</att2></card>").Open())
			{
				Assert.Contains("Vyhrál Počítač.", Table.Modal(() => { t.Key(Keys.A); t.Key(Keys.A); }));
				Assert.Contains("Vyhrál Počítač.", Table.Modal(() => JobTests.Click((PictureBox)t.Get("bg"))));
				Assert.Contains("Vyhrál Počítač.", Table.Modal(() => t.Key(Keys.F5)));
				Assert.Equal("3", t.Saved("/logicard/conf/player[2]/@score"));
				// Side 1 keeps 4 of res1, its 5 less w's cost of 1.
				Assert.Equal(new[] { 0, 4 }, new[] { t.P(0).tgt, t.P(1).res1 });
			}
		}

		[Fact]
		public void OnlyPositiveCostsBlockACard()
		{
			// A new player affords a cost of 5 in res3 but not 6 in res2, and the negative cost
			// never blocks.
			Logicard.Player player = new Logicard.Player("Hráč", "", "0");
			Logicard.Card card = new Logicard.Card();
			card.c_res1 = -9;
			card.c_res3 = 5;
			Assert.True(player.checkCardResources(card));
			card.c_res2 = 6;
			Assert.False(player.checkCardResources(card));
		}

		[Fact]
		public void HigherLevelsAreDealtMoreRarely()
		{
			using (Table t = new Table("levels", Table.Players, "<card><id>a</id><level>1</level></card><card><id>c</id><level>3</level></card>").Start())
			{
				// The seeded Random makes the count repeatable: c makes up 1/4 ÷ (3/4 + 1/4) = 1/4
				// of the cards kept, about 100 of 400.
				t.Set("random", new Random(4));
				int rare = 0;
				for (int i = 0; i < 400; i++)
					if ((string)t.Call("getCard") == "c")
						rare++;
				// A level 1 card is kept 3 times in 4, a level 3 card once in 4.
				Assert.InRange(rare, 70, 130);
			}
		}

		[Fact]
		public void XmlSettingsAreRead()
		{
			string conf = "<ap>1</ap><mode>HasRes</mode><debug>1</debug><matches>7</matches><sound>ne</sound>"
				+ "<lang a=\"x\" b=\"New\">Nova</lang>";
			// Two cards share id d; the deck keeps only the first one, with cost 1.
			string cards = "<card><id>d</id><res1c>1</res1c></card><card><id>d</id><res1c>9</res1c></card>";
			using (Table t = new Table("xml", conf, cards).Open())
			{
				Hashtable deck = (Hashtable)t.Get("cards");
				Assert.Single(deck);
				Assert.Equal(1, ((Logicard.Card)deck["d"]).c_res1);
				// With no player nodes in conf, the sides fall back to Hráč with no connection and
				// Počítač with ai.
				Assert.Equal(new[] { "Hráč", "", "Počítač", "ai" }, new[] { t.P(0).title, t.P(0).conn, t.P(1).title, t.P(1).conn });
				Assert.Equal("New", ((MenuItem)t.Get("menuItem2")).Text);
				Assert.Equal("Hra", ((MenuItem)t.Get("menuItem1")).Text);
				Assert.False((bool)t.Get("playSound"));
				Assert.False(((CheckBox)t.Get("PlaySoundSwitch")).Checked);
				Assert.True((bool)t.Get("debug"));
				Assert.True((bool)t.Get("hasResourcesOnly"));
				Assert.Equal(7, t.Get("matches"));
				Assert.Equal(1, t.Get("ap"));
			}
		}

		[Fact]
		public void AMissingNodeIsAppendedEmpty()
		{
			// The project has no matches node, and reading back an empty value shows the node was
			// appended with no text.
			using (Table t = new Table("missingnode").Start())
				Assert.Equal("", t.Saved("/logicard/conf/matches"));
		}

		/// <summary>
		/// Each rule of the computer's choice picks a different card here; x's 50 of res3 is never
		/// affordable, and big's 20 tests the cost limit.
		/// </summary>
		const string Choices = "<card><id>x</id><res3c>50</res3c></card>"
			+ "<card><id>c3</id><res1c>3</res1c></card>"
			+ "<card><id>q7</id><res2c>7</res2c><res21>1</res21></card>"
			+ "<card><id>p7</id><res1c>7</res1c><res31>1</res31></card>"
			+ "<card><id>t4</id><res1c>1</res1c><tgt1>4</tgt1></card>"
			+ "<card><id>t2</id><res1c>1</res1c><tgt1>2</tgt1></card>"
			+ "<card><id>w3</id><res1c>1</res1c><def1>3</def1></card>"
			+ "<card><id>w1</id><res1c>1</res1c><def1>1</def1></card>"
			+ "<card><id>big</id><res1c>20</res1c></card>";

		/// <summary>The computer's move with the given stocks, tower, wall and hand.</summary>
		static Logicard.Player Ai(Table t, int res, int tgt, int def, params string[] hand)
		{
			Logicard.Player ai = t.P(1);
			// All three stocks share one value, so whether a card is affordable depends only on
			// its cost.
			ai.res1 = ai.res2 = ai.res3 = res;
			ai.tgt = tgt;
			ai.def = def;
			t.Hand(1, hand);
			t.Set("ap", 1);
			t.Form.AI();
			Assert.Equal(0, t.Get("ap"));
			// Every call returns the same object, so a Player kept from an earlier call reads the
			// latest move.
			return ai;
		}

		[Fact]
		public void ComputerPicksByCostTowerAndWall()
		{
			using (Table t = new Table("choices", Table.Players, Choices).Start())
			{
				// The most expensive, the later of two at 7.
				Logicard.Player ai = Ai(t, 10, 30, 10, "c3", "q7", "p7", "x");
				// With stocks of 10, p7 wins the tie at 7: res1 10 − 7 = 3, res3 10 + 1 = 11.
				// Below, t4 lifts the tower from 5 to 9, w3 lifts the wall from 2 to 5, and big
				// spends all 20 of res1 while the tower stays 5. That last check reads ai.tgt
				// after the Ai call in the same array, and both name one Player.
				Assert.Equal(new[] { 3, 10, 11 }, new[] { ai.res1, ai.res2, ai.res3 });
				// Under cost 20, the strongest tower card while the tower is under 10.
				Assert.Equal(9, Ai(t, 10, 5, 10, "t4", "t2", "p7", "x").tgt);
				// Else the strongest wall card while the wall is under 5.
				Assert.Equal(5, Ai(t, 10, 30, 2, "w3", "w1", "p7", "x").def);
				// At cost 20 the most expensive card stays.
				Assert.Equal(new[] { 0, 5 }, new[] { Ai(t, 20, 5, 10, "t2", "big", "x").res1, ai.tgt });
				// Nothing affordable: a discard.
				ai = Ai(t, 10, 30, 10, "x");
				// With only x in hand the move is a discard, so stocks, tower and wall stay as
				// they were set.
				Assert.Equal(new[] { 10, 30, 10 }, new[] { ai.res1, ai.tgt, ai.def });
			}
		}

		[Fact]
		public void NumberKeyTwicePlaysEnterPlaysAndBackspaceDiscards()
		{
			using (Table t = new Table("keys").Start())
			{
				t.Hand(0, "z");
				t.Hand(1, "x");
				// The first press of a number key only selects; pressing it again plays z, raising
				// the tower to 33. D1 then Enter plays, giving 36, and D3 then Backspace discards.
				// Each of the three turns adds 2 to rounds, giving 6.
				t.Key(Keys.D2);
				Assert.Equal(0, t.Get("rounds"));
				t.Key(Keys.D2);
				Assert.Equal(33, t.P(0).tgt);
				t.Key(Keys.D1);
				t.Key(Keys.Enter);
				Assert.Equal(36, t.P(0).tgt);
				t.Key(Keys.D3);
				t.Key(Keys.Back);
				Assert.Equal(36, t.P(0).tgt);
				Assert.Equal(6, t.Get("rounds"));
			}
		}
	}
}
