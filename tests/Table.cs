using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Mravenci.Tests
{
	/// <summary>
	/// A project of the test's own beside Logicard.exe, with the shipped pictures and sounds, and
	/// the form that Program.Main creates for it, driven through its own handlers.
	/// </summary>
	public class Table : IDisposable
	{
		public const string Players = "<player score=\"0\">Hráč</player><player conn=\"ai\" score=\"0\">Počítač</player>";

		// z builds, u attacks, x is never affordable.
		public const string Deck = "<card><id>z</id><res1c>2</res1c><tgt1>3</tgt1><def1>2</def1></card>"
			+ "<card><id>u</id><res2c>3</res2c><att2>5</att2></card>"
			+ "<card><id>x</id><res3c>50</res3c></card>";

		public static readonly BindingFlags All = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
		public static readonly string Dir = Path.GetDirectoryName(typeof(Logicard).Assembly.Location);

		public readonly string Name;
		public readonly string Xml;
		public Logicard Form;

		public Table(string name, string conf = Players, string cards = Deck)
		{
			Name = name;
			Xml = Path.Combine(Dir, name + ".xml");
			File.WriteAllText(Xml, "<logicard title=\"Test " + name + "\"><conf>" + conf + "</conf><cards>" + cards + "</cards></logicard>");
			Directory.CreateDirectory(Path.Combine(Dir, name));
			foreach (string f in Directory.GetFiles(Path.Combine(Dir, "Logicard")))
				File.Copy(f, Path.Combine(Dir, name, Path.GetFileName(f)), true);
		}

		/// <summary>Creates and shows the form as Program.Main does, so that its Load runs.</summary>
		public Table Open()
		{
			Form = new Logicard(Name);
			Modal(() => Form.Show());
			return this;
		}

		/// <summary>Opens the project and passes the title and the intro with two keys.</summary>
		public Table Start()
		{
			Open();
			Key(Keys.A);
			Key(Keys.A);
			return this;
		}

		public void Key(Keys k)
		{
			Call("Mravenci_KeyDown", Form, new KeyEventArgs(k));
		}

		/// <summary>A click on card slot 0 to 7, as the mouse raises Click and then MouseUp.</summary>
		public void Click(int slot, MouseButtons button)
		{
			object card = Get("card" + (slot + 1));
			Call("card_Click", card, EventArgs.Empty);
			Call("card_MouseUp", card, new MouseEventArgs(button, 1, 0, 0, 0));
		}

		public object Get(string field)
		{
			return typeof(Logicard).GetField(field, All).GetValue(Form);
		}

		public void Set(string field, object value)
		{
			typeof(Logicard).GetField(field, All).SetValue(Form, value);
		}

		public object Call(string method, params object[] args)
		{
			return typeof(Logicard).GetMethods(All).First(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(Form, args);
		}

		public Logicard.Player P(int i)
		{
			return (Logicard.Player)((ArrayList)Get("p"))[i];
		}

		/// <summary>Gives player i a hand of eight cards; the last id fills the rest.</summary>
		public void Hand(int i, params string[] ids)
		{
			for (int c = 0; c < P(i).cards.Length; c++)
				P(i).cards[c] = ids[Math.Min(c, ids.Length - 1)];
		}

		/// <summary>The text at an XPath in the project's XML as saved, or null.</summary>
		public string Saved(string path)
		{
			XmlDocument d = new XmlDocument();
			d.Load(Xml);
			XmlNode n = d.SelectSingleNode(path);
			return n == null ? null : n.InnerText;
		}

		/// <summary>Runs an action and closes each message box it opens; gives the last box's texts.</summary>
		public static string Modal(Action action)
		{
			string text = null;
			Timer t = new Timer();
			t.Interval = 100;
			t.Tick += delegate
			{
				foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray())
				{
					text = string.Join("\n", box.GetType().GetFields(All).Where(f => f.FieldType == typeof(string)).Select(f => f.GetValue(box)));
					box.Close();
				}
			};
			t.Start();
			action();
			t.Dispose();
			return text;
		}

		public void Dispose()
		{
			if (Form != null)
				Form.Dispose();
		}
	}
}
