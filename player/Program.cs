using System;
using System.IO;

/// <summary>
/// The start: loads Title (with --test-ui: the debug screen TestUI), then runs frames and reads the
/// player's commands from standard input.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		Host host = new Host();
		bool testUI = Array.IndexOf(args, "--test-ui") >= 0;
		if (testUI)
			host.StartTestUI();
		else
			host.Start("Title");
		Console.WriteLine((testUI ? "TestUI" : "Title") + " loaded. Commands: wait <s>, tap <name>, drag <from> <to>, click <name>, type <name> <text>, key escape, background <s>, screen, quit");
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0)
				continue;
			if (line == "quit")
				break;
			try
			{
				Console.Write(host.Command(line));
			}
			catch (Exception e)
			{
				Console.WriteLine("! " + e.Message);
			}
			if (host.QuitRequested)
				break;
		}
		return 0;
	}
}
