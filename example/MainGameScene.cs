using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The MainGame scene as Unity loads it from the scene file: its objects, their components and every
/// field that the scripts are handed, and the scene's buttons. Nothing of the game's logic is here.
/// </summary>
public class MainGameScene
{
    public static MainGameScene Current;

    // Set by the host: the rewarded ad of the scenes built from now on has no ad to show.
    public static bool noRewardedAd;

    public readonly GameManager game;
    public readonly StageManager stage;
    public readonly SoundManager sound;
    public readonly SoundButton soundButton;
    public readonly Text stageLevelText;
    public readonly Text rewardFailedText;
    public readonly GameObject clearScreen;
    public readonly GameObject fadePanel;
    public readonly Image hintButtonImage;
    public readonly Image soundButtonImage;
    public readonly AudioSource music;

    public static void Register()
    {
        Engine.scenes["MainGame"] = () => Current = new MainGameScene();
    }

    private MainGameScene()
    {
        // Prefabs are assets, not part of the running scene.
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);

        stage = new GameObject("Stage").AddComponent<StageManager>();
        stage.block_a = Tile(prefabs, "block_a", "a", true);
        stage.block_b = Tile(prefabs, "block_b", "b", true);
        stage.block_c = Tile(prefabs, "block_c", "c", true);
        stage.block_S = Tile(prefabs, "block_S", "Start", true);
        stage.block_Empty = Tile(prefabs, "block_Empty", "Empty", false);
        stage.player = Child(prefabs, "player");

        game = new GameObject("GameManager").AddComponent<GameManager>();
        game.Stage = stage;
        game.stageLevelText = stageLevelText = new GameObject("StageLevelText").AddComponent<Text>();
        clearScreen = new GameObject("ClearImage");
        clearScreen.SetActive(false);
        game.clearImage = clearScreen.AddComponent<ClearManager>();
        game.nextStageButton = Child(clearScreen, "NextStageButton");
        fadePanel = game.FadeInPanel = new GameObject("FadeInPanel");
        fadePanel.AddComponent<Image>();
        fadePanel.SetActive(false);
        game.rewardFailedText = rewardFailedText = new GameObject("RewardFailedText").AddComponent<Text>();
        rewardFailedText.gameObject.SetActive(false);

        HintButton hintButton = new GameObject("HintButton").AddComponent<HintButton>();
        hintButtonImage = hintButton.gameObject.AddComponent<Image>();
        hintButtonImage.sprite = Set(hintButton, "hintImage", new Sprite { name = "hint" });
        Set(hintButton, "unHintImage", new Sprite { name = "hint used" });
        Set(game, "hintButton", hintButton);
        Set(game, "adMob", new GameObject("AdMobInterstitial").AddComponent<AdMobInterstitial>());

        Animator tutorial = new GameObject("Tutorial").AddComponent<Animator>();
        tutorial.state = "Tutorial2";
        tutorial.transitions["NextTutorial3"] = "Tutorial3";
        tutorial.transitions["NextTutorial4"] = "Tutorial4";
        tutorial.transitions["NextTutorialEnd"] = "TutorialEnd";
        Set(game, "tutorial", tutorial);

        GameObject adMobReward = new GameObject("AdMobReward") { tag = "AdMobReward" };
        adMobReward.AddComponent<AdMobReward>().hasAd = !noRewardedAd;

        sound = new GameObject("SoundManager").AddComponent<SoundManager>();
        music = Set(sound, "musicAudio", Child(sound.gameObject, "music").AddComponent<AudioSource>());
        Set(sound, "buton1Sound", Child(sound.gameObject, "button sound").AddComponent<AudioSource>());
        soundButton = new GameObject("SoundButton").AddComponent<SoundButton>();
        soundButtonImage = soundButton.gameObject.AddComponent<Image>();
        soundButtonImage.sprite = Set(soundButton, "soundImage", new Sprite { name = "sound" });
        Set(soundButton, "silenceImage", new Sprite { name = "silence" });
    }

    private static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    private static GameObject Tile(GameObject prefabs, string name, string blockType, bool active)
    {
        Block block = Child(prefabs, name).AddComponent<Block>();
        block.blockType = blockType;
        block.active = active;
        Text hintText = Child(block.gameObject, "HintText").AddComponent<Text>();
        hintText.gameObject.SetActive(false);
        Set(block, "hintText", hintText);
        return block.gameObject;
    }

    // Unity's loader sets [SerializeField] private fields too.
    private static T Set<T>(object target, string field, T value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        return value;
    }

    /// <summary>
    /// The scene's buttons by the names that the program takes. Each also plays the button sound.
    /// </summary>
    public bool Press(string button)
    {
        var buttons = new Dictionary<string, System.Action>
        {
            ["right"] = game.Right_Button,
            ["left"] = game.Left_Button,
            ["up"] = game.Up_Button,
            ["down"] = game.Down_Button,
            ["hint"] = game.Hint_Button,
            ["reset"] = game.Reset_Button,
            ["next"] = game.NextStage_Button,
            ["home"] = game.Home_Button,
            ["sound"] = SoundButton_Click,
        };
        if (!buttons.ContainsKey(button))
        {
            return false;
        }
        sound.PlayButon1Sound();
        buttons[button]();
        return true;
    }

    private void SoundButton_Click()
    {
        if (sound.MusicSound())
        {
            sound.SetMuteSilence();
            soundButton.SetSilenceImage();
        }
        else
        {
            sound.SetMuteSound();
            soundButton.SetSoundImage();
        }
    }

    /// <summary>
    /// The stage's tiles, in the order that StageManager made them.
    /// </summary>
    public IEnumerable<Block> Blocks()
    {
        return stage.transform.Cast<Transform>().Select(t => t.GetComponent<Block>()).Where(b => b != null);
    }

    public Block PlayerBlock()
    {
        Vector3 player = stage.player.transform.position;
        return Blocks().FirstOrDefault(b => b.active && b.transform.position.x == player.x && b.transform.position.y == player.y);
    }

    /// <summary>
    /// The hint number that the tile shows, or null.
    /// </summary>
    public static string ShownHint(Block block)
    {
        Text hintText = block.transform.Cast<Transform>().Select(t => t.GetComponent<Text>()).Single();
        return hintText.gameObject.activeSelf ? hintText.text : null;
    }

    /// <summary>
    /// Mouse0 down on one frame, and up dx, dy pixels away on the next.
    /// </summary>
    public static void Swipe(float dx, float dy)
    {
        Input.mousePosition = new Vector3(500f, 500f, 0f);
        Input.mouse0Down = true;
        Engine.Frame();
        Input.mousePosition = new Vector3(500f + dx, 500f + dy, 0f);
        Input.mouse0Up = true;
        Engine.Frame();
    }

    /// <summary>
    /// Runs the frames of that many seconds, and two seconds from a scene load on. False as soon as a
    /// scene that this code does not hold is asked for.
    /// </summary>
    public static bool Run(float seconds)
    {
        MainGameScene scene = Current;
        for (int frames = (int)(seconds * 60); frames > 0; frames--)
        {
            Engine.Frame();
            if (Engine.missingScene != null)
            {
                return false;
            }
            if (Current != scene)
            {
                scene = Current;
                frames = 2 * 60;
            }
        }
        return true;
    }
}
