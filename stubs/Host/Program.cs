// Stand-in for Outlook itself: a small host program doing Outlook's part. It builds an in-memory mailbox with the
// Outlook stand-in, loads the add-in as Outlook does (ribbon, onLoad, Startup), shows an Explorer window with the
// add-in's ribbon tab and context menus, and stands in for the mail server with "Receive..." and "Send...".
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using OutlookStandIn;

namespace OutlookHost
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
			Application.ThreadException += (s, e) => Console.Error.WriteLine("host: " + e.Exception);

			var app = new StandInApplication();
			var alice = app.AddAccount("alice@example.com", "Alice");
			var bob = app.AddAccount("bob@example.org", "Bob");
			alice.RootFolder.AddFolder("Projects").AddFolder("Alpha");
			alice.RootFolder.AddFolder("Newsletters");
			bob.RootFolder.AddFolder("Family");
			app.Receive(alice, "Carol <carol@example.net>", "alice@example.com", "", "Alpha kick-off", "The Alpha project starts on Monday.");
			app.Receive(alice, "news@lists.example.net", "alice@example.com", "", "Weekly newsletter", "This week's news.",
				null, new Dictionary<string, string> { { "List-Id", "<weekly.lists.example.net>" } });
			app.Receive(bob, "Dave <dave@example.org>", "bob@example.org", "alice@example.com", "Family dinner", "Dinner on Sunday?",
				new[] { "menu.pdf" });

			// The explorer is open before the add-in starts, as in Outlook.
			var explorer = app.OpenExplorer(alice.Inbox);
			var addin = new SsAddin.ThisAddIn();
			addin.Initialize(app);
			var ribbon = addin.RequestRibbon();
			string xml = ribbon.GetCustomUI("Microsoft.Outlook.Explorer");
			var form = new ExplorerForm(app, explorer, ribbon, xml);
			addin.RaiseStartup();
			app.RaiseStartup();
			form.FormClosed += (s, e) =>
			{
				explorer.RaiseClose();
				app.RaiseQuit();
				addin.RaiseShutdown();
			};
			Application.Run(form);
		}
	}
}
