/*
 * Runs a two-player card duel in a Windows Forms window. The project XML file supplies the cards,
 * players and settings. Mravenci_Load reads that file and fills in the labels. Two clicks on the
 * background then lead through intro into menuItem2_Click, which deals eight cards to each player.
 * A mouse or number-key move ends in playCard or discardCard. Those call doAction to apply the
 * card's effects and check for a win, then newRound to pass the turn and run the AI when its turn
 * comes. All of these share the player list p, the active index ap, the card table and the game
 * flag.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Runtime.InteropServices;
using System.Threading;
using System.Reflection;
using System.Xml;

namespace Mravenci
{
	public class Logicard : Form
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		/// <summary>
		/// Picture box showing the card most recently played or discarded; playCard, discardCard
		/// and AI set its image.
		/// </summary>
		private System.Windows.Forms.PictureBox card;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem3;
		/// <summary>
		/// Each player's first three labels show production over stock for one resource, and the
		/// fourth label shows tower over wall; getP1stats and getP2stats refill them.
		/// </summary>
		private System.Windows.Forms.Label p2b;
		private System.Windows.Forms.Label p23;
		private System.Windows.Forms.Label p22;
		private System.Windows.Forms.Label p21;
		private System.Windows.Forms.Label p1b;
		private System.Windows.Forms.Label p13;
		private System.Windows.Forms.Label p12;
		private System.Windows.Forms.Label p11;
		private System.Windows.Forms.PictureBox bg;
		private System.Windows.Forms.PictureBox p1stav;
		private System.Windows.Forms.PictureBox p2stav;
		/// <summary>
		/// Panel holding the enlarged card and the discard button; menuItem4_Click and showCardInfo
		/// centre it vertically before showing it.
		/// </summary>
		private System.Windows.Forms.Panel cardInfo;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.PictureBox bigCard;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.Panel cardPanel;
		/// <summary>
		/// The eight hand slots. card_MouseUp takes the slot index from the digit in the control
		/// name, so cardN is index N-1.
		/// </summary>
		private System.Windows.Forms.PictureBox card8;
		private System.Windows.Forms.PictureBox card7;
		private System.Windows.Forms.PictureBox card6;
		private System.Windows.Forms.PictureBox card5;
		private System.Windows.Forms.PictureBox card4;
		private System.Windows.Forms.PictureBox card3;
		private System.Windows.Forms.PictureBox card2;
		private System.Windows.Forms.PictureBox card1;
		/// <summary>
		/// Tower and wall bars whose height and top getP2stats and getP1stats recompute after every
		/// change.
		/// </summary>
		private System.Windows.Forms.PictureBox p2tgt;
		private System.Windows.Forms.PictureBox p2def;
		private System.Windows.Forms.PictureBox p1def;
		private System.Windows.Forms.PictureBox p1tgt;
		private System.Windows.Forms.Label p1score;
		private System.Windows.Forms.Label p2score;
		private System.Windows.Forms.PictureBox cardDeck;
		private System.Windows.Forms.MenuItem menuItem5;
		/// <summary>
		/// Shown docked over the whole form while the about screen is open; clicking it toggles the
		/// screen off again.
		/// </summary>
		private System.Windows.Forms.PictureBox about;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.CheckBox PlaySoundSwitch;

		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Card id to Card; filled once by loadXML and never changed afterwards.
		/// </summary>
		Hashtable cards = new Hashtable();
		/// <summary>
		/// Ids in load order; getCard picks a random index from this list.
		/// </summary>
		ArrayList cardIds = new ArrayList();
		/// <summary>
		/// File name to cached Sound object, filled only after a sound plays without error.
		/// </summary>
		Hashtable sounds = new Hashtable();
		/// <summary>
		/// Text key to display string; translate fills in Czech defaults for any key the XML file
		/// did not supply.
		/// </summary>
		Hashtable lang = new Hashtable();
		/// <summary>
		/// Players in turn order; doAction and the stat methods assume exactly indices 0 and 1.
		/// </summary>
		ArrayList p = new ArrayList();
		Random random = null;
		string project = "";
		string ip = "";
		/// <summary>
		/// Index into p of the player whose turn it is; newRound advances it and wraps it to 0.
		/// </summary>
		int ap = 0;
		/// <summary>
		/// Hand slot shown in the info panel, or -1 when none is shown.
		/// </summary>
		int infoCardId = -1;
		/// <summary>
		/// When set, card_MouseUp opens the card in the info panel instead of playing it.
		/// </summary>
		bool getInfo = false;
		/// <summary>
		/// Set by card_Click and cleared after each handled mouse-up; a left-button play happens
		/// only while it is set.
		/// </summary>
		bool click = false;
		/// <summary>
		/// False once someone has won; playing, discarding and card effects then do nothing until
		/// the next deal.
		/// </summary>
		bool game = true;
		bool playSound = true;
		bool debug = false;
		bool isServer = false;
		/// <summary>
		/// Keeps the info panel open across turns once the user opened it from the menu or
		/// keyboard.
		/// </summary>
		bool showInfoBox = false;
		/// <summary>
		/// Records whether the previous key was Escape, so that a second Escape in a row quits.
		/// </summary>
		bool esc = false;
		/// <summary>
		/// Host address for the network exchange; empty means local play only.
		/// </summary>
		string server = "";
		bool hasResourcesOnly = false;
		/// <summary>
		/// Counts single moves; the win message divides it by the player count to get whole turns.
		/// </summary>
		int rounds = 0;
		int matches = 0;
		/// <summary>
		/// Seed built from the current time in Mravenci_Load.
		/// </summary>
		int rndSeed = 0;
		/// <summary>
		/// Highest card level seen while loading; getCard uses it to weight draws toward low
		/// levels.
		/// </summary>
		int maxCardLevel = 0;
		/// <summary>
		/// Tick count when the current turn began; card_MouseUp clears it on each mouse-up.
		/// </summary>
		long roundStartTicks = 0;

		Hashtable cfg = new Hashtable();

		/// <summary>
		/// Shared card back and info placeholder images, loaded once in Mravenci_Load.
		/// </summary>
		private Bitmap cardback;
		private Bitmap cardinfo;

		/// <summary>
		/// Start time of the current game, used for the duration in the win message.
		/// </summary>
		DateTime time;

		/// <summary>
		/// Folder of the running module; the project XML file, images and sounds are resolved
		/// against it.
		/// </summary>
		string currentDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
		/// <summary>
		/// 2x2 on a 192-DPI display, otherwise 1x1; the bar layout multiplies its fixed margins by
		/// it.
		/// </summary>
		SizeF scale;
		/// <summary>
		/// Network objects. socket is whatever getFromClient accepted last, and sendToClient writes
		/// to it.
		/// </summary>
		TcpListener myListener;
		TcpClient client;
		Socket socket;

		/// <summary>
		/// Disposes the designer's component container along with the form.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the fixed 240x287 layout. Hand slots are 30x40 and placed 30 pixels apart.
		/// Controls added earlier sit above those added later, so bg, added near the end, lies
		/// under the labels and bars.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Logicard));
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.card = new System.Windows.Forms.PictureBox();
			this.p2b = new System.Windows.Forms.Label();
			this.p23 = new System.Windows.Forms.Label();
			this.p22 = new System.Windows.Forms.Label();
			this.p21 = new System.Windows.Forms.Label();
			this.p1b = new System.Windows.Forms.Label();
			this.p13 = new System.Windows.Forms.Label();
			this.p12 = new System.Windows.Forms.Label();
			this.p11 = new System.Windows.Forms.Label();
			this.bg = new System.Windows.Forms.PictureBox();
			this.p1stav = new System.Windows.Forms.PictureBox();
			this.p2stav = new System.Windows.Forms.PictureBox();
			this.cardInfo = new System.Windows.Forms.Panel();
			this.button1 = new System.Windows.Forms.Button();
			this.bigCard = new System.Windows.Forms.PictureBox();
			this.cardPanel = new System.Windows.Forms.Panel();
			this.card8 = new System.Windows.Forms.PictureBox();
			this.card7 = new System.Windows.Forms.PictureBox();
			this.card6 = new System.Windows.Forms.PictureBox();
			this.card5 = new System.Windows.Forms.PictureBox();
			this.card4 = new System.Windows.Forms.PictureBox();
			this.card3 = new System.Windows.Forms.PictureBox();
			this.card2 = new System.Windows.Forms.PictureBox();
			this.card1 = new System.Windows.Forms.PictureBox();
			this.p2tgt = new System.Windows.Forms.PictureBox();
			this.p2def = new System.Windows.Forms.PictureBox();
			this.p1def = new System.Windows.Forms.PictureBox();
			this.p1tgt = new System.Windows.Forms.PictureBox();
			this.p1score = new System.Windows.Forms.Label();
			this.p2score = new System.Windows.Forms.Label();
			this.cardDeck = new System.Windows.Forms.PictureBox();
			this.about = new System.Windows.Forms.PictureBox();
			this.PlaySoundSwitch = new System.Windows.Forms.CheckBox();
			this.cardInfo.SuspendLayout();
			this.cardPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuItem1);
			this.mainMenu1.MenuItems.Add(this.menuItem4);
			// 
			// menuItem1
			// 
			this.menuItem1.MenuItems.Add(this.menuItem2);
			this.menuItem1.MenuItems.Add(this.menuItem5);
			this.menuItem1.MenuItems.Add(this.menuItem3);
			this.menuItem1.MenuItems.Add(this.menuItem6);
			this.menuItem1.MenuItems.Add(this.menuItem7);
			this.menuItem1.Text = "Hra";
			// 
			// menuItem2
			// 
			this.menuItem2.Text = "Nová";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Text = "About...";
			this.menuItem5.Click += new System.EventHandler(this.menuItem5_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Text = "Konec";
			this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Enabled = false;
			this.menuItem6.Text = "Server";
			this.menuItem6.Click += new System.EventHandler(this.menuItem6_Click);
			// 
			// menuItem7
			// 
			this.menuItem7.Enabled = false;
			this.menuItem7.Text = "Klient";
			this.menuItem7.Click += new System.EventHandler(this.menuItem7_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Enabled = false;
			this.menuItem4.Text = "Karta";
			this.menuItem4.Click += new System.EventHandler(this.menuItem4_Click);
			// 
			// card
			// 
			this.card.Location = new System.Drawing.Point(122, 3);
			this.card.Name = "card";
			this.card.Size = new System.Drawing.Size(30, 40);
			this.card.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.card.Visible = false;
			// 
			// p2b
			// 
			this.p2b.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
			this.p2b.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.p2b.ForeColor = System.Drawing.Color.White;
			this.p2b.Location = new System.Drawing.Point(209, 133);
			this.p2b.Name = "p2b";
			this.p2b.Size = new System.Drawing.Size(31, 35);
			// 
			// p23
			// 
			this.p23.BackColor = System.Drawing.Color.DarkBlue;
			this.p23.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.p23.ForeColor = System.Drawing.Color.White;
			this.p23.Location = new System.Drawing.Point(210, 93);
			this.p23.Name = "p23";
			this.p23.Size = new System.Drawing.Size(31, 35);
			// 
			// p22
			// 
			this.p22.BackColor = System.Drawing.Color.DarkGreen;
			this.p22.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.p22.ForeColor = System.Drawing.Color.White;
			this.p22.Location = new System.Drawing.Point(209, 58);
			this.p22.Name = "p22";
			this.p22.Size = new System.Drawing.Size(31, 35);
			// 
			// p21
			// 
			this.p21.BackColor = System.Drawing.Color.DarkRed;
			this.p21.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.p21.ForeColor = System.Drawing.Color.White;
			this.p21.Location = new System.Drawing.Point(209, 24);
			this.p21.Name = "p21";
			this.p21.Size = new System.Drawing.Size(31, 35);
			// 
			// p1b
			// 
			this.p1b.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
			this.p1b.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.p1b.ForeColor = System.Drawing.Color.White;
			this.p1b.Location = new System.Drawing.Point(16, 133);
			this.p1b.Name = "p1b";
			this.p1b.Size = new System.Drawing.Size(31, 35);
			// 
			// p13
			// 
			this.p13.BackColor = System.Drawing.Color.DarkBlue;
			this.p13.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.p13.ForeColor = System.Drawing.Color.White;
			this.p13.Location = new System.Drawing.Point(16, 93);
			this.p13.Name = "p13";
			this.p13.Size = new System.Drawing.Size(31, 35);
			// 
			// p12
			// 
			this.p12.BackColor = System.Drawing.Color.DarkGreen;
			this.p12.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.p12.ForeColor = System.Drawing.Color.White;
			this.p12.Location = new System.Drawing.Point(16, 58);
			this.p12.Name = "p12";
			this.p12.Size = new System.Drawing.Size(31, 35);
			// 
			// p11
			// 
			this.p11.BackColor = System.Drawing.Color.DarkRed;
			this.p11.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.p11.ForeColor = System.Drawing.Color.White;
			this.p11.Location = new System.Drawing.Point(16, 23);
			this.p11.Name = "p11";
			this.p11.Size = new System.Drawing.Size(31, 35);
			// 
			// bg
			// 
			this.bg.BackColor = System.Drawing.Color.Transparent;
			this.bg.Dock = System.Windows.Forms.DockStyle.Fill;
			this.bg.Location = new System.Drawing.Point(0, 0);
			this.bg.Name = "bg";
			this.bg.Size = new System.Drawing.Size(240, 247);
			this.bg.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			// 
			// p1stav
			// 
			this.p1stav.Location = new System.Drawing.Point(0, 23);
			this.p1stav.Name = "p1stav";
			this.p1stav.Size = new System.Drawing.Size(16, 145);
			this.p1stav.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			// 
			// p2stav
			// 
			this.p2stav.Location = new System.Drawing.Point(194, 23);
			this.p2stav.Name = "p2stav";
			this.p2stav.Size = new System.Drawing.Size(16, 145);
			this.p2stav.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			// 
			// cardInfo
			// 
			this.cardInfo.BackColor = System.Drawing.Color.Black;
			this.cardInfo.Controls.Add(this.button1);
			this.cardInfo.Controls.Add(this.bigCard);
			this.cardInfo.Location = new System.Drawing.Point(88, 46);
			this.cardInfo.Name = "cardInfo";
			this.cardInfo.Size = new System.Drawing.Size(64, 122);
			this.cardInfo.Visible = false;
			// 
			// button1
			// 
			this.button1.BackColor = System.Drawing.Color.Black;
			this.button1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
			this.button1.ForeColor = System.Drawing.Color.White;
			this.button1.Location = new System.Drawing.Point(3, 97);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(58, 20);
			this.button1.TabIndex = 2;
			this.button1.TabStop = false;
			this.button1.Text = "Odložit";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// bigCard
			// 
			this.bigCard.Location = new System.Drawing.Point(3, 3);
			this.bigCard.Name = "bigCard";
			this.bigCard.Size = new System.Drawing.Size(58, 90);
			this.bigCard.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.bigCard.Click += new System.EventHandler(this.bigCard_Click);
			// 
			// cardPanel
			// 
			this.cardPanel.BackColor = System.Drawing.Color.Black;
			this.cardPanel.Controls.Add(this.card8);
			this.cardPanel.Controls.Add(this.card7);
			this.cardPanel.Controls.Add(this.card6);
			this.cardPanel.Controls.Add(this.card5);
			this.cardPanel.Controls.Add(this.card4);
			this.cardPanel.Controls.Add(this.card3);
			this.cardPanel.Controls.Add(this.card2);
			this.cardPanel.Controls.Add(this.card1);
			this.cardPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.cardPanel.Location = new System.Drawing.Point(0, 247);
			this.cardPanel.Name = "cardPanel";
			this.cardPanel.Size = new System.Drawing.Size(240, 40);
			this.cardPanel.Visible = false;
			// 
			// card8
			// 
			this.card8.Location = new System.Drawing.Point(210, 0);
			this.card8.Name = "card8";
			this.card8.Size = new System.Drawing.Size(30, 40);
			this.card8.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.card8.Click += new System.EventHandler(this.card_Click);
			this.card8.MouseUp += new System.Windows.Forms.MouseEventHandler(this.card_MouseUp);
			// 
			// card7
			// 
			this.card7.Location = new System.Drawing.Point(180, 0);
			this.card7.Name = "card7";
			this.card7.Size = new System.Drawing.Size(30, 40);
			this.card7.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.card7.Click += new System.EventHandler(this.card_Click);
			this.card7.MouseUp += new System.Windows.Forms.MouseEventHandler(this.card_MouseUp);
			// 
			// card6
			// 
			this.card6.Location = new System.Drawing.Point(150, 0);
			this.card6.Name = "card6";
			this.card6.Size = new System.Drawing.Size(30, 40);
			this.card6.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.card6.Click += new System.EventHandler(this.card_Click);
			this.card6.MouseUp += new System.Windows.Forms.MouseEventHandler(this.card_MouseUp);
			// 
			// card5
			// 
			this.card5.Location = new System.Drawing.Point(120, 0);
			this.card5.Name = "card5";
			this.card5.Size = new System.Drawing.Size(30, 40);
			this.card5.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.card5.Click += new System.EventHandler(this.card_Click);
			this.card5.MouseUp += new System.Windows.Forms.MouseEventHandler(this.card_MouseUp);
			// 
			// card4
			// 
			this.card4.Location = new System.Drawing.Point(90, 0);
			this.card4.Name = "card4";
			this.card4.Size = new System.Drawing.Size(30, 40);
			this.card4.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.card4.Click += new System.EventHandler(this.card_Click);
			this.card4.MouseUp += new System.Windows.Forms.MouseEventHandler(this.card_MouseUp);
			// 
			// card3
			// 
			this.card3.Location = new System.Drawing.Point(60, 0);
			this.card3.Name = "card3";
			this.card3.Size = new System.Drawing.Size(30, 40);
			this.card3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.card3.Click += new System.EventHandler(this.card_Click);
			this.card3.MouseUp += new System.Windows.Forms.MouseEventHandler(this.card_MouseUp);
			// 
			// card2
			// 
			this.card2.Location = new System.Drawing.Point(30, 0);
			this.card2.Name = "card2";
			this.card2.Size = new System.Drawing.Size(30, 40);
			this.card2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.card2.Click += new System.EventHandler(this.card_Click);
			this.card2.MouseUp += new System.Windows.Forms.MouseEventHandler(this.card_MouseUp);
			// 
			// card1
			// 
			this.card1.Location = new System.Drawing.Point(0, 0);
			this.card1.Name = "card1";
			this.card1.Size = new System.Drawing.Size(30, 40);
			this.card1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.card1.Click += new System.EventHandler(this.card_Click);
			this.card1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.card_MouseUp);
			// 
			// p2tgt
			// 
			this.p2tgt.BackColor = System.Drawing.Color.Transparent;
			this.p2tgt.Location = new System.Drawing.Point(134, 43);
			this.p2tgt.Name = "p2tgt";
			this.p2tgt.Size = new System.Drawing.Size(57, 27);
			this.p2tgt.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			// 
			// p2def
			// 
			this.p2def.BackColor = System.Drawing.Color.Transparent;
			this.p2def.Location = new System.Drawing.Point(125, 43);
			this.p2def.Name = "p2def";
			this.p2def.Size = new System.Drawing.Size(6, 27);
			this.p2def.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			// 
			// p1def
			// 
			this.p1def.BackColor = System.Drawing.Color.Transparent;
			this.p1def.Location = new System.Drawing.Point(109, 43);
			this.p1def.Name = "p1def";
			this.p1def.Size = new System.Drawing.Size(6, 27);
			this.p1def.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			// 
			// p1tgt
			// 
			this.p1tgt.BackColor = System.Drawing.Color.Transparent;
			this.p1tgt.Location = new System.Drawing.Point(49, 43);
			this.p1tgt.Name = "p1tgt";
			this.p1tgt.Size = new System.Drawing.Size(57, 27);
			this.p1tgt.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			// 
			// p1score
			// 
			this.p1score.BackColor = System.Drawing.Color.Black;
			this.p1score.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.p1score.ForeColor = System.Drawing.Color.White;
			this.p1score.Location = new System.Drawing.Point(3, 3);
			this.p1score.Name = "p1score";
			this.p1score.Size = new System.Drawing.Size(80, 16);
			this.p1score.Text = "0";
			// 
			// p2score
			// 
			this.p2score.BackColor = System.Drawing.Color.Black;
			this.p2score.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.p2score.ForeColor = System.Drawing.Color.White;
			this.p2score.Location = new System.Drawing.Point(157, 3);
			this.p2score.Name = "p2score";
			this.p2score.Size = new System.Drawing.Size(80, 16);
			this.p2score.Text = "0";
			this.p2score.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// cardDeck
			// 
			this.cardDeck.Location = new System.Drawing.Point(88, 3);
			this.cardDeck.Name = "cardDeck";
			this.cardDeck.Size = new System.Drawing.Size(30, 40);
			this.cardDeck.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.cardDeck.Visible = false;
			// 
			// about
			// 
			this.about.BackColor = System.Drawing.Color.Transparent;
			this.about.Image = ((System.Drawing.Image)(resources.GetObject("about.Image")));
			this.about.Location = new System.Drawing.Point(170, 194);
			this.about.Name = "about";
			this.about.Size = new System.Drawing.Size(10, 10);
			this.about.Visible = false;
			this.about.Click += new System.EventHandler(this.menuItem5_Click);
			// 
			// PlaySoundSwitch
			// 
			this.PlaySoundSwitch.BackColor = System.Drawing.Color.Black;
			this.PlaySoundSwitch.Checked = true;
			this.PlaySoundSwitch.CheckState = System.Windows.Forms.CheckState.Checked;
			this.PlaySoundSwitch.ForeColor = System.Drawing.Color.White;
			this.PlaySoundSwitch.Location = new System.Drawing.Point(180, 0);
			this.PlaySoundSwitch.Name = "PlaySoundSwitch";
			this.PlaySoundSwitch.Size = new System.Drawing.Size(61, 23);
			this.PlaySoundSwitch.TabIndex = 22;
			this.PlaySoundSwitch.Text = "Zvuky";
			this.PlaySoundSwitch.Click += new System.EventHandler(this.PlaySoundSwitch_Click);
			// 
			// Logicard
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(240, 287);
			this.Controls.Add(this.PlaySoundSwitch);
			this.Controls.Add(this.card);
			this.Controls.Add(this.cardDeck);
			this.Controls.Add(this.about);
			this.Controls.Add(this.p2score);
			this.Controls.Add(this.p1score);
			this.Controls.Add(this.cardInfo);
			this.Controls.Add(this.p1def);
			this.Controls.Add(this.p1tgt);
			this.Controls.Add(this.p2def);
			this.Controls.Add(this.p2tgt);
			this.Controls.Add(this.p2stav);
			this.Controls.Add(this.p1stav);
			this.Controls.Add(this.p1b);
			this.Controls.Add(this.p13);
			this.Controls.Add(this.p12);
			this.Controls.Add(this.p11);
			this.Controls.Add(this.p2b);
			this.Controls.Add(this.p23);
			this.Controls.Add(this.p22);
			this.Controls.Add(this.p21);
			this.Controls.Add(this.bg);
			this.Controls.Add(this.cardPanel);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.Menu = this.mainMenu1;
			this.Name = "Logicard";
			this.Text = "Logicard";
			this.Load += new System.EventHandler(this.Mravenci_Load);
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Mravenci_KeyDown);
			this.cardInfo.ResumeLayout(false);
			this.cardPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Passes the turn to the next player and prepares the table for them. Nothing changes but
		/// the tick stamp when the game has ended.
		/// </summary>
		private void newRound()
		{
			if (game)
			{
				rounds++;

				ap++;
				// With two players ap runs 0, 1, 0, ...: from 1 the increment gives 2, which
				// equals p.Count and wraps to 0.
				if (ap==p.Count)
					ap = 0;

				// The next three statements pay out production to the new active player: for
				// example lab1 2 and res1 5 give res1 7.
				log("newRound "+ap);

				((Player)p[ap]).res1+=((Player)p[ap]).lab1;
				((Player)p[ap]).res2+=((Player)p[ap]).lab2;
				((Player)p[ap]).res3+=((Player)p[ap]).lab3;

				getP1stats();
				getP2stats();

				bg.Refresh();

				card1.Visible = true;
				card2.Visible = true;
				card3.Visible = true;
				card4.Visible = true;
				card5.Visible = true;
				card6.Visible = true;
				card7.Visible = true;
				card8.Visible = true;

				// A human (empty conn) sees their hand face up, each card dimmed or not by
				// affordability; any other player's hand is shown face down.
				if (((Player)p[ap]).conn=="")
					checkResources();
				else
					showCardsBack();

				cardPanel.Refresh();

				// The active side's score label turns white and the other turns silver.
				p1score.ForeColor = ap % 2 == 0?Color.White:Color.Silver;
				p2score.ForeColor = ap % 2 == 1?Color.White:Color.Silver;
				p1score.Refresh();
				p2score.Refresh();

				// AI plays at once and calls newRound itself, so AI turns chain through this
				// method.
				if (((Player)p[ap]).conn=="ai")
					AI();

				// With a server address set, the turn waits on a blocking read: from the client
				// when hosting, from the server otherwise.
				if (server!="")
				{
				if (isServer)
				{
					getFromClient();
				}
				else
				{
					getFromServer();
				}
				}
			}
			// Taken at the end so the stamp marks when this turn became ready for input.
			roundStartTicks = DateTime.Now.Ticks;
		}

		/// <summary>
		/// Redraws every hand slot of the active player, dimmed when checkCardResources says it
		/// cannot be paid.
		/// </summary>
		private void checkResources()
		{
			log("checkResources: p"+ap);
			for (int i=0; i<((Player)p[ap]).cards.Length; i++)
				drawCard(i, ((Player)p[ap]).checkCardResources(i, cards));
		}

		/// <summary>
		/// Turns all eight slots face down and resets the info panel to its placeholder.
		/// </summary>
		private void showCardsBack()
		{
			log("showCardsBack");

			infoCardId = -1;
			bigCard.Image = cardinfo;

			// An empty Tag marks a face-down slot; card_MouseUp ignores clicks on such slots.
			card1.Tag = "";
			card2.Tag = "";
			card3.Tag = "";
			card4.Tag = "";
			card5.Tag = "";
			card6.Tag = "";
			card7.Tag = "";
			card8.Tag = "";

			card1.Visible = true;
			card2.Visible = true;
			card3.Visible = true;
			card4.Visible = true;
			card5.Visible = true;
			card6.Visible = true;
			card7.Visible = true;
			card8.Visible = true;

			card1.Image = cardback;
			card1.Refresh();
			card2.Image = cardback;
			card2.Refresh();
			card3.Image = cardback;
			card3.Refresh();
			card4.Image = cardback;
			card4.Refresh();
			card5.Image = cardback;
			card5.Refresh();
			card6.Image = cardback;
			card6.Refresh();
			card7.Image = cardback;
			card7.Refresh();
			card8.Image = cardback;
			card8.Refresh();
			cardPanel.Refresh();
		}

		/// <summary>
		/// Exits the application outright.
		/// </summary>
		private void menuItem3_Click(object sender, System.EventArgs e)
		{
			Application.Exit();
		}

		/// <summary>
		/// Plays project\&lt;name&gt;.wav when sound is on. Each name is loaded once and cached.
		/// </summary>
		private void snd(string sound)
		{
			if (playSound)
			{
			// A name not yet in the cache gets a new Sound, and the cache keeps it only if its
			// first play records no error.
			if (sounds[sound] == null)
			{
				log("playSound NEW: " + sound);

				Sound snd = new Sound(currentDir + @"\" + project + @"\" + sound + ".wav");

				snd.Play();

				// After a failed play sound is switched off for the rest of the session, and the
				// failure is logged.
				if (snd.LastErr != null && snd.LastErr.ToString() != "")
				{
					log("playSound Error: " + snd.LastErr, true);
					playSound = false;
				}
				else
				{
					sounds[sound] = snd;
				}
			}
			else
			{
				log("playSound CACHED: " + sound);
				((Sound)sounds[sound]).Play();
			}
			}
		}

		/// <summary>
		/// Loads an image from the project folder. A missing file is logged and gives null, which a
		/// picture box shows as empty.
		/// </summary>
		private Bitmap bitmapFromFile(string file)
		{
			if (File.Exists(currentDir + @"\" + project + @"\" + file))
				return new Bitmap(File.OpenRead(currentDir + @"\" + project + @"\" + file));
			else
			{
				log("ERROR: Bitmap \"" + currentDir + @"\" + project + @"\" + file + "\" not found!", true);
				return null;
			}
		}

		/// <summary>
		/// Shows the current time in a message box when called with no argument.
		/// </summary>
		public static void alert()
		{
			alert(DateTime.Now.ToString());
		}

		public static void alert(object str)
		{
			MessageBox.Show(str.ToString());
		}

		/// <summary>
		/// Error-icon message box; the one-argument form uses the caption "Warning".
		/// </summary>
		public static void warn(string str, string capt)
		{
			MessageBox.Show(str, capt, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
		}

		public static void warn(string str)
		{
			warn(str, "Warning");
		}

		/* log(string str) */
		public void log(string str) { log(str, false); }

		/* log(string str, bool logIt) */
		public void log(string str, bool logIt)
		{
			// Writes only in debug mode or when the caller forces it, appending one time-stamped
			// line per call.
			if (debug || logIt)
			{
			// The log path is relative, so it lands in the process's working directory rather than
			// in currentDir.
			StreamWriter sw = File.AppendText(project+".log");
			sw.WriteLine (DateTime.Now.ToString() + "\t" + str);
			sw.Close();
			}
		}

		// Server

		/* getFromClient() */
		private string getFromClient()
		{
			// Listens on port 5050 at the server address and blocks until a connection arrives. It
			// then returns that connection's first read.
			myListener = new TcpListener (IPAddress.Parse(server), 5050);
			myListener.Start();

			while (true)
				{
				socket = myListener.AcceptSocket();
				if (socket.Connected)
				{
					// The reply is at most 16 bytes, and all 16 are decoded, so a shorter message
					// keeps trailing zero characters.
					Byte[] buffer = new Byte[16];
					socket.Receive (buffer, buffer.Length, SocketFlags.None);
					string r = Encoding.ASCII.GetString (buffer, 0, buffer.Length);
					log("getFromClient " + r);
					return r;
				}
				}
		}

		/* sendToClient(string dataToSend) */
		private void sendToClient(string dataToSend)
		{
			// ASCII-encodes the text and forwards it to the byte overload.
			ASCIIEncoding encoder = new ASCIIEncoding();
			log("sendToClientS " + dataToSend);			
			sendToClient(encoder.GetBytes(dataToSend));
		}

		/* sendToClient(byte[] dataToSend) */
		private void sendToClient(byte[] dataToSend)
		{
			log("sendToClient " + dataToSend.ToString());
			// Writes to the socket from the last getFromClient call, which must have run first.
			socket.Send (dataToSend, dataToSend.Length, SocketFlags.None);
		}

		// Client

		/* getFromServer() */
		private string getFromServer()
		{
			// Connects to the server on port 5050 and returns the first read of up to 16 bytes;
			// only the bytes actually read are decoded.
			int port = 5050;
			client = new TcpClient(server, port);
			NetworkStream nwStream = client.GetStream();
			byte[] bytesToRead = new byte[16];
			int bytesRead = nwStream.Read(bytesToRead, 0, bytesToRead.Length);
			string returnData = Encoding.ASCII.GetString(bytesToRead, 0, bytesRead);
			log("getFromServer " + returnData);
			nwStream.Close();
			return returnData;
		}

		/* sendToServer(string message) */
		private void sendToServer (string message)
		{
			try
			{
				int port = 5050;
				// Opens a new connection for each message and closes it after one write; socket
				// and argument errors show a message box.
				TcpClient client = new TcpClient(server, port);
				byte[] data = System.Text.Encoding.ASCII.GetBytes(message);
				NetworkStream stream = client.GetStream();
				stream.Write(data, 0, data.Length);
				log("sendToServer " + data.ToString());
				stream.Close();
				client.Close();
			}
			catch(ArgumentNullException e)
			{
				alert("ArgumentNullException: " + e.Message);
			}
			catch(SocketException e)
			{
				alert("SocketException: " + e.Message);
			}
		}

		/* getOnlineData(string url) */
		private string getOnlineData(string url)
		{
			try
			{
				// Fetches a URL as text and returns an empty string on any exception.
				System.Net.WebRequest oWebRequest = System.Net.WebRequest.Create(url);
				System.IO.StreamReader oStreamReader = new System.IO.StreamReader(oWebRequest.GetResponse().GetResponseStream());
            
				System.Text.StringBuilder builder = new System.Text.StringBuilder();

				while (oStreamReader.Peek()!=-1)
				{
					string line = oStreamReader.ReadLine();
					// Non-empty lines are joined with no separator, so line breaks are lost.
					if (line.Length>0)
						builder.Append(line);
				}

				oStreamReader.Close();
				return builder.ToString();
			}
			catch(Exception)
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Sets the text of the node at an XPath and saves the file; load, select and save errors
		/// show a message box.
		/// </summary>
		private void updateXmlNode(string xmlFile, string path, string value)
		{
			XmlDocument document = new XmlDocument();
			// With no resolver the loader fetches no external entities or DTDs.
			document.XmlResolver = null;
			document.PreserveWhitespace = true;
			try
			{
				document.Load(xmlFile);

				XmlNode node = document.SelectSingleNode(path);

				if (node!=null)
					node.InnerText = value;
				else
				{
				// When the node is missing, the path splits at its last slash:
				// "/logicard/conf/matches" gives parent "/logicard/conf" and child "matches". An
				// empty child element is added, and the value is written on a later call that
				// finds it.
				int p = path.LastIndexOf("/", path.Length-1);
				node = document.SelectSingleNode(path.Substring(0, p));
				if (node!=null)
					node.AppendChild(document.CreateNode(XmlNodeType.Element, path.Substring(p+1), null));
				}

				document.Save(xmlFile);
			}
			catch(XmlException Xe)
			{
			    alert(Xe.Message);
			}
            catch(Exception e)
			{
				alert(e.Message);
			}
		}

		// Main

		public Logicard (string p)
		{
			// With no argument, the last *.xml file in the program folder names the project. The
			// -5 strips the path separator and ".xml".
			if (p=="")
			{
			string[] files = System.IO.Directory.GetFiles(currentDir, "*.xml");
			if (files.Length>0)
			foreach(string f in files)
				project = f.Substring(f.LastIndexOf(Path.DirectorySeparatorChar)+1, f.Length-f.LastIndexOf(Path.DirectorySeparatorChar)-5);
			}
			else
				project = p;

			// The project name must be set before this point, because loadXML and every asset path
			// depend on it.
			InitializeComponent();

			// Without any project file the about screen opens in place of the game.
			if (project=="")
				menuItem5_Click(new Object(), new EventArgs());
			else
			{
			// A project whose name starts with an underscore turns debug logging on.
			if (project.Substring(0, 1)=="_")
				debug = true;
			}
		}

		/// <summary>
		/// Draws a slot as affordable.
		/// </summary>
		private void drawCard(int card)
		{
			drawCard(card, true);
		}


		private void drawCard(int card, bool hasRes)
		{
			// Once the game is over, every card is drawn dimmed.
			if (!game)
				hasRes = false;

			Bitmap imgbitmap;
			
			if (!hasRes)
			{
				imgbitmap = ((Card)cards[((Player)p[ap]).cards[card]]).imgNoRes;
				log("drawCard "+card+" ("+((Player)p[ap]).cards[card]+") (noRes)");
			}
			else
			{
				imgbitmap = ((Card)cards[((Player)p[ap]).cards[card]]).img;
				log("drawCard "+card+" ("+((Player)p[ap]).cards[card]+")");
			}
				
			// Sets the image of slot card+1; the final Tag of "ok" or "x" records whether the card
			// was affordable when drawn.
			switch (card)
			{
				case 0:
					card1.Tag = ((Player)p[ap]).cards[card];
					card1.Image = imgbitmap;
					card1.Tag = hasRes?"ok":"x";
					break;

				case 1:
					card2.Tag = ((Player)p[ap]).cards[card];
					card2.Image = imgbitmap;
					card2.Tag = hasRes?"ok":"x";
					break;

				case 2:
					card3.Tag = ((Player)p[ap]).cards[card];
					card3.Image = imgbitmap;
					card3.Tag = hasRes?"ok":"x";
					break;

				case 3:
					card4.Tag = ((Player)p[ap]).cards[card];
					card4.Image = imgbitmap;
					card4.Tag = hasRes?"ok":"x";
					break;

				case 4:
					card5.Tag = ((Player)p[ap]).cards[card];
					card5.Image = imgbitmap;
					card5.Tag = hasRes?"ok":"x";
					break;

				case 5:
					card6.Tag = ((Player)p[ap]).cards[card];
					card6.Image = imgbitmap;
					card6.Tag = hasRes?"ok":"x";
					break;

				case 6:
					card7.Tag = ((Player)p[ap]).cards[card];
					card7.Image = imgbitmap;
					card7.Tag = hasRes?"ok":"x";
					break;

				case 7:
					card8.Tag = ((Player)p[ap]).cards[card];
					card8.Image = imgbitmap;
					card8.Tag = hasRes?"ok":"x";
					break;
				
			}
		}


		/// <summary>
		/// Draws a random card id, passing 1 or 2 from the random generator as the round argument.
		/// </summary>
		private string getCard()
		{
			return getCard(random.Next(1, 3));
		}

		/// <summary>
		/// Picks a random id from cardIds. It may draw again, recursively, according to the mode.
		/// </summary>
		private string getCard(int round)
		{
			int r = random.Next(0, cardIds.Count);
			string g = cardIds[r].ToString();

			Card card = (Card)cards[g];

			// In "hasres" mode a card is redrawn until the active player can afford it. If no card
			// in the deck is affordable, the drawn card stands.
			if (hasResourcesOnly)
			{
			if (!((Player)p[ap]).checkCardResources(card))
				foreach (string id in cardIds)
					if (((Player)p[ap]).checkCardResources((Card)cards[id]))
						return getCard(round);
			}
			else
			{
			// Outside "hasres" mode a card is kept only when its level is at most a random value
			// from 0 to maxCardLevel. With maxCardLevel 3, a level-1 card survives 3 of 4 draws
			// and a level-3 card 1 of 4.
			r = random.Next(0, maxCardLevel+1);
			if (card.level>r)
				g = getCard(round);
			}

			return g;
		}

		/// <summary>
		/// Parses the project XML into players, cards, language strings and settings. It runs only
		/// while the card table is empty, so a second call leaves everything as it is.
		/// </summary>
		private void loadXML()
		{
			if (cards.Count==0)
			{
				p.Clear();

				Card card = new Card();

				// section remembers whether the reader is inside conf or cards; tag holds the name
				// of the element whose text comes next.
				string tag = "";
				string section = "";
				string langReal = "";
				string playerConn = "";
				string score = "0";

				log("loadXML "+currentDir+ @"\" + project + ".xml");

				if (File.Exists(currentDir+ @"\" + project + ".xml"))
				{
				XmlTextReader r = new XmlTextReader(currentDir+ @"\" + project + ".xml");
				r.XmlResolver = null;
								
		        try
				{
				while(r.Read())
				{
					switch (r.NodeType)
					{
						case XmlNodeType.Element:

							switch(r.Name)
							{
								case "conf":
									section = "conf";
								break;

								case "cards":
									section = "cards";
									break;

								// The window title becomes the value of the last attribute on the
								// root element.
								case "logicard":
									while (r.MoveToNextAttribute())
										this.Text = r.Value;
								break;

								// An attribute value of "ai" or "ai1" marks a computer player.
								// score keeps its previous value when a later player element has
								// no score attribute.
								case "player":
									playerConn = "";
									tag = r.Name;
									while (r.MoveToNextAttribute())
									{
										if (r.Value == "ai1") playerConn = "ai";
										if (r.Value == "ai") playerConn = "ai";
										if (r.Name=="score")
											score = r.Value;
									}
								break;

								// The attribute value becomes the translation, and the element
								// text, read next, becomes the key.
								case "lang":
									tag = r.Name;
									while (r.MoveToNextAttribute())
										langReal = r.Value;
								break;

								default:
									tag = r.Name;
								break;
							}
							break;
						// Inside the cards section every text goes to the current card; the tag
						// switch below runs for all text.
						case XmlNodeType.Text:
							if (section == "cards") card.add(tag, r.Value);
								switch (tag)
								{
									case "ap":
										ap = int.Parse(r.Value);
									break;

									case "lang":
										// Hashtable.Add throws on a repeated key, and the outer
										// catch then stops the parse.
										lang.Add(r.Value, langReal);
									break;

									case "player":
										p.Add(new Player(r.Value, playerConn, score));
									break;

									case "mode":
										if (r.Value.ToLower() == "hasres")
											this.hasResourcesOnly = true;
									break;

									case "debug":
									if (r.Value!="")						
										this.debug = r.Value!="0"?true:false;
									else
										this.debug = false;
									break;

									case "matches":
									if (r.Value!="")
										try
										{
										matches = int.Parse(r.Value);
										}
										catch {};
									break;

									case "sound":
									if (section=="conf")
									{
										// The values "0", "", "no", "ne" and "false" turn sound
										// off; anything else turns it on.
										this.playSound = r.Value=="0"||r.Value==""||r.Value=="no"||r.Value=="ne"||r.Value=="false"?false:true;
										this.PlaySoundSwitch.Checked = this.playSound;
									}
									break;
								}
							break;
						// A closing card element commits the card being built and starts a new
						// one.
						case XmlNodeType.EndElement:
							if (section == "cards")
							if (r.Name == "card")
							{
								// The dimmed image <id>g.png is loaded only when <id>.png exists;
								// otherwise the card gets the back image and no dimmed image.
								if (File.Exists(currentDir+ @"\" + project + @"\" + card.id + ".png"))
								{
								card.img = bitmapFromFile(card.id + ".png");
								card.imgNoRes = bitmapFromFile(card.id + "g.png");
								}
								else
								card.img = bitmapFromFile("cardback.png");

								// A repeated id is logged and dropped, so the first definition
								// wins.
								if (cards.Contains(card.id))
									log("ERROR: Key \"" + card.id + "\" already exists, skipping", true);
								else
								{
								maxCardLevel = System.Math.Max(maxCardLevel, card.level);
								cards.Add(card.id, card);
								cardIds.Add(card.id);
								}

								card = new Card();
							}
						break;
						case XmlNodeType.Attribute:
						break;
					}
				}
				}
		        catch (Exception e)
				{
				log("ERROR (XML): " + e.Message, true);
				}
				finally
		        {
					r.Close();

					// Runs even after a parse error, so there are always two players: a human and
					// a computer.
					if (this.p.Count==0)
					{
						this.p.Add(new Player("Hráč", "", "0"));
						this.p.Add(new Player("Počítač", "ai", "0"));
					}
				}
				}
				else
				{
					// Without the project file no cards load; the about screen and a warning are
					// shown instead.
					this.menuItem5_Click(new Object(), new EventArgs());
					warn("File " + project + ".xml not found!");
				}
			}
		}


		/// <summary>
		/// Fills in any text keys the XML left out, then applies the texts to the menus, the
		/// discard button and the sound switch.
		/// </summary>
		private void translate()
		{
			if (!lang.Contains("Vyhral"))
				lang.Add("Vyhral", "Vyhrál");

			if (!lang.Contains("Cas"))
				lang.Add("Cas", "Čas");

			if (!lang.Contains("Tahu"))
				lang.Add("Tahu", "Tahů");

			if (!lang.Contains("Hra"))
				lang.Add("Hra", "Hra");

			if (!lang.Contains("Karta"))
				lang.Add("Karta", "Karta");

			if (!lang.Contains("Nova"))
				lang.Add("Nova", "Nová");

			if (!lang.Contains("Konec"))
				lang.Add("Konec", "Konec");

			if (!lang.Contains("Odlozit"))
				lang.Add("Odlozit", "Odložit");

			if (!lang.Contains("Zvuky"))
				lang.Add("Zvuky", "Zvuky");

			menuItem1.Text = lang["Hra"].ToString();
			menuItem2.Text = lang["Nova"].ToString();
			menuItem3.Text = lang["Konec"].ToString();
			menuItem4.Text = lang["Karta"].ToString();
			button1.Text = lang["Odlozit"].ToString();

			PlaySoundSwitch.Text = lang["Zvuky"].ToString();
		}

		/// <summary>
		/// Background click handler in two steps. The first call shows intro.jpg and tags the
		/// background "intro". The next call switches to the table and deals.
		/// </summary>
		private void intro(object sender, System.EventArgs e)
		{
			this.PlaySoundSwitch.Visible = false;
			this.PlaySoundSwitch.Refresh();

			if (this.bg.Tag==null)
			{
			log("INTRO: intro");

			this.bg.Image = this.bitmapFromFile("intro.jpg");
			this.bg.Refresh();

			this.bg.Tag = "intro";
			}
			else
			{
			log("INTRO: game");

			this.bg.Tag = "ok";

			// Unhooks itself so later background clicks do not restart the intro.
			this.bg.Click -= new EventHandler(this.intro);
			this.bg.SendToBack();
			this.bg.Image = bitmapFromFile("bg.jpg");
			this.bg.Refresh();
			this.cardPanel.Visible = true;
			this.menuItem2_Click(sender, e);

			if (server!="")
			{
				sendToClient("START 1 2 3 4 5 6 7 8");
			}

			}
		}

		/// <summary>
		/// Seeds the generator, loads the project, then shows the title screen and hooks intro to
		/// background clicks.
		/// </summary>
		private void Mravenci_Load(object sender, System.EventArgs e)
		{
			// At 10:20:30.400 the sum is 10+20+30+400 = 460, and the generator is seeded with 461.
			rndSeed = DateTime.Now.Hour + DateTime.Now.Minute + DateTime.Now.Second + DateTime.Now.Millisecond;
			random = new Random(rndSeed = rndSeed+1);

			loadXML();
			translate();

			// A 192-DPI display doubles the fixed margins used for the bars.
			scale = (this.CurrentAutoScaleDimensions.Width==192) ? new SizeF(2f, 2f) : new SizeF(1f, 1f);

			bg.Image = bitmapFromFile("title.jpg");
	
			bg.BringToFront();
			bg.Click+=new EventHandler(this.intro);
			bg.Refresh();

			PlaySoundSwitch.BringToFront();

			p1stav.Image = bitmapFromFile("stav.png");
			p1stav.Refresh();
			p2stav.Image = this.p1stav.Image;
			p2stav.Refresh();

			this.cardback = this.bitmapFromFile("cardback.png");
			this.cardinfo = this.bitmapFromFile("cardinfo.png");

			this.p1def.Image = this.bitmapFromFile("def.png");			
			this.p1tgt.Image = this.bitmapFromFile("tgt1.png");
			this.p2def.Image = this.p1def.Image;
			this.p2tgt.Image = this.bitmapFromFile("tgt2.png");

			this.bigCard.Image = cardinfo;

			this.cardDeck.Image = cardback;
			this.cardDeck.Visible = true;

			p1score.ForeColor = ap % 2 == 0?Color.White:Color.Silver;
			p2score.ForeColor = ap % 2 == 1?Color.White:Color.Silver;

			log("Waiting for player " + ap + " to initiate the game...\n");
		}

		/// <summary>
		/// Marks that a real click came before the mouse-up.
		/// </summary>
		private void card_Click(object sender, System.EventArgs e)
		{
			this.click = true;
		}

		/// <summary>
		/// Handles a mouse-up on a hand slot. The middle button, or an unaffordable card clicked
		/// with anything but the right button, opens info. The right button discards, and a left
		/// click on an affordable card plays.
		/// </summary>
		private void card_MouseUp(object sender, MouseEventArgs e)
		{
			long ts = roundStartTicks - DateTime.Now.Ticks;
			roundStartTicks = 0;
			int card;
			bool hasRes;

			if (ts==0)
			{
			}
			else
			{
				// Clicks on face-down slots are ignored.
				if (sender is PictureBox)
				if (((PictureBox)sender).Tag.ToString()=="")
					return;

				// "card3".Substring(4,1) gives "3", so the index is 2.
				card = int.Parse(((PictureBox)sender).Name.Substring(4,1))-1;
				hasRes = ((Player)p[ap]).checkCardResources(card, cards);

				// Clicking the card already shown closes the panel through menuItem4_Click.
				if (e.Button==MouseButtons.Middle || (!hasRes && e.Button!=MouseButtons.Right))
				{
				if (this.infoCardId!=card)
				{
				this.getInfo = true;
				cardInfo.Visible = true;
				}
				else
				menuItem4_Click(sender, e);
				} 

				if (!this.getInfo)
				{
				log("cardClick: " + ((Card)cards[((Player)p[ap]).cards[card]]).id);

				// A right click discards even an affordable card.
				if (e.Button==MouseButtons.Right)
				{
					this.card.Visible = true;
					this.discardCard(card);
				}
				else
				if (e.Button==MouseButtons.Left && this.click && hasRes)
				{
					this.card.Visible = true;
					playCard(card);
				}

				// With the panel pinned open, it stays visible after the move.
				if (showInfoBox)
				{
					cardInfo.Visible = true;
					this.getInfo = true;
				}

				this.click = false;
				}
				else
				{
					// In info mode the card is only shown, not played.
					this.infoCardId = card;
					showCardInfo(card);
				}
			}
		}

		/// <summary>
		/// Plays a hand card: sound, a short pause, face-up display, effects, a replacement card if
		/// the game is still on, then the next turn.
		/// </summary>
		private void playCard(int c)
		{
			snd("card");
			Thread.Sleep(300);

			this.card.Image = ((Card)cards[((Player)p[ap]).cards[c]]).img;
			this.card.Visible = true;
			this.card.Refresh();

			doAction(c, ((Card)cards[((Player)p[ap]).cards[c]]).id);
			
			// A winning move leaves the slot holding the played card.
			if (this.game)
			{
			((Player)p[ap]).cards[c] = getCard();
			log("Player got card: " + ((Player)p[ap]).cards[c]);
			}

			newRound();

			log("Waiting for player " + ap + "...\n");
		}

		/// <summary>
		/// Discards a hand card and ends the turn; it does nothing after the game ends or for an
		/// index outside 0 to 7.
		/// </summary>
		private void discardCard(int c)
		{
			if (!game)
				return;

			// The slot is hidden before the pause so the discard shows as a gap.
			if (c>-1 && c<((Player)p[ap]).cards.Length)
			{
			log("Discard: " + ((Card)cards[((Player)p[ap]).cards[c]]).id);

			this.card.Visible = false;
			this.card.Refresh();

			hideCard(c);

			snd("card");
			Thread.Sleep(300);

			card.Image = ((Card)cards[((Player)p[ap]).cards[c]]).imgNoRes;
			card.Visible = true;
			card.Refresh();

			((Player)p[ap]).cards[c] = getCard();
			log("Player got card: " + ((Player)p[ap]).cards[c]);

			newRound();

			log("Waiting for player " + ap + "...\n");
			}
		}

		/// <summary>
		/// Hides one hand slot; an index outside 0 to 7 only repaints the panel.
		/// </summary>
		private void hideCard(int c)
		{
			switch (c)
			{
			case 0:
				this.card1.Visible = false;
				this.card1.Refresh();
				break;

			case 1:
				this.card2.Visible = false;
				this.card2.Refresh();
				break;

			case 2:
				this.card3.Visible = false;
				this.card3.Refresh();
				break;

			case 3:
				this.card4.Visible = false;
				this.card4.Refresh();
				break;

			case 4:
				this.card5.Visible = false;
				this.card5.Refresh();
				break;

			case 5:
				this.card6.Visible = false;
				this.card6.Refresh();
				break;

			case 6:
				this.card7.Visible = false;
				this.card7.Refresh();
				break;

			case 7:
				this.card8.Visible = false;
				this.card8.Refresh();
				break;
			}

			cardPanel.Refresh();
		}

		/// <summary>
		/// Applies a card's costs and effects to both players, resolves attacks, refreshes the
		/// display and checks for a win.
		/// </summary>
		private void doAction(int c, string id)
		{
			if (ap < 0 || ap > p.Count)
				return;

			if (!game)
				return;

			log("doAction: player " + ap + ", action " + id);

			hideCard(c);

			Card card = (Card)cards[id];
			// Only two players are handled: the opponent is the other of indices 0 and 1.
			int opp = ap==1?0:1;

			((Player)p[ap]).res1 -= card.c_res1;
			((Player)p[ap]).res2 -= card.c_res2;
			((Player)p[ap]).res3 -= card.c_res3;

			((Player)p[ap]).lab1 += card.d_lab11;
			((Player)p[ap]).res1 += card.d_res11;

			((Player)p[ap]).lab2 += card.d_lab21;
			((Player)p[ap]).res2 += card.d_res21;

			((Player)p[ap]).lab3 += card.d_lab31;
			((Player)p[ap]).res3 += card.d_res31;

			((Player)p[ap]).tgt += card.d_tgt1;

			((Player)p[ap]).def += card.d_def1;

			// The active player gains the smaller of the steal amount and the opponent's stock,
			// read before the opponent's loss is applied below.
			if (card.steal1 > 0)
				((Player)p[ap]).res1 += System.Math.Min(((Player)p[opp]).res1, card.steal1);
			if (card.steal2 > 0)
				((Player)p[ap]).res2 += System.Math.Min(((Player)p[opp]).res2, card.steal2);
			if (card.steal3 > 0)
				((Player)p[ap]).res3 += System.Math.Min(((Player)p[opp]).res3, card.steal3);

			((Player)p[ap]).check();

			((Player)p[opp]).lab1 += card.d_lab12;
			((Player)p[opp]).res1 += card.d_res12 - card.steal1;

			((Player)p[opp]).lab2 += card.d_lab22;
			((Player)p[opp]).res2 += card.d_res22 - card.steal2;

			((Player)p[opp]).lab3 += card.d_lab32;
			((Player)p[opp]).res3 += card.d_res32 - card.steal3;

			((Player)p[opp]).tgt += card.d_tgt2;
			((Player)p[opp]).def += card.d_def2;
			
			((Player)p[opp]).check();

			// check has already raised a negative opponent wall to 0 at this point.
			if (((Player)p[opp]).def < 0)
				((Player)p[opp]).def = 0;


			// An attack goes first against the wall and any excess against the tower. For example,
			// wall 4 with attack 10 leaves wall 0, takes 6 from the tower and plays "tgtdn"; wall
			// 12 leaves wall 2 and plays "defdn".
			if (card.attack1 > 0)
			{
				if (((Player)p[ap]).def < card.attack1)
				{
					((Player)p[ap]).tgt -= (card.attack1 - ((Player)p[ap]).def);
					((Player)p[ap]).def = 0;
					card.sound = "tgtdn";
				}
				else
				{
					((Player)p[ap]).def -= card.attack1;
					card.sound = "defdn";
				}
			}

			if (card.attack2 > 0)
			{
				if (((Player)p[opp]).def < card.attack2)
				{
					((Player)p[opp]).tgt -= (card.attack2 - ((Player)p[opp]).def);
					((Player)p[opp]).def = 0;
					card.sound = "tgtdn";
				}
				else
				{
					((Player)p[opp]).def -= card.attack2;
					card.sound = "defdn";
				}
			}

			getP1stats();
			getP2stats();

			bg.Refresh();

			// The sound set by an attack replaces the card's own sound for the rest of the
			// session, because it is stored on the shared Card object.
			if (card.sound != "")
			{
				snd(card.sound);
				Thread.Sleep(1000);
			}

			// The active player wins when the opponent's tower drops below 1 or their own tower
			// passes 99.
			if (ap >= 0)
			if (((Player)p[opp]).tgt < 1 || ((Player)p[ap]).tgt > 99)
			{
				game = false;
				showCardsBack();
				snd("win");

				// When ap is 0 the first player's score goes up, and the saved XPath uses 1-based
				// player[1]; otherwise player[2] is updated.
				if (ap<opp)
				{
				((Player)p[0]).score++;
				p1score.Text = ((Player)p[0]).title+ ": " + ((Player)p[0]).score;
				updateXmlNode(currentDir+ @"\" + project + ".xml", "/logicard/conf/player[1]/@score", ((Player)p[0]).score.ToString());
				}
				else
				{
                ((Player)p[1]).score++;
				p2score.Text = ((Player)p[1]).title+ ": " + ((Player)p[1]).score;
				updateXmlNode(currentDir+ @"\" + project + ".xml", "/logicard/conf/player[2]/@score", ((Player)p[1]).score.ToString());
				}

				// After a win, clicking the background deals a new game.
				this.bg.Click += new EventHandler(menuItem2_Click);

				// Turns are moves divided by players: 21 moves with 2 players report 10.
				alert( lang["Vyhral"] + " " + ((Player)p[ap]).title + ".\n"+ 
				       lang["Cas"] + ": " + System.DateTime.Now.Subtract(time).Minutes.ToString() + ":" +  System.DateTime.Now.Subtract(time).Seconds.ToString()+
						"\n" + lang["Tahu"] + ": " + (rounds/p.Count) );
			}
		}

		/// <summary>
		/// Copies the first player's numbers into the labels and sizes the wall and tower bars.
		/// </summary>
		private void getP1stats()
		{
			Player p = (Player)this.p[0];

			p11.Text = p.lab1 + "\n" + p.res1;
			p11.Refresh();

			p12.Text = p.lab2 + "\n" + p.res2;
			p12.Refresh();

			p13.Text = p.lab3 + "\n" + p.res3;
			p13.Refresh();

			p1b.Text = p.tgt + "\n" + p.def;
			p1b.Refresh();

			// With client height 287 and scale 1, k = (287-100)/100 = 1.87. Wall 10 gives height
			// 20 and top 287-50-20 = 217.
			double k = (double)(this.ClientSize.Height - (int)(scale.Height*100))/100;

			p1def.Height = (int)(System.Math.Round(System.Math.Max(0, System.Math.Min(100, p.def)) * k)+1);
			p1def.Top = this.ClientSize.Height - (int)(50*scale.Height) - p1def.Height;
			p1def.Refresh();

			// Tower is clamped to 0..100 and gets 10 extra pixels: tower 30 gives round(56.1)+10 =
			// 66.
			p1tgt.Height = (int)System.Math.Round(System.Math.Max(0, System.Math.Min(100, p.tgt)) * k)+10;
			p1tgt.Top = this.ClientSize.Height - (int)(50*scale.Height) - p1tgt.Height;
			p1tgt.Refresh();
		}

		/// <summary>
		/// Same as getP1stats for the second player's labels and bars.
		/// </summary>
		private void getP2stats()
		{
			Player p = (Player)this.p[1];

			p21.Text = p.lab1 + "\n" + p.res1;
			p21.Refresh();

			p22.Text = p.lab2 + "\n" + p.res2;
			p22.Refresh();

			p23.Text = p.lab3 + "\n" + p.res3;
			p23.Refresh();

			p2b.Text = p.tgt + "\n" + p.def;
			p2b.Refresh();

			double k = (double)(this.ClientSize.Height - (int)(scale.Height*100))/100;

			p2def.Height = (int)(System.Math.Round(System.Math.Max(0, System.Math.Min(100, p.def)) * k)+1);
			p2def.Top = this.ClientSize.Height - (int)(50*scale.Height) - p2def.Height;
			p2def.Refresh();

			p2tgt.Height = (int)System.Math.Round(System.Math.Max(0, System.Math.Min(100, p.tgt)) * k)+10;
			p2tgt.Top = this.ClientSize.Height - (int)(50*scale.Height) - p2tgt.Height;
			p2tgt.Refresh();
		}

		/// <summary>
		/// Computer move. Among affordable cards it takes the one with the highest total cost,
		/// preferring a tower or wall card when cheap and low. With nothing affordable it discards,
		/// then passes the turn.
		/// </summary>
		public void AI()
		{
			log("AI");

			int maxCost = -1;
			int cost = 0;
			int maxCostIndex = -1;

			int discardCost = 0;
			int discardIndex = 0;

			int aiWallCardIndex = -1;
			int aiTowerCardIndex = -1;

			// The affordability test here matches Player.checkCardResources.
			for (int ii=0; ii<((Player)p[ap]).cards.Length; ii++)
			{
				bool affordable = true;
				Card c = (Card)cards[((Player)p[ap]).cards[ii]];

				if (c.c_res1>0)
					if (c.c_res1>((Player)p[ap]).res1)
						affordable = false;

				if (c.c_res2>0)
					if (c.c_res2>((Player)p[ap]).res2)
						affordable = false;

				if (c.c_res3>0)
					if (c.c_res3>((Player)p[ap]).res3)
						affordable = false;

				if (affordable)
				{
					cost = c.c_res1+c.c_res2+c.c_res3;

					// Tracks the affordable card that adds the most to its own tower; the wall
					// block below does the same for the wall.
					if (c.d_tgt1>0)
						if (aiTowerCardIndex<0 || cards[((Player)p[ap]).cards[aiTowerCardIndex]]==null)
							aiTowerCardIndex = ii;
						else
							if (c.d_tgt1>((Card)cards[((Player)p[ap]).cards[aiTowerCardIndex]]).d_tgt1)
								aiTowerCardIndex = ii;

					if (c.d_def1>0)
						if (aiWallCardIndex<0 || cards[((Player)p[ap]).cards[aiWallCardIndex]]==null)
							aiWallCardIndex = ii;
						else
							if (c.d_def1>((Card)cards[((Player)p[ap]).cards[aiWallCardIndex]]).d_def1)
								aiWallCardIndex = ii;

					// discardIndex moves only for affordable cards, so with nothing affordable it
					// stays 0 and the first card is discarded.
					if (discardCost <= cost)
					{
						discardCost = cost;
						discardIndex = ii;
					}

					// With <= a tie goes to the later slot.
					if (maxCost <= cost)
					{
						maxCost = cost;
						maxCostIndex = ii;
					}
				}
			}

			snd("card");
			Thread.Sleep(600);
			
			if (maxCostIndex > -1)
			{
				this.card.Visible = true;
				int play = maxCostIndex;

				// A best card costing under 20 gives way to a tower card when the tower is below
				// 10, or else to a wall card when the wall is below 5.
				if (maxCost < 20)
				{
				if (((Player)p[ap]).tgt<10 && aiTowerCardIndex>-1)
					play = aiTowerCardIndex;
				else
				if (((Player)p[ap]).def<5 && aiWallCardIndex>-1)
					play = aiWallCardIndex;
				}
				log("AI playCard: " + ((Player)p[ap]).cards[maxCostIndex]);

				card.Image = ((Card)cards[((Player)p[ap]).cards[play]]).img;
				card.Refresh();

				this.doAction(play, ((Player)p[ap]).cards[play]);
				((Player)p[ap]).cards[play] = getCard();
			}
			else
			{
				// The discarded card is shown dimmed and replaced without any effect.
				log("AI discardCard: " + ((Player)p[ap]).cards[discardIndex]);

				card.Image = ((Card)cards[((Player)p[ap]).cards[discardIndex]]).imgNoRes;
				card.Refresh();
				
				((Player)p[ap]).cards[discardIndex] = getCard();
			}

			// Passes the turn, which can call AI again when the next player is also a computer.
			this.newRound();
		}

		/// <summary>
		/// Resets both players, deals 8 fresh cards each and counts the match in the XML file.
		/// Coming from the menu before the table is shown, it leaves the start to the intro. A game
		/// that starts on the computer's turn begins with its move.
		/// </summary>
		private void menuItem2_Click(object sender, System.EventArgs e)
		{
			// Drops the background handler added after a win so one click does not deal twice.
			this.bg.Click-=new EventHandler(this.menuItem2_Click);
			
			card.Visible = false;
			card.Refresh();

			// From the menu while the title or intro shows, this goes through intro, which calls
			// back here once the table is up.
			if ((bg.Tag==null||bg.Tag.ToString()=="intro") && sender is MenuItem)
			{
				this.bg.Tag = "ok";
				this.intro(sender, e);
				return;
			}
			else
				if (!game)
					snd("labup");

			// After this point the deal always proceeds, including a restart of a game in
			// progress.
			game = true;

			time = DateTime.Now;
			rounds = 0;

			for (int i=0; i<p.Count; i++)
				((Player)p[i]).reset();

			p1score.Text = ((Player)p[0]).title+ ": " + ((Player)p[0]).score;
			p2score.Text = ((Player)p[1]).title+ ": " + ((Player)p[1]).score;

			// Deals alternately to the first two players only.
			for (int i=0; i<((Player)p[0]).cards.Length; i++)
			{
				((Player)p[0]).cards[i] = getCard();
				((Player)p[1]).cards[i] = getCard();
			}
			checkResources();

			getP1stats();
			getP2stats();

			menuItem4.Enabled=true;

			// Each deal increments the match counter and writes it back to the project file.
			matches++;
			updateXmlNode(currentDir+ @"\" + project + ".xml", "/logicard/conf/matches", matches.ToString());

			// If the active player is a computer it moves right away.
			if (((Player)p[ap]).conn=="ai")
				AI();
		}

		/// <summary>
		/// Toggles the card info panel, which also sets or clears the pinned state; it does nothing
		/// before the title is passed or after the game ends.
		/// </summary>
		private void menuItem4_Click(object sender, System.EventArgs e)
		{
			if (!this.game || bg.Tag==null)
				return;

			if (this.cardInfo.Visible)
			{
			log("InfoBox OFF");
			this.cardInfo.Visible = false;
			bg.Refresh();
			p1tgt.Refresh();
			p2tgt.Refresh();
			p1def.Refresh();
			p2def.Refresh();
			
			
			getInfo = false;
			showInfoBox = false;

			}
			else
			{
			// With client height 287 and panel height 122 the top is 143-61 = 82.
			this.cardInfo.Top = (this.ClientSize.Height/2) - cardInfo.Height/2;

			log("InfoBox ON");
			this.cardInfo.Visible = true;
			cardInfo.BringToFront();

			getInfo = true;
			showInfoBox = true;
			}
		}

		/// <summary>
		/// Discard button: discards the card shown in the info panel and reopens the panel if it is
		/// pinned.
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{
			if (!game || infoCardId<0)
				return;

			this.cardInfo.Visible = false;
			bg.Refresh();
			p1tgt.Refresh();
			p2tgt.Refresh();
			p1def.Refresh();
			p2def.Refresh();

			this.discardCard(infoCardId);
			infoCardId = -1;
			getInfo = false;

			// Reopens the panel if it is pinned.
			if (showInfoBox)
			{
				cardInfo.Visible = true;
				this.getInfo = true;
			}
		}

		/// <summary>
		/// Clicking the enlarged card plays it when the first player can pay for it and clears the
		/// selection when they cannot.
		/// </summary>
		private void bigCard_Click(object sender, System.EventArgs e)
		{
			if (!game || infoCardId<0)
				return;

			this.cardInfo.Visible = false;
			getInfo = false;

			// Affordability is checked against the first player, not against ap.
			if (((Player)p[0]).checkCardResources(infoCardId, cards))
			{
			this.card.Visible = true;

			bg.Refresh();
			p1tgt.Refresh();
			p2tgt.Refresh();
			p1def.Refresh();
			p2def.Refresh();

			this.playCard(infoCardId);

			if (showInfoBox)
			{
				cardInfo.Visible = true;
				this.getInfo = true;
			}
			}
			else
				infoCardId = -1;					
		}

		/// <summary>
		/// The first press of a digit shows that card, and a second press of the same digit plays
		/// it if affordable.
		/// </summary>
		private void numKeyDown(int c)
		{
			if (infoCardId!=(c))
			{
			this.getInfo = true;
			this.infoCardId = c;
			showCardInfo(this.infoCardId);
			}
			else
			{
			this.infoCardId = -1;
			this.cardInfo.Visible = false;
			if (((Player)p[ap]).checkCardResources(c, cards))
				this.playCard(c);
			}
		}

		/// <summary>
		/// Keyboard handler, wired to KeyUp. Digits 1 to 8 pick cards, arrows step the info card,
		/// Enter plays, Back or Delete discards, and other keys toggle the panel.
		/// </summary>
		private void Mravenci_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			log("KeyUp: " + e.KeyCode);

			// On the title or intro screen any key but Escape advances the intro.
			if ((bg.Tag==null||bg.Tag.ToString()=="intro")&&e.KeyCode!=Keys.Escape)
				intro(sender, e);
			else
			switch (e.KeyCode)
			{
				case Keys.D1:
					numKeyDown(0);
					break;

				case Keys.D2:
					numKeyDown(1);
					break;

				case Keys.D3:
					numKeyDown(2);
					break;

				case Keys.D4:
					numKeyDown(3);
					break;

				case Keys.D5:
					numKeyDown(4);
					break;

				case Keys.D6:
					numKeyDown(5);
					break;

				case Keys.D7:
					numKeyDown(6);
					break;

				case Keys.D8:
					numKeyDown(7);
					break;

				case Keys.Q:
					if (e.Control)
						menuItem3_Click(sender, e);
					break;

				// Quits only on the second Escape in a row.
				case Keys.Escape:
					if (esc)
						menuItem3_Click(sender, e);
					break;

				case Keys.F1:
					menuItem5_Click(sender, e);
					break;

				case Keys.F5:
					menuItem2_Click(sender, e);
					break;

				case Keys.N:
					if (e.Control)
						menuItem2_Click(sender, e);
					break;

				// The info card moves within 0 to 7.
				case Keys.Right:
					if (infoCardId<((Player)p[ap]).cards.Length-1)
						showCardInfo(++infoCardId);
					break;

				case Keys.Left:
					if (infoCardId>0)
						showCardInfo(--infoCardId);
					break;

				case Keys.Enter:
					if (infoCardId>-1)
						bigCard_Click(sender, e);
					break;

				case Keys.Back:
				case Keys.Delete:
					if (infoCardId>-1)
						button1_Click(sender, e);
					break;
				
				// Keys without a binding toggle the info panel unless Alt is held.
				default:
					if (!e.Alt)
					menuItem4_Click(sender, e);
				break;
			}

			// Set after the switch, so the Escape case sees the previous key.
			if (e.KeyCode == Keys.Escape)
				esc = true;
			else
				esc = false;
		}

		/// <summary>
		/// Centres and shows the info panel for the card at infoCardId, which callers set first;
		/// the parameter is not read.
		/// </summary>
		private void showCardInfo(int c)
		{
			this.cardInfo.Top = (this.ClientSize.Height/2) - cardInfo.Height/2;

			this.cardInfo.Visible = true;
			cardInfo.BringToFront();

			// An unaffordable card gets a grey panel, its dimmed image and a bold discard button.
			if (((Player)p[0]).checkCardResources(infoCardId, cards))
			{
				this.cardInfo.BackColor = Color.Black;
				button1.Font = new Font(button1.Font.Name, button1.Font.Size, FontStyle.Regular);
				this.bigCard.Image = ((Card)cards[((Player)p[0]).cards[infoCardId]]).img;
			}
			else
			{
				this.cardInfo.BackColor = Color.DimGray;
				button1.Font = new Font(button1.Font.Name, button1.Font.Size, FontStyle.Bold);
				this.bigCard.Image = ((Card)cards[((Player)p[0]).cards[infoCardId]]).imgNoRes;
			}
			bigCard.Refresh();
		}

		/* ABOUT */
		private void menuItem5_Click(object sender, System.EventArgs e)
		{
			// Toggles the about screen. While it is open the game menu and hand panel are disabled
			// or hidden.
			if (!about.Visible)
			{
			about.Visible = true;
			this.menuItem4.Enabled = false;
			this.menuItem1.Enabled = false;
			// Tags the panel when it was already hidden, so closing the screen does not reveal it.
			if (!cardPanel.Visible)
				cardPanel.Tag="hidden";
			cardPanel.Visible = false;
			about.BringToFront();
			about.Dock = DockStyle.Fill;
			}
			else
			{
			about.Visible = false;

			// A hand that was hidden before opening stays hidden, and the Card menu stays
			// disabled.
			if (cardPanel.Tag!=null && cardPanel.Tag.ToString()=="hidden")
			{
				cardPanel.Tag="";
			}
			else
			{
				this.menuItem4.Enabled = true;
				cardPanel.Visible = true;
			}
			this.menuItem1.Enabled = true;
			about.Dock = DockStyle.None;
			}
		}

		/* SERVER */
		private void menuItem6_Click(object sender, System.EventArgs e)
		{
			// Hosts on the loopback address and blocks until a client connects and sends its first
			// message.
			isServer = true;

			server = "127.0.0.1";
			string r = getFromClient();
			alert("Connected player " + r);
		}

		/* CLIENT */
		private void menuItem7_Click(object sender, System.EventArgs e)
		{
			// Joins a host on the loopback address, marks the second player as remote, then waits.
			server = "127.0.0.1";

			sendToServer("plr2");

			((Player)p[1]).conn="lan";

			// Waits until the server sends a non-empty reply.
			while (getFromServer()=="")
			{}
		}

		/// <summary>
		/// Applies the sound switch and saves it to the project file as 1 or 0.
		/// </summary>
		private void PlaySoundSwitch_Click(object sender, System.EventArgs e)
		{
			playSound = ((CheckBox)sender).Checked;
			updateXmlNode(currentDir+ @"\" + project + ".xml", "/logicard/conf/sound", playSound?"1":"0");
		}

		// Objects
		public class Card
		{
			/// <summary>
			/// One card's definition. Numbers ending in 1 affect the player who plays it, and those
			/// ending in 2 affect the opponent.
			/// </summary>
			public string title = "";
			public string id = "";
			public int level = 1;
			public string sound = "";

			/// <summary>
			/// Cost in each resource; a cost of 0 or less never blocks a play.
			/// </summary>
			public int c_res1 = 0;
			public int c_res2 = 0;
			public int c_res3 = 0;

			/// <summary>
			/// Amount taken from the opponent's stock of each resource.
			/// </summary>
			public int steal1 = 0;
			public int steal2 = 0;
			public int steal3 = 0;

			/// <summary>
			/// Changes to the player's own stock, production, wall and tower, plus damage to
			/// themselves.
			/// </summary>
			public int d_res11 = 0;
			public int d_res21 = 0;
			public int d_res31 = 0;

			public int d_lab11 = 0;
			public int d_lab21 = 0;
			public int d_lab31 = 0;

			public int d_def1 = 0;
			public int d_tgt1 = 0;
			public int attack1 = 0;

			/// <summary>
			/// The same kinds of change, applied to the opponent.
			/// </summary>
			public int d_res12 = 0;
			public int d_res22 = 0;
			public int d_res32 = 0;

			public int d_lab12 = 0;
			public int d_lab22 = 0;
			public int d_lab32 = 0;

			public int d_def2 = 0;
			public int d_tgt2 = 0;
			public int attack2 = 0;

			/// <summary>
			/// Normal and dimmed images; imgNoRes stays null when the card has no image of its own.
			/// </summary>
			public Bitmap img;
			public Bitmap imgNoRes;

			/// <summary>
			/// Stores one XML field by element name. int.Parse throws on a non-number, and unknown
			/// names are ignored.
			/// </summary>
			public void add(string type, string value)
			{
				switch (type)
				{
					case "res1c": c_res1 = int.Parse(value); break;
					case "res2c": c_res2 = int.Parse(value); break;
					case "res3c": c_res3 = int.Parse(value); break;

					case "res11" : d_res11 = int.Parse(value); break;
					case "res21" : d_res21 = int.Parse(value); break;
					case "res31" : d_res31 = int.Parse(value); break;

					case "lab11" : d_lab11 = int.Parse(value); break;
					case "lab21" : d_lab21 = int.Parse(value); break;
					case "lab31" : d_lab31 = int.Parse(value); break;

					case "def1": d_def1 = int.Parse(value); break;
					case "tgt1": d_tgt1 = int.Parse(value); break;

					case "att1": attack1 = int.Parse(value); break;

					case "ste1": steal1 = int.Parse(value); break;
					case "ste2": steal2 = int.Parse(value); break;
					case "ste3": steal3 = int.Parse(value); break;

					case "res12" : d_res12 = int.Parse(value); break;
					case "res22" : d_res22 = int.Parse(value); break;
					case "res32" : d_res32 = int.Parse(value); break;

					case "lab12" : d_lab12 = int.Parse(value); break;
					case "lab22" : d_lab22 = int.Parse(value); break;
					case "lab32" : d_lab32 = int.Parse(value); break;

					case "def2": d_def2 = int.Parse(value); break;
					case "tgt2": d_tgt2 = int.Parse(value); break;

					case "att2": attack2 = int.Parse(value); break;

					case "level": level = int.Parse(value); break;
						
					case "id": id = value; break;
					case "title": title = value; break;

					case "sound": sound = value; break;
				}
			}

			/// <summary>
			/// Shows all numeric fields in one message box.
			/// </summary>
			public void print()
			{
				alert ("c_res1 = " + c_res1 + 
				       "\nc_res2 = " + c_res2 + 
				       "\nc_res3 = " + c_res3 + 
				       "\n\nd_res11 = " + d_res11 + 
				       "\nd_res21 = " + d_res21 + 
				       "\nd_res31 = " + d_res31 + 
				       "\nd_lab11 = " + d_lab11 + 
				       "\nd_lab21 = " + d_lab21 + 
				       "\nd_lab31 = " + d_lab31 + 
				       "\nd_def1 = " + d_def1 + 
				       "\nd_tgt1 = " + d_tgt1 + 
				       "\nattack1 = " + attack1 + 
				       "\n\nsteal1 = " + steal1 + 
				       "\nsteal2 = " + steal2 + 
				       "\nsteal3 = " + steal3 + 
				       "\n\nd_res12 = " + d_res12 + 
				       "\nd_res22 = " + d_res22 + 
				       "\nd_res32 = " + d_res32 + 
				       "\nd_lab12 = " + d_lab12 + 
				       "\nd_lab22 = " + d_lab22 + 
				       "\nd_lab32 = " + d_lab32 + 
				       "\nd_def2 = " + d_def2 + 
				       "\nd_tgt2 = " + d_tgt2 + 
				       "\nattack2 = " + attack2 );
			}
		}

		/// <summary>
		/// One side of the match: stock and production of three resources, tower, wall, eight-card
		/// hand and saved score.
		/// </summary>
		public class Player
		{
			public string title = "";
			/// <summary>
			/// "" means a human at this table, "ai" a computer, and "lan" a remote player.
			/// </summary>
			public string conn = "ai";

			public int lab1 = 2;
			public int res1 = 5;

			public int lab2 = 2;
			public int res2 = 5;

			public int lab3 = 2;
			public int res3 = 5;

			public int tgt = 30;
			public int def = 10;

			/// <summary>
			/// Ids of the eight hand cards, indexed like the slots.
			/// </summary>
			public string[] cards = new string[8];

			public int score = 0;

			/// <summary>
			/// A score that does not parse leaves it at 0.
			/// </summary>
			public Player(string title, string conn, string score)
			{
				this.title = title;
				this.conn = conn;
				try
				{
				this.score = int.Parse(score);
				}
				catch {}
			}

			/// <summary>
			/// Raises production to at least 1 and stock and wall to at least 0; the tower is not
			/// clamped, so it can go below 1 for the win check.
			/// </summary>
			public void check()
			{
				if (lab1 < 1)
					lab1 = 1;
				if (lab2 < 1)
					lab2 = 1;
				if (lab3 < 1)
					lab3 = 1;

				if (res1 < 0)
					res1 = 0;
				if (res2 < 0)
					res2 = 0;
				if (res3 < 0)
					res3 = 0;

				if (def < 0)
					def = 0;
			}

			/// <summary>
			/// Restores the starting numbers; the score and hand are left for the caller.
			/// </summary>
			public void reset()
			{
				lab1 = 2;
				lab2 = 2;
				lab3 = 2;

				res1 = 5;
				res2 = 5;
				res3 = 5;

				tgt = 30;
				def = 10;
			}

			/// <summary>
			/// Looks up hand slot i in the deck and checks it.
			/// </summary>
			public bool checkCardResources(int i, Hashtable deck)
			{
				Card c = (Card)deck[cards[i]];
				return checkCardResources(c);	
			}

			/// <summary>
			/// Affordable when no positive cost is above stock: a cost of 6 against 5 in stock
			/// fails, while 5 against 5 passes.
			/// </summary>
			public bool checkCardResources(Card aCard)
			{
				bool c = true;
			
				if (aCard.c_res1>0)
					if (aCard.c_res1>res1)
						c = false;

				if (aCard.c_res2>0)
					if (aCard.c_res2>res2)
						c = false;

				if (aCard.c_res3>0)
					if (aCard.c_res3>res3)
						c = false;

				return c;
			}
		}

		/// <summary>
		/// Control that draws text with no background of its own, so the parent shows through.
		/// </summary>
		public class TransparentLabel : System.Windows.Forms.Control 
		{
			private bool bPaintOnce = false;
			/// <summary>
			/// Left empty so no background is painted over the parent.
			/// </summary>
			protected override void OnPaintBackground(PaintEventArgs e)
			{
			} 

			private ContentAlignment m_TextAlign = ContentAlignment.TopLeft;

			public ContentAlignment TextAlign
			{
				get
				{ 
					return m_TextAlign;
				} 
				set
				{
					m_TextAlign = value;
					Invalidate();
				}
			}

			/// <summary>
			/// Paints in two passes. The first hides the control and repaints the parent's area
			/// beneath it, then shows it again, which brings a second paint. The second pass draws
			/// the text.
			/// </summary>
			protected override void OnPaint(PaintEventArgs e) 
			{
				if (!bPaintOnce)
				{
					bPaintOnce = true;
					this.Visible = false;
					Parent.Invalidate(Bounds);
					Parent.Update();
					this.Visible = true;
				}
				else
				{
					bPaintOnce = false;
					Graphics g = e.Graphics;
					System.Drawing.Font drawFont = Font;
					SolidBrush drawBrush = new SolidBrush(ForeColor);

					if ( this.TextAlign == ContentAlignment.TopRight || this.TextAlign == ContentAlignment.TopCenter )
					{
						Graphics gfx = this.CreateGraphics();
						System.Drawing.SizeF strSize = gfx.MeasureString(Text, this.Font);
						gfx.Dispose();

						// With width 80 and text width 30, the text starts at 25 when centred and
						// at 50 when right-aligned.
						if (this.TextAlign == ContentAlignment.TopCenter)
							g.DrawString(Text, drawFont, drawBrush, ( Width - (int)strSize.Width ) / 2, 0);
						else
							g.DrawString(Text, drawFont, drawBrush, Width - (int)strSize.Width, 0);
					}
					else
					{
						g.DrawString(Text, drawFont, drawBrush, ClientRectangle);
					}

					drawBrush.Dispose();
				} 
			}
		}

		// Sounds
        /// <summary>
		/// Enum mapping the windows constants for playing sounds
		/// </summary>
		private enum Flags : int
		{
			SND_SYNC			= 0x0000 ,
			SND_ASYNC			= 0x0001 ,
			SND_NODEFAULT		= 0x0002 ,
			SND_MEMORY			= 0x0004 ,
			SND_LOOP			= 0x0008 ,
			SND_NOSTOP          = 0x0010 ,
			SND_NOWAIT			= 0x00002000 ,
			SND_ALIAS			= 0x00010000 ,
			SND_ALIAS_ID		= 0x00110000 ,
			SND_FILENAME        = 0x00020000 ,
			SND_RESOURCE		= 0x00040004
		}

		/// <summary>
		/// Plays WAV audio through PlaySound imported from CoreDll, from a file or from bytes in
		/// memory.
		/// </summary>
		public class Sound
		{
			/// <summary>
			/// Both imports call the same entry point and differ only in passing a path string or a
			/// byte buffer.
			/// </summary>
			[DllImport("CoreDll.DLL", EntryPoint="PlaySound", SetLastError=true)]
			private static extern int WCE_PlaySound(string szSound, IntPtr hMod, int flags); 
			[DllImport("CoreDll.DLL", EntryPoint="PlaySound", SetLastError=true)]
			private static extern int WCE_PlaySoundBytes(byte[] szSound, IntPtr hMod, int flags); 

			string m_fileName;
			byte[] m_soundBytes;

			/// <summary>
			/// Holds the last exception thrown
			/// </summary>
			public Exception LastErr = null;

			/// <summary>
			/// Initializes a new instance of the Sound class for the given file
			/// </summary>
			/// <param name="fileName">The file containing the wav audio</param>
			public Sound(string fileName)
			{
				m_fileName = fileName;
			}

			/// <summary>
			/// Initializes a new instance of the Sound class for the given stream
			/// </summary>
			/// <param name="stream">The stream containing the wav audio</param>
			public Sound(Stream stream)
			{
				// Reads the whole stream with one Read call sized to its length.
				m_soundBytes = new byte[stream.Length];
				stream.Read(m_soundBytes, 0, (int) stream.Length);
			}

			/// <summary>
			/// Plays the sound contained in the file 
			/// specified in the constructor
			/// </summary>
			public void Play()
			{
				// Plays asynchronously; an exception is stored in LastErr instead of being thrown.
				try
				{
				if (m_fileName != null)
					WCE_PlaySound(m_fileName, IntPtr.Zero, (int)(Flags.SND_ASYNC | Flags.SND_FILENAME ));
				else
					WCE_PlaySoundBytes (m_soundBytes, IntPtr.Zero, (int)(Flags.SND_ASYNC | Flags.SND_MEMORY));
				}
				catch (Exception ex)
				{
				LastErr = ex;
				}
			}
		}
		// END
	}
}
