/*
 * Plays GameScreen from standard input: after register and LoadLevel, one frame runs the level's
 * loader and the screen prints. Each command line then sets pointer, text or key input and steps
 * frames, reprinting the screen until the game quits or input ends. Unknown or empty lines print
 * the command list and step nothing.
 */
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Loads GameScreen and plays it from typed lines, one frame after each, printing the screen.
/// </summary>
public class Program {

	public static void Main(){
		GameScreen.register();
		Application.LoadLevel("GameScreen");
		Engine.frame();
		Console.Write(GameScreen.screen());
		string line;
		while(!Application.hasQuit && (line = Console.ReadLine()) != null){
			string[] words = line.Trim().Split(' ');
			string rest = line.Trim().Substring(words[0].Length).Trim();
			switch(words[0]){
				case "down":
				case "move":
				case "up":
					GameScreen.pointer(number(words[1]), number(words[2]), words[0] != "up");
					break;
				case "tap":
					GameScreen.tap(rest);
					break;
				case "type":
					// A typed backslash-b becomes a backspace character, which the name dialog
					// treats as a deletion.
					Input.inputString = rest.Replace("\\b", "\b");
					Engine.frame();
					break;
				case "key":
					if(rest == "escape")
						Input.keysDown.Add(KeyCode.Escape);
					Engine.frame();
					break;
				case "wait":
					Engine.wait(number(rest));
					break;
				default:
					Console.WriteLine("commands: down X Y, move X Y, up X Y, tap NAME, type TEXT, key escape, wait SECONDS");
					continue;
			}
			if(!Application.hasQuit)
				Console.Write(GameScreen.screen());
		}
	}

	static float number(string text){
		return float.Parse(text, CultureInfo.InvariantCulture);
	}
}
