// The phone program: starts the app's launcher activity with an address book, then takes typed
// lines (tap, toggle, menu, back, allow, deny, launch, quit) and prints the screen after each.
using System;
using System.IO;

namespace Phone
{
	static class Program
	{
		static void Main(string[] args)
		{
			var contacts = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "contacts.json");
			var handset = new Handset(contacts);
			Console.Write(handset.Launch());
			Console.WriteLine("lines: " + Handset.Lines);
			string line;
			while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
			{
				if (line.Trim().Length > 0)
					Console.Write(handset.Send(line.Trim()));
			}
		}
	}
}
