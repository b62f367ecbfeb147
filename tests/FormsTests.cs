/*
 * Drives the data-bound Windows Forms controls against a database of their own. Each test instance
 * creates a new database, seeds it with three customers through a short-lived client connection,
 * and then builds a provider connection pointing at it. Show puts a control on the shared form,
 * shows the form and pumps messages so that handles and layout exist before the test touches the
 * control; Dispose disposes the form. CountOnServer reads counts through a separate command, so
 * each write is checked on the server rather than in the control's own rows.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Alravia.Data;
using Alravia.Data.UniversalDataProvider;
using Alravia.Forms;
using Xunit;

namespace Alravia.Tests
{
	[Collection("server")]
	public class FormsTests : IDisposable
	{
		private readonly string database = Seed.NewDatabase();
		private readonly AlraviaConnection connection;
		private readonly Form form = new Form();

		public FormsTests(ServerFixture fx)
		{
			// Seeding goes through the older database object, which is disconnected before the
			// forms use their own connection.
			AlraviaDatabase db = fx.Connect(database);
			Seed.Customers(db);
			db.disconnect();
			connection = new AlraviaConnection("Server=localhost;User Id=" + ServerFixture.User + ";Password=" + ServerFixture.Password + ";Database=" + database);
		}

		public void Dispose()
		{
			form.Dispose();
		}

		private T Show<T>(T control) where T : Control
		{
			form.Controls.Add(control);
			form.Show();
			// DoEvents lets the form process its pending show and layout messages, so sizes and
			// handles are current when the test reads them.
			Application.DoEvents();
			return control;
		}

		private int CountOnServer(string where)
		{
			// The count query is wrapped in parentheses as an expression for EvaluateInt, and
			// where is pasted into it as raw SQL.
			return new AlraviaCommand(connection).EvaluateInt("(SELECT count(*) FROM customer WHERE " + where + ")");
		}

		[Fact]
		public void GridFillsPagesAndWritesRowsBack()
		{
			AlraviaDataGrid grid = Show(new AlraviaDataGrid(connection, "SELECT * FROM customer"));
			grid.Activate();
			Assert.Equal(3, grid.Count);
			Assert.Equal(0, grid.Position);
			// The selected item joins the row's fields with '|', so its first 12 characters hold
			// the custno, name and balance of the first customer.
			Assert.Equal("1|Ann|150.5|", grid.SelectedItem.Substring(0, 12));
			// With three rows, MoveNext goes from 0 straight to 2 and MovePrevious goes back to 0,
			// so these moves are not single-row steps.
			grid.MoveNext();
			Assert.Equal(2, grid.Position);
			grid.MovePrevious();
			Assert.Equal(0, grid.Position);
			grid.MoveLast();
			Assert.Equal(2, grid.Position);
			grid.MoveFirst();
			Assert.Equal(0, grid.Position);

			// Each added row is committed and counted on the server; Eve and Fay take positions 3
			// and 4, so Position 4 selects Fay, whose Delete reaches the server without a Commit.
			grid.Add(new object[] { 5, "Eve", 7.0, new DateTime(2022, 1, 1), false, "" });
			grid.Commit();
			Assert.Equal(1, CountOnServer("name = 'Eve'"));
			grid.Add(new object[] { 6, "Fay", 8.0, new DateTime(2022, 1, 2), false, "" });
			grid.Commit();
			Assert.Equal(1, CountOnServer("name = 'Fay'"));
			grid.Position = 4;
			grid.Delete();
			Assert.Equal(0, CountOnServer("name = 'Fay'"));

			// Cell [1,1] is the name in row 1; the test moves to position 0 before Commit, so the
			// edit must stay pending across the move until Commit writes it.
			grid.Position = 1;
			grid[1, 1] = "Bobby";
			grid.Position = 0;
			grid.Commit();
			Assert.Equal(1, CountOnServer("name = 'Bobby'"));

			grid.Requery();
			grid.Position = 0;
			// After Requery the custno comes back as the double 1.0, not as an integer.
			Assert.Equal(1.0, grid.GetRow()["custno"]);
			grid.Delete();
			Assert.Equal(0, CountOnServer("custno = 1"));

			grid.Requery();
			// Rollback drops the unsaved edit, so row 0, which is Bobby once custno 1 is gone,
			// still reads Bobby after the padding is trimmed.
			grid[0, 1] = "Changed";
			grid.Rollback();
			Assert.Equal("Bobby", ((string) grid.GetRow()["name"]).Trim());
			grid.Deactivate();
			Assert.False(grid.Enabled);
		}

		/// <summary>
		/// Find searches child controls recursively by name, and DoEvents lets the click's effects
		/// settle before the test reads any state.
		/// </summary>
		private static void Click(AlraviaTableWindow window, string button)
		{
			((Button) window.Controls.Find(button, true)[0]).PerformClick();
			Application.DoEvents();
		}

		[Fact]
		public void TableWindowButtonsDriveTheGrid()
		{
			AlraviaTableWindow window = Show(new AlraviaTableWindow());
			window.Connection = connection;
			window.SelectCommand = "SELECT * FROM customer";
			window.Size = new System.Drawing.Size(600, 400);
			Application.DoEvents();
			// After the resize to 600x400, the grid must be 40 pixels shorter than the window.
			Assert.Equal(window.Height - 40, window.Grid.Height);

			window.Activate();
			Assert.True(window.Controls.Find("buttonPanel", true)[0].Visible);
			// Activation shows the button panel and puts the record count, with a leading space,
			// into the info label.
			Assert.Equal(" 3 record(s) selected.", window.Controls.Find("info", true)[0].Text);

			Click(window, "btnLast");
			Assert.Equal(2, window.Position);
			Click(window, "btnFirst");
			Assert.Equal(0, window.Position);
			// With three rows, PgDn reaches position 2 and PgUp returns to 0.
			Click(window, "btnPgDn");
			Assert.Equal(2, window.Position);
			Click(window, "btnPgup");
			Assert.Equal(0, window.Position);

			// Add appends an unsaved row and selects it (count 4, position 3), and Cancel removes
			// it again.
			Click(window, "btnAdd");
			Assert.Equal(4, window.Count);
			Assert.Equal(3, window.Position);
			Click(window, "btnCancel");
			Assert.Equal(3, window.Count);

			// The edit is made at position 0 but OK is clicked at position 1, so OK must write the
			// change after the cursor has left the edited row.
			window.Position = 0;
			window.Grid[0, 1] = "Annette";
			window.Position = 1;
			Click(window, "btnOk");
			Assert.Equal(1, CountOnServer("name = 'Annette'"));
			Click(window, "btnRequery");
			window.Position = 2;
			// After Requery, position 2 holds custno 3, which Delete removes on the server.
			Click(window, "btnDelete");
			Assert.Equal(0, CountOnServer("custno = 3"));

			int clicked = -1, doubleClicked = -1;
			window.ClickCallback = delegate(int i) { clicked = i; };
			window.DblClickCallback = delegate(int i) { doubleClicked = i; };
			window.Position = 1;
			// OnClick and OnDoubleClick are protected on Control, so reflection raises them on the
			// grid; both callbacks must receive the current position, 1.
			System.Reflection.BindingFlags hidden = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
			typeof(Control).GetMethod("OnClick", hidden).Invoke(window.Grid, new object[] { EventArgs.Empty });
			typeof(Control).GetMethod("OnDoubleClick", hidden).Invoke(window.Grid, new object[] { EventArgs.Empty });
			Assert.Equal(1, clicked);
			Assert.Equal(1, doubleClicked);
			window.Deactivate();
			Assert.Equal("", window.Controls.Find("info", true)[0].Text);
		}

		[Fact]
		public void MessageUsesTheStatusPanelWhenOneIsSet()
		{
			// Without a status panel, Message keeps nothing and reads back empty; once a panel is
			// set, Message writes to and reads from that panel's Text.
			AlraviaTableWindow window = new AlraviaTableWindow();
			window.Message = "lost";
			Assert.Equal("", window.Message);
			window.StatusBarPanel = new StatusBarPanel();
			window.Message = "kept";
			Assert.Equal("kept", window.Message);
			Assert.Equal("kept", window.StatusBarPanel.Text);
		}
	}
}
