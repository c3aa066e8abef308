/*
 * Drives each player-facing job of the main game scene through SceneTest's Load, Swipe and Press
 * helpers and checks what the scene shows, saves and logs. Each test starts from a fresh Load,
 * which clears PlayerPrefs and runs the scene for one second, so no state carries over between
 * tests. Reset, next, home and sound tests follow the scene across a reload by reading
 * MainGameScene.Current again.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test a job. EasyA2 is cleared by Down, Right, Right, Right, Up, Left, Left, Left.
/// </summary>
public class JobTests : SceneTest
{
    /// <summary>
    /// The shown number counts levels across groups of 25, so EasyB3 is 25 + 3 = 28. EasyA1 shows
    /// an empty number.
    /// </summary>
    [Theory]
    [InlineData("EasyA", 1, "", 6)]
    [InlineData("EasyB", 3, "28", 8)]
    [InlineData("ManiaB", 25, "150", 16)]
    public void LoadsTheStageWithItsNumberAndFadesIn(string difficulty, int level, string number, int tiles)
    {
        // Load has already run one second, so the fade-in must be over by now. The last two
        // asserts check that the panel is hidden and fully transparent.
        MainGameScene scene = Load(difficulty, level);

        Assert.Equal(number, scene.stageLevelText.text);
        Assert.Equal(tiles, Standing(scene));
        Assert.Equal("Start", scene.PlayerBlock().blockType);
        Assert.False(scene.fadePanel.activeSelf);
        Assert.Equal(0f, scene.fadePanel.GetComponent<Image>().color.a);
    }

    /// <summary>
    /// Free play on EasyA2; on EasyA1 the tutorial's steps Down, Down, Left, then free moves.
    /// </summary>
    [Theory]
    [InlineData(2, "DRRRULLL")]
    [InlineData(1, "DDLUUR")]
    public void SwipesClearTheStage(int level, string moves)
    {
        MainGameScene scene = Load("EasyA", level);

        Swipe(moves);

        Assert.True(scene.clearScreen.activeSelf);
        // The clear is saved under "Clear_" followed by the difficulty and level, so EasyA2 saves
        // "Clear_EasyA2".
        Assert.Equal("Clear", PlayerPrefs.GetString("Clear_EasyA" + level, ""));
    }

    [Fact]
    public void ArrowButtonsMoveOneTile()
    {
        MainGameScene scene = Load("EasyA", 2);

        // Select is lazy, so ToArray is what presses the buttons, in order, recording the player's
        // tile after each press.
        string[] tiles = new[] { "down", "right", "right", "up", "left" }.Select(b =>
        {
            scene.Press(b);
            return PlayerTile(scene);
        }).ToArray();

        // Tiles are named by type_x_y. From S_1_2: down goes to B_1_1, right to A_2_1, right to
        // B_3_1, up to B_3_2, and left to A_2_2.
        Assert.Equal(new[] { "BlockB_1_1", "BlockA_2_1", "BlockB_3_1", "BlockB_3_2", "BlockA_2_2" }, tiles);
    }

    [Fact]
    public void HintShowsEveryHintNumberOnceOrTheFailedText()
    {
        MainGameScene scene = Load("EasyA", 2);
        scene.Press("hint");
        // A second press adds no hints and no second rewarded ad.
        scene.Press("hint");

        Assert.Equal(8, HintsShown(scene));
        Assert.Equal("hint used", scene.hintButtonImage.sprite.name);
        Assert.Equal(1, Count("ad: rewarded ad shown"));

        // With no rewarded ad available, the failed text fades out instead. After 2 seconds it is
        // part-way faded; after 3 it is hidden, and its alpha is back to 1.
        scene = Load("EasyA", 2, noRewardedAd: true);
        scene.Press("hint");
        MainGameScene.Run(2f);
        Assert.True(scene.rewardFailedText.gameObject.activeSelf);
        Assert.InRange(scene.rewardFailedText.color.a, 0.1f, 0.9f);
        MainGameScene.Run(1f);

        Assert.False(scene.rewardFailedText.gameObject.activeSelf);
        Assert.Equal(1f, scene.rewardFailedText.color.a);
        Assert.Equal(0, HintsShown(scene));
    }

    [Fact]
    public void ResetLoadsTheStageAgainWithoutAnimationKeepingTheHint()
    {
        MainGameScene scene = Load("EasyA", 2);
        scene.Press("hint");
        Swipe("DR");

        scene.Press("reset");
        // Two frames let the reload finish. The old scene object is then stale, so Current is read
        // again.
        Engine.Frame();
        Engine.Frame();

        scene = MainGameScene.Current;
        Assert.True(scene.stage.StageSetupComplete());
        // All 8 tiles stand again, while the hint survives the reload.
        Assert.Equal(8, Standing(scene));
        Assert.Equal("BlockS_1_2", PlayerTile(scene));
        Assert.Equal(8, HintsShown(scene));
        Assert.False(scene.fadePanel.activeSelf);
    }

    [Fact]
    public void NextFadesOutToTheNextLevel()
    {
        MainGameScene scene = Load("EasyB", 3);

        scene.Press("next");
        Assert.True(scene.fadePanel.activeSelf);
        MainGameScene.Run(1f);

        Assert.NotSame(scene, MainGameScene.Current);
        // One past EasyB3's 28.
        Assert.Equal("29", MainGameScene.Current.stageLevelText.text);
    }

    [Fact]
    public void HomeFadesOutToTheGroupsStageSelect()
    {
        MainGameScene scene = Load("HardA", 7);

        scene.Press("home");

        // Run reports false, and the scene name the home button asked for is recorded: the
        // difficulty followed by StageSelect.
        Assert.False(MainGameScene.Run(1f));
        Assert.Equal("HardAStageSelect", Engine.missingScene);
    }

    [Fact]
    public void SoundButtonMutesSavesAndAppliesOnTheNextScene()
    {
        MainGameScene scene = Load("EasyA", 2);

        scene.Press("sound");
        Assert.True(scene.music.mute);
        Assert.Equal("silence", scene.soundButtonImage.sprite.name);
        // Mute is saved as Sound = 0, and 1 is the default when the key is absent.
        Assert.Equal(0, PlayerPrefs.GetInt("Sound", 1));

        scene.Press("reset");
        // The reloaded scene reads the saved setting, so it starts muted.
        MainGameScene.Run(1f);
        scene = MainGameScene.Current;
        Assert.True(scene.music.mute);
        Assert.Equal("silence", scene.soundButtonImage.sprite.name);

        // Only the first press, made while sound was on, plays the button sound.
        scene.Press("sound");
        Assert.Equal(1, Count("sound: button sound"));
        Assert.False(scene.music.mute);
        Assert.Equal("sound", scene.soundButtonImage.sprite.name);
    }
}
