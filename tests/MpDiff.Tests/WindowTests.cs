/*
 * Drives the DiffMain window through its menus, in a separate process for each test, and reports
 * PASS or the failure on the console. Each Fact calls Steps, which runs this assembly with the
 * name of a step method. Main arms a one-shot UI timer and starts the window through
 * DiffMain.Main. When the timer ticks, Main invokes that private step method on the open window
 * and then closes the window so the result can be printed. Dialogs are answered by timers armed
 * before the menu click, because a click that opens a modal dialog does not return until the
 * dialog closes.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace MpDiff.Tests
{
	/// <summary>
	/// The window's jobs. Each test runs its steps in a process of its own, MpDiff.Tests.exe, which
	/// starts the window through DiffMain.Main as the program does; there the window finds mommp.xsd
	/// beside its executable, as it does for a user.
	/// </summary>
	public class WindowTests
	{
		[Fact]
		public void Compare_shows_the_summary_counts_and_the_tree()
		{
			Steps("CompareSteps");
		}

		[Fact]
		public void Selecting_a_node_shows_its_rows_with_its_style_and_coloured_states()
		{
			Steps("SelectSteps");
		}

		[Fact]
		public void Clicking_a_state_cell_shows_its_description()
		{
			Steps("DescriptionSteps");
		}

		[Fact]
		public void Save_and_Save_As_write_a_result_that_Open_reads_back()
		{
			Steps("SaveAndOpenSteps");
		}

		[Fact]
		public void Lock_ticks_are_exported_and_imported()
		{
			Steps("LockSteps");
		}

		[Fact]
		public void Exit_closes_the_window()
		{
			Steps("ExitSteps");
		}

		static void Steps(string name)
		{
			// Runs this test assembly as a program, with the step name as its only argument, and
			// collects its console output.
			string output = ConsoleTests.Run(ConsoleTests.Here, "MpDiff.Tests.exe", name);
			// The whole output serves as the failure message, so a failed step's exception text
			// appears in the test result.
			Assert.True(output.EndsWith("PASS" + Environment.NewLine), output);
		}

		/// <summary>
		/// Starts the window as DiffMain.Main does and, once it shows, runs the named steps on it.
		/// </summary>
		public static int Main(string[] args)
		{
			MethodInfo steps = typeof(WindowTests).GetMethod(args[0], BindingFlags.NonPublic | BindingFlags.Static);
			Exception failure = null;
			// A Windows Forms timer ticks on the UI thread, so it fires only once DiffMain.Main
			// has the message loop running.
			Timer start = new Timer();
			start.Interval = 200;
			start.Tick += delegate
			{
				// The timer is stopped first because modal dialogs and DoEvents during the steps
				// pump messages, which would otherwise let it tick again.
				start.Stop();
				DiffMain window = (DiffMain)Application.OpenForms[0];
				try
				{
					steps.Invoke(null, new object[] { window });
				}
				catch (TargetInvocationException e)
				{
					// Reflection wraps whatever the step throws, and the inner exception is the
					// assertion failure itself.
					failure = e.InnerException;
				}
				// ExitSteps has already closed the window; any other step leaves it open, so Exit
				// is clicked to let DiffMain.Main return.
				if (!window.IsDisposed)
				{
					Click(window, "Exit");
				}
			};
			start.Start();
			DiffMain.Main(args);
			Console.WriteLine(failure == null ? "PASS" : failure.ToString());
			return failure == null ? 0 : 1;
		}

		static void CompareSteps(DiffMain window)
		{
			string invalid = Path.Combine(ConsoleTests.NewFolder(), "invalid.xml");
			// Adding an unknown Bogus element after each Description end tag breaks the schema
			// while keeping the XML well formed.
			File.WriteAllText(invalid, File.ReadAllText(ConsoleTests.Source).Replace("</Description>", "</Description><Bogus>x</Bogus>"));
			// Armed before the click, because the error box blocks the click until the box is
			// closed.
			DismissMessage();
			Answer(invalid, ConsoleTests.Target);
			Click(window, "Compare Management Packs...");
			Assert.StartsWith("The supplied Source XML file: " + invalid + ", is not a valid MP XML file.\r\nXML SCHEMA VIOLATIONS:\r\n", message);
			Assert.Contains("'Bogus'", message);
			Assert.Equal("", Find<Label>(window, "lblValAdded").Text);

			Compare(window);

			// The sample packs give 1 added, 2 deleted, 16 changed and 2 unchanged items, 21 in
			// all.
			Assert.Equal("1", Find<Label>(window, "lblValAdded").Text);
			Assert.Equal("2", Find<Label>(window, "lblValDeleted").Text);
			Assert.Equal("16", Find<Label>(window, "lblValChanged").Text);
			Assert.Equal("2", Find<Label>(window, "lblValUnchanged").Text);
			TreeNode results = Find<TreeView>(window, "selectorTree").Nodes[0];
			Assert.Equal("Summary: Added Deleted Unchanged Changed", Names(results.Nodes[0]));
			Assert.StartsWith("Details: All ", Names(results.Nodes[1]));
			// Details holds All plus one node per set, 17 nodes here, matching the 16 sets in a
			// saved result.
			Assert.Equal(17, results.Nodes[1].Nodes.Count);
		}

		static void SelectSteps(DiffMain window)
		{
			Compare(window);
			DataGrid grid = Select(window, "Details", "All");

			DataView rows = (DataView)grid.DataSource;
			// All lists every item, so 1 + 2 + 16 + 2 gives 21 rows.
			Assert.Equal(21, rows.Count);
			Assert.Equal("All", rows.Table.TableName);
			Assert.IsType<DataGridDiffStatusColumn>(grid.TableStyles["All"].GridColumnStyles[4]);
			int admin = Row(grid, "{op-admin}");
			Rectangle changed = grid.GetCellBounds(admin, 4);
			Rectangle added = grid.GetCellBounds(Row(grid, "{pr-mem}"), 4);
			// The grid is painted to a bitmap and sampled 3 pixels in from each state cell's
			// bottom-right corner, where the cell background shows pale yellow for changed and
			// pale green for added.
			Bitmap picture = new Bitmap(grid.Width, grid.Height);
			grid.DrawToBitmap(picture, new Rectangle(0, 0, grid.Width, grid.Height));
			Assert.Equal(Color.FromArgb(255, 255, 192), picture.GetPixel(changed.Right - 3, changed.Bottom - 3));
			Assert.Equal(Color.FromArgb(192, 255, 192), picture.GetPixel(added.Right - 3, added.Bottom - 3));

			Select(window, "Details", "Operators");
			Assert.Equal(2, ((DataView)grid.DataSource).Count);
			Assert.Equal("Operators", grid.TableStyles["Operators"].MappingName);
		}

		static void DescriptionSteps(DiffMain window)
		{
			Compare(window);
			DataGrid grid = Select(window, "Details", "All");
			TextBox description = Find<TextBox>(window, "txtDesc");

			ClickCell(grid, Row(grid, "{op-admin}"), 4);
			Assert.Equal("EmailAddress has changed from \"admin@example.com\" to \"ops@example.com\"\r\n", description.Text);
			// Column 6 of the same row shows the placeholder "No description" instead of
			// description text.
			ClickCell(grid, Row(grid, "{op-admin}"), 6);
			Assert.Equal("No description", description.Text);
		}

		static void SaveAndOpenSteps(DiffMain window)
		{
			Compare(window);
			string saved = Path.Combine(ConsoleTests.NewFolder(), "result.xml");
			Answer(saved);
			Click(window, "Save As...");
			Assert.Equal("MpDiff", Load(saved).DocumentElement.Name);
			File.Delete(saved);
			// The cast makes params receive one null entry, which cancels the compare dialog; a
			// bare null would pass a null array instead.
			Answer((string)null);
			Click(window, "Compare Management Packs...");
			// With the compare cancelled, Save writes the earlier result back to the path chosen
			// through Save As, without opening a dialog.
			Click(window, "Save");
			Assert.Equal(16, Load(saved).SelectNodes("/MpDiff/set").Count);
			// The missing folder makes the save fail, and the window reports the failure in a
			// message box.
			string unwritable = Path.Combine(ConsoleTests.NewFolder(), "missing", "result.xml");
			DismissMessage();
			Answer(unwritable);
			Click(window, "Save As...");
			Assert.StartsWith("The diff results could not be saved to " + unwritable + ": ", message);

			DiffMain reopened = new DiffMain();
			reopened.Show();
			Answer(saved);
			Click(reopened, "Open...");
			foreach (string label in new string[] { "lblValAdded", "lblValDeleted", "lblValChanged", "lblValUnchanged" })
			{
				Assert.Equal(Find<Label>(window, label).Text, Find<Label>(reopened, label).Text);
			}
			Assert.Equal(21, ((DataView)Select(reopened, "Details", "All").DataSource).Count);
			reopened.Close();
		}

		static void LockSteps(DiffMain window)
		{
			Compare(window);
			DataGrid grid = Select(window, "Details", "All");
			int admin = Row(grid, "{op-admin}");
			// Columns 3 and 9 are lock ticks, exported as the first and last of func, info, org
			// and dep.
			grid[admin, 3] = true;
			grid[admin, 9] = true;

			string lockFile = Path.Combine(ConsoleTests.NewFolder(), "locks.xml");
			Answer(lockFile);
			Click(window, "Export Lockfile...");
			XmlNode exported = Load(lockFile).SelectSingleNode("/locks/lockItem[@ID='{op-admin}']");
			Assert.Equal("True|False|False|True", exported["func"].InnerText + "|" + exported["info"].InnerText + "|" + exported["org"].InnerText + "|" + exported["dep"].InnerText);
			Assert.Equal(21, Load(lockFile).SelectNodes("/locks/lockItem").Count);

			grid[admin, 3] = false;
			grid[admin, 9] = false;
			Answer(lockFile);
			// Importing restores the cleared ticks and leaves column 5 unticked.
			Click(window, "Import Lockfile...");
			Assert.Equal(true, grid[admin, 3]);
			Assert.Equal(true, grid[admin, 9]);
			Assert.Equal(false, grid[admin, 5]);

			// With the summary shown, a second compare renames no table through the tree.
			TreeView tree = Find<TreeView>(window, "selectorTree");
			tree.SelectedNode = tree.Nodes[0].Nodes[0];
			Compare(window);
			File.Delete(lockFile);
			Answer(lockFile);
			Click(window, "Export Lockfile...");
			Assert.Equal(21, Load(lockFile).SelectNodes("/locks/lockItem").Count);
		}

		static void ExitSteps(DiffMain window)
		{
			Click(window, "Exit");
			Assert.True(window.IsDisposed);
		}

		static void Compare(DiffMain window)
		{
			Answer(ConsoleTests.Source, ConsoleTests.Target);
			Click(window, "Compare Management Packs...");
		}

		/// <summary>
		/// Answers the next file dialogs with these files, as a user types a name and presses the
		/// dialog's button; a null name cancels the dialog.
		/// </summary>
		static void Answer(params string[] files)
		{
			// Names are used in order, one per dialog found; the timer keeps polling while a modal
			// dialog runs its own loop, and disposes itself once the queue is empty.
			Queue names = new Queue(files);
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				// The forms are copied to a list first, because clicking a dialog's button closes
				// it and would change OpenForms during the loop.
				foreach (Form dialog in new ArrayList(Application.OpenForms))
				{
					// A form with an accept button is treated as a file dialog, and its active
					// control receives the typed name.
					if (dialog.AcceptButton != null && names.Count > 0)
					{
						string name = (string)names.Dequeue();
						if (name == null)
						{
							dialog.CancelButton.PerformClick();
							continue;
						}
						dialog.ActiveControl.Text = name;
						dialog.AcceptButton.PerformClick();
					}
				}
				if (names.Count == 0)
				{
					timer.Dispose();
				}
			};
			timer.Start();
		}

		static string message;

		/// <summary>
		/// Closes the next message box, as a user presses its button, and keeps its text in message;
		/// Mono's message box holds its text in a field of its own.
		/// </summary>
		static void DismissMessage()
		{
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				foreach (Form box in new ArrayList(Application.OpenForms))
				{
					FieldInfo text = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
					if (text != null)
					{
						message = (string)text.GetValue(box);
						box.Close();
						timer.Dispose();
					}
				}
			};
			timer.Start();
		}

		static void Click(DiffMain window, string text)
		{
			// Searches each top-level menu's direct items and clicks the first one whose text
			// matches; PerformClick runs the handler before it returns.
			foreach (MenuItem menu in window.Menu.MenuItems)
			{
				foreach (MenuItem item in menu.MenuItems)
				{
					if (item.Text == text)
					{
						item.PerformClick();
						return;
					}
				}
			}
			throw new ArgumentException("No menu item " + text);
		}

		static DataGrid Select(DiffMain window, string parent, string node)
		{
			TreeView tree = Find<TreeView>(window, "selectorTree");
			foreach (TreeNode child in tree.Nodes[0].Nodes)
			{
				foreach (TreeNode leaf in child.Nodes)
				{
					// The last matching leaf under the root's children is selected, and if no leaf
					// matches, the assertion below fails.
					if (child.Text == parent && leaf.Text == node)
					{
						tree.SelectedNode = leaf;
					}
				}
			}
			Assert.Equal(node, tree.SelectedNode.Text);
			// Lets the window handle the messages pending from the selection before the grid is
			// read.
			Application.DoEvents();
			return Find<DataGrid>(window, "gridResults");
		}

		static void ClickCell(DataGrid grid, int row, int column)
		{
			Rectangle cell = grid.GetCellBounds(row, column);
			MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, cell.X + cell.Width / 2, cell.Y + cell.Height / 2, 0);
			// OnMouseUp is protected, so it is invoked through reflection, and the call reaches
			// the grid's own handling as a left click at the cell's centre.
			typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { click });
		}

		static int Row(DataGrid grid, string id)
		{
			DataView rows = (DataView)grid.DataSource;
			for (int i = 0; i < rows.Count; i++)
			{
				// Matches on the row's id column, whose values carry braces as written in the
				// packs.
				if ((string)rows[i]["id"] == id)
				{
					return i;
				}
			}
			throw new ArgumentException("No row " + id);
		}

		static T Find<T>(Control window, string name) where T : Control
		{
			return (T)window.Controls.Find(name, true)[0];
		}

		static string Names(TreeNode node)
		{
			string names = node.Text + ":";
			foreach (TreeNode child in node.Nodes)
			{
				names += " " + child.Text;
			}
			return names;
		}

		static XmlDocument Load(string file)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(file);
			return doc;
		}
	}
}
