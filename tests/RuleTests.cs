/*
 * Checks the movement and stage rules that the job tests rely on, tracing swipes tile by tile on
 * small stages. A move changes the player's tile only when the target tile is standing. A tile the
 * player leaves falls unless the move lands on a tile of its own type, and the start tile stays
 * down until it is the last other tile. Results are read through tile names of the form type_x_y.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that the jobs rest on. EasyA2 (start at 1,2):
/// y=1: b a b c
/// y=2: S a b a
/// </summary>
public class RuleTests : SceneTest
{
    [Fact]
    public void ShortSlowAndBlockedMovesChangeNothing()
    {
        MainGameScene scene = Load("EasyA", 2);

        // A 42-pixel swipe is shorter than the 100 that Swipe uses. The press that follows is held
        // for 1.75 seconds before release, so it is a slow swipe.
        MainGameScene.Swipe(42f, 42f);
        Input.mouse0Down = true;
        MainGameScene.Run(1.75f);
        Input.mousePosition = new Vector3(600f, 600f, 0f);
        Input.mouse0Up = true;
        Engine.Frame();
        Swipe("L");
        // "L" from start (1,2) aims at x = 0, where there is no tile.
        Assert.Equal("BlockS_1_2", PlayerTile(scene));

        // D to B_1_1, R to A_2_1, then L is blocked because B_1_1 fell. Of the 8 tiles, start and
        // B_1_1 are down, leaving 6.
        Swipe("DRL");
        Assert.Equal("BlockA_2_1", PlayerTile(scene));
        Assert.Equal(6, Standing(scene));

        // A stage with no empty border: a move off the grid is ignored.
        string edge = Path.Combine(AppContext.BaseDirectory, "Resources", "StageData", "EdgeStage");
        Directory.CreateDirectory(edge);
        File.WriteAllText(Path.Combine(edge, "Edge1.txt"), "2\n1\nS,a,\n1\n1,0,\n");
        scene = Load("Edge", 1);
        scene.Press("left");
        Swipe("UDR");
        Assert.Equal("BlockA_1_0", PlayerTile(scene));
        // output captures the console from Load onward, so any exception text written during the
        // edge moves would show here.
        Assert.DoesNotContain("Exception", output.ToString());
    }

    [Fact]
    public void TileLeftForOneOfItsOwnTypeStays()
    {
        MainGameScene scene = Load("EasyA", 2);

        // B_1_1 falls when it is left for A, but A_2_1 stays when it is left for A_2_2.
        Swipe("DRU");

        Assert.Equal("BlockA_2_2", PlayerTile(scene));
        Assert.True(Tile(scene, "BlockA_2_1").active);
        Assert.False(Tile(scene, "BlockB_1_1").active);
    }

    [Fact]
    public void StartTileIsSeeThroughUntilItIsTheLastOtherTile()
    {
        MainGameScene scene = Load("EasyA", 2);
        Block start = Tile(scene, "BlockS_1_2");

        Swipe("DU");
        Assert.False(start.active);
        Assert.Equal("BlockB_1_1", PlayerTile(scene));

        // B_1_1 through A_2_1, B_3_1, C_4_1, A_4_2 and B_3_2 to A_2_2. Every tile left for a
        // different type falls, so only A_2_2 and start remain.
        Swipe("RRRULL");
        Assert.True(start.active);
        Assert.Equal(2, Standing(scene));
        Assert.False(scene.clearScreen.activeSelf);

        Swipe("L");
        Assert.True(scene.clearScreen.activeSelf);
    }

    [Fact]
    public void TutorialTakesOnlyTheCurrentStepsSwipe()
    {
        MainGameScene scene = Load("EasyA", 1);

        // Only the current tutorial step's swipe moves the player: here none of them does, then D
        // alone, then D alone, and finally free play begins.
        Swipe("LUR");
        Assert.Equal("BlockS_2_3", PlayerTile(scene));
        Swipe("DLUR");
        Assert.Equal("BlockA_2_2", PlayerTile(scene));
        Swipe("DUR");
        Assert.Equal("BlockB_2_1", PlayerTile(scene));
        Swipe("L");
        Assert.Equal("BlockA_1_1", PlayerTile(scene));
    }

    [Fact]
    public void NextAfterLevel25GoesToTheNextGroupAndAfterManiaB25Home()
    {
        MainGameScene scene = Load("HardA", 25);
        scene.Press("next");
        MainGameScene.Run(1f);
        // 76 is the first level of the group after HardA25.
        Assert.Equal("76", MainGameScene.Current.stageLevelText.text);
        Assert.Equal(12, Standing(MainGameScene.Current));

        scene = Load("ManiaB", 25);
        scene.Press("next");
        Assert.False(MainGameScene.Run(1f));
        Assert.Equal("Home", Engine.missingScene);
    }

    [Fact]
    public void NextShowsTheInterstitialOnTheFifthTime()
    {
        Load("EasyB", 1);

        // Before each of the first five presses, no interstitial has been logged. After the fifth
        // there is exactly one, and EasyB1 (26) has advanced five levels to 31.
        for (int i = 1; i <= 5; i++)
        {
            Assert.Equal(0, Count("ad: interstitial shown"));
            MainGameScene.Current.Press("next");
            MainGameScene.Run(1f);
        }

        Assert.Equal(1, Count("ad: interstitial shown"));
        Assert.Equal("31", MainGameScene.Current.stageLevelText.text);
    }
}
