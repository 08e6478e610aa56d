// The host program: builds a scene and runs the commands read from standard input (see README).
using System;
using System.Globalization;
using UnityEngine;

public static class Program {
	public static void Main(string[] args) {
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Scenes.RegisterAll();
		Commands.Load(args.Length > 0 ? args[0] : "Menu");
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null) {
			if (line.Trim() == "quit") break;
			Commands.Execute(line);
		}
		if (!Engine.QuitRequested) Engine.Quit();
	}
}
