/*
 * Runs the MainGame scene from the console. Optional difficulty and level go into PlayerPrefs,
 * then the scene is registered and loaded, and commands are read one per line. Each valid swipe,
 * button name or wait is followed by a second of frames through MainGameScene.Run, or longer after
 * a scene change, and then a printout of tiles, overlays and button images.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: does the engine's part for the MainGame scene and takes typed commands, one a line.
/// Arguments: [Difficulty Level] [--no-ad]
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        MainGameScene.noRewardedAd = args.Contains("--no-ad");
        string[] stage = args.Where(a => a != "--no-ad").ToArray();
        if (stage.Length == 2)
        {
            // As the stage-select scene saves the stage before it loads MainGame.
            PlayerPrefs.SetString("Difficulty", stage[0]);
            PlayerPrefs.SetInt("Level", int.Parse(stage[1]));
        }
        MainGameScene.Register();
        SceneManager.LoadScene("MainGame");

        // Starting with wait means the first pass reads no input: its frames build the scene,
        // which is printed before any command. Console.ReadLine gives null at end of input, which
        // ends the loop.
        for (string line = "wait"; line != null; line = Console.ReadLine())
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 3 && words[0] == "swipe")
            {
                MainGameScene.Swipe(float.Parse(words[1]), float.Parse(words[2]));
            }
            else if (words.Length != 1 || words[0] != "wait" && !MainGameScene.Current.Press(words[0]))
            {
                Console.WriteLine("commands: swipe DX DY, right, left, up, down, hint, reset, next, home, sound, wait");
                continue;
            }
            // False once a scene that nothing registered is asked for, which ends the program.
            if (!MainGameScene.Run(1f))
            {
                return;
            }
            Print(MainGameScene.Current);
        }
    }

    private static void Print(MainGameScene scene)
    {
        Block player = scene.PlayerBlock();
        Console.WriteLine("stage " + scene.stageLevelText.text);
        // The start tile is listed even while see-through; PlayerBlock matches only active tiles,
        // so the player standing on it gets no star.
        Console.WriteLine("tiles: " + string.Join(" ", scene.Blocks().Where(b => b.active || b.blockType == "Start").Select(b =>
            (b == player ? "*" : "") + b.gameObject.name + (b.active ? "" : " (see-through)") + (MainGameScene.ShownHint(b) is string hint ? " [" + hint + "]" : ""))));
        Console.WriteLine("clear screen: " + Shows(scene.clearScreen) + ", fade panel: " + Shows(scene.fadePanel)
            + ", failed text: " + Shows(scene.rewardFailedText.gameObject));
        Console.WriteLine("hint button: " + scene.hintButtonImage.sprite.name + ", sound button: " + scene.soundButtonImage.sprite.name
            + ", music: " + (scene.music.mute ? "muted" : "on"));
    }

    private static string Shows(GameObject shown)
    {
        return shown.activeSelf ? "shows" : "hidden";
    }
}
