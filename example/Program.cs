using System;

// Starts the game (the solo park) and runs the commands read from standard input, one a line,
// until "quit" or the end of the input; prints what each command printed. After "restart" the
// commands go to the new start (Host.Current).
public static class Program {
	public static int Main(string[] args) {
		Console.Write(Host.Start().StartOutput);
		string line;
		while (!Host.Current.QuitRequested && (line = Console.ReadLine()) != null) {
			Console.Write(Host.Current.Do(line));
		}
		Host.Current.Stop();
		return 0;
	}
}
