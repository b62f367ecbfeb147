/*
 * Reads the products of the "example" database into a table window, first creating and seeding the
 * product table when the server does not find it, then closing the setup connection and giving the
 * same connection object to the window.
 */
using System;
using System.Windows.Forms;
using Alravia.Data.UniversalDataProvider;
using Alravia.Forms;

namespace Alravia.Example
{
	/// <summary>
	/// Shows the products of the "example" database in an AlraviaTableWindow, creating the table
	/// with a few rows the first time. Run it against the server stand-in (see README.md).
	/// </summary>
	public static class Program
	{
		[STAThread]
		public static void Main(string[] args)
		{
			// The first two command-line arguments, when present, replace the default user and
			// password.
			string user = args.Length > 0 ? args[0] : "alravia";
			string password = args.Length > 1 ? args[1] : "secret";
			AlraviaConnection connection = new AlraviaConnection("Server=localhost;User Id=" + user + ";Password=" + password + ";Database=example");
			connection.Open();
			if (connection.State != System.Data.ConnectionState.Open)
			{
				// The program exits without showing the form when the open fails.
				Console.Error.WriteLine(connection.ConnectErrorMessage);
				return;
			}
			// A null result from findFiles means no product table exists, so seeding happens only
			// on the first run.
			if (connection.Server.findFiles("product") == null)
			{
				new AlraviaCommand("CREATE TABLE product (code INTEGER PRIMARY KEY, name CHAR(20), price NUMERIC(8,2))", connection).ExecuteNonQuery();
				new AlraviaCommand("INSERT INTO product VALUES (1, 'Tea', 3.5), (2, 'Coffee', 4.25), (3, 'Cocoa', 2.8)", connection).ExecuteNonQuery();
			}
			connection.Close();

			Form form = new Form();
			form.Text = "Alravia products";
			form.Size = new System.Drawing.Size(760, 320);
			AlraviaTableWindow window = new AlraviaTableWindow();
			window.Dock = DockStyle.Fill;
			window.Connection = connection;
			window.SelectCommand = "SELECT * FROM product";
			window.CaptionText = "Products";
			form.Controls.Add(window);
			// The window is activated in the Load handler, so after the form is created.
			form.Load += delegate { window.Activate(); };
			Application.Run(form);
		}
	}
}
