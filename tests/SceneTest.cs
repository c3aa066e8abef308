using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in is static: one scene at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds the MainGame scene through the example's builder and drives it as the program does.
/// </summary>
public abstract class SceneTest
{
    protected readonly StringWriter output = new StringWriter();

    protected MainGameScene Load(string difficulty, int level, bool noRewardedAd = false)
    {
        Console.SetOut(output);
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetString("Difficulty", difficulty);
        PlayerPrefs.SetInt("Level", level);
        Engine.missingScene = null;
        MainGameScene.noRewardedAd = noRewardedAd;
        MainGameScene.Register();
        SceneManager.LoadScene("MainGame");
        MainGameScene.Run(1f);
        return MainGameScene.Current;
    }

    // Grid moves by swipe: the board is turned, so each one is a diagonal on the screen.
    protected static void Swipe(string moves)
    {
        foreach (char move in moves)
        {
            MainGameScene.Swipe(move == 'D' || move == 'L' ? 100f : -100f, move == 'D' || move == 'R' ? 100f : -100f);
        }
        Engine.Frame();
    }

    protected static string PlayerTile(MainGameScene scene)
    {
        return scene.PlayerBlock().gameObject.name;
    }

    protected static int Standing(MainGameScene scene)
    {
        return scene.Blocks().Count(b => b.active);
    }

    protected static int HintsShown(MainGameScene scene)
    {
        return scene.Blocks().Count(b => MainGameScene.ShownHint(b) != null);
    }

    protected static Block Tile(MainGameScene scene, string name)
    {
        return scene.Blocks().Single(b => b.gameObject.name == name);
    }

    protected int Count(string line)
    {
        return output.ToString().Split('\n').Count(l => l.Trim() == line);
    }
}
