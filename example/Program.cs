using System;

// Starts the game (the solo park) and runs the commands read from standard input, one a line,
// until "quit" or the end of the input; prints what each command printed.
public static class Program {
	public static int Main(string[] args) {
		Host host = Host.Start();
		Console.Write(host.StartOutput);
		string line;
		while (!host.QuitRequested && (line = Console.ReadLine()) != null) {
			Console.Write(host.Do(line));
		}
		host.Stop();
		return 0;
	}
}
