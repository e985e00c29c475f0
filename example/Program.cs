// The start: it does the engine's part. It points the data folders at a folder of its own, registers the scenes
// the game loads, loads the hangar's main menu, runs its frames and prints what is shown.
// Arguments: "demo" starts the demo build; one beginning with "/" is a chat line to type; any other is the name of
// a button to click once it is on show (the player waits up to 10 s for it), in turn.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

string folder = Path.Combine(Path.GetTempPath(), "airship-game");
Application.dataPath = Path.Combine(folder, "data");
Application.persistentDataPath = Path.Combine(folder, "persistent");
Directory.CreateDirectory(Application.dataPath);
Directory.CreateDirectory(Application.persistentDataPath);

Scenes.Register(args.Contains("demo"));
SceneManager.LoadScene("build");
Engine.RunFrames(50);
Console.WriteLine(MenuScene.Shown());
foreach (string name in args.Where(a => a != "demo"))
{
	if (name.StartsWith("/"))
	{
		// A chat line: the player opens the chat with its key and clicks into its field (in the hangar's menus the
		// click alone opens it), types the line and presses Enter.
		Console.WriteLine("> type " + name);
		UniversalInput.currentInput.iam.FindAction("chat").Press();
		Engine.RunFrames(1);
		UniversalInput.currentInput.iam.FindAction("chat").Release();
		ChatManager.chatManager.ipf.Click();
		ChatManager.chatManager.ipf.Type(name);
		ChatManager.chatManager.ipf.Submit();
	}
	else
	{
		Button button = null;
		Engine.RunUntil(() => button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == name), 500);
		Console.WriteLine("> click " + name + (button ? "" : ": no such button on show"));
		if (button) button.Click();
	}
	Engine.RunFrames(100);
	Console.WriteLine(MenuScene.Shown());
}

public static class Scenes
{
	// The build indices the code reads: the hangar is 0 (ChatManager's scene 0), the sandbox "battle" 1, the
	// lobby 2 and the match 3 (ChatManager and fuckingKillYourself keep to 2 and 3).
	public static void Register(bool demo = false)
	{
		Engine.RegisterScene(0, "build", () => MenuScene.Build(demo));
		Engine.RegisterScene(1, "battle", MatchScene.Sandbox);
		MatchScene.Register();
	}
}
