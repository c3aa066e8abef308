/*
 * Runs one puzzle stage. Start reads the chosen difficulty, level and entry route from PlayerPrefs
 * and asks StageManager to build the stage. Update then drives a small state machine: it waits for
 * the build to finish, turns mouse or touch flicks into grid moves, and marks the stage cleared
 * once one active block is left. EasyA level 1 takes a guided tutorial path whose steps follow an
 * Animator. Buttons move the player, reload the stage, advance to the next stage or fade out to
 * another scene, with PlayerPrefs carrying state across scene loads and an interstitial ad after
 * five next-stage presses.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{

    /// <summary>
    /// Only SettingStage, PlayingGame and ClearGame are handled by Tutorial and Game; once the
    /// state becomes Stay no case matches, so no further flicks are read.
    /// </summary>
    private enum GameState
    {
        SettingStage, //ステージのセッティング
        PlayingGame, //ゲーム中
        ClearGame, //ゲームクリア
        Stay, //素通りする
        Non //何もない
    }

    /// <summary>
    /// Tutorial steps in order; each accepted flick advances one step until TutorialEnd allows free
    /// movement.
    /// </summary>
    private enum TutorialState
    {
        Tutorial1,
        Tutorial2,
        Tutorial3,
        Tutorial4,
        TutorialEnd
    }

    public GameObject nextStageButton;
    public Text stageLevelText;

    public StageManager Stage;

    public ClearManager clearImage;

    public GameObject FadeInPanel;

    [SerializeField] private HintButton hintButton;

    private Vector3 touchStartPos; //Flickの始点
    private Vector3 touchEndPos;

    /// <summary>
    /// Seconds since the last press, advanced every frame FlickEnd runs and compared with flickTime
    /// on release.
    /// </summary>
    private float timer;

    /// <summary>
    /// Together with stageLevel this forms the stage file path, the clear key and the displayed
    /// stage number.
    /// </summary>
    private string stageDifficulty;
    private int stageLevel;

    private int maxHintNum;
    private int showHintNum;
    /// <summary>
    /// Set to 1 once the hint has been unlocked for this stage, else 0; carried through PlayerPrefs
    /// "Hint" across a reset reload.
    /// </summary>
    private int hint;

    private string previousScene;

    private AdMobReward adMobReward;
    [SerializeField] private AdMobInterstitial adMob;

    /// <summary>
    /// Next-stage presses since the last interstitial, kept in PlayerPrefs "ClearCount".
    /// </summary>
    private int clearCount;

    /// <summary>
    /// A release counts as a flick only within 1.7 seconds of the press and at least 60 pixels away
    /// from it.
    /// </summary>
    private float flickTime = 1.7f;
    private float flickMagnitude = 60f;

    [SerializeField] private Animator tutorial;

    private GameState gameState;
    private TutorialState tutorialState;

    public Text rewardFailedText;

    // Use this for initialization
    void Start()
    {
        // vSync is turned off because Unity ignores targetFrameRate while vSync is on.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 60;

        // Takes the first object tagged AdMobReward; the scene must contain one or the index
        // throws.
        GameObject[] admobRewards = GameObject.FindGameObjectsWithTag("AdMobReward");
        adMobReward = admobRewards[0].GetComponent<AdMobReward>();
        clearCount = PlayerPrefs.GetInt("ClearCount", 0);

        previousScene = PlayerPrefs.GetString("PreviousScene", "MainGame");
        stageDifficulty = PlayerPrefs.GetString("Difficulty", "EasyA");
        stageLevel = PlayerPrefs.GetInt("Level", 1);
        // The displayed number counts 25 stages per group: HardA level 3 shows 53, and an
        // unrecognised group leaves "0".
        string stageLevelString = "0";

        if (stageDifficulty == "EasyA")
        {
            stageLevelString = stageLevel.ToString();
        }
        else if (stageDifficulty == "EasyB")
        {
            stageLevelString = (25 + stageLevel).ToString();
        }
        else if (stageDifficulty == "HardA")
        {
            stageLevelString = (50 + stageLevel).ToString();
        }
        else if (stageDifficulty == "HardB")
        {
            stageLevelString = (75 + stageLevel).ToString();
        }
        else if (stageDifficulty == "ManiaA")
        {
            stageLevelString = (100 + stageLevel).ToString();
        }
        else if (stageDifficulty == "ManiaB")
        {
            stageLevelString = (125 + stageLevel).ToString();
        }

        // Only EasyA level 1 yields "1", so the tutorial stage shows no number.
        if (stageLevelString == "1")
        {
            stageLevelText.text = string.Empty;
        }
        else
        {
            stageLevelText.text = stageLevelString;
        }

        // FromAction is read once and put back to Nomal, so only the load right after Reset_Button
        // takes the reset route.
        string fromAction = PlayerPrefs.GetString("FromAction", "Nomal");
        PlayerPrefs.SetString("FromAction", "Nomal");

        if (fromAction == "Nomal")
        {
            // A normal entry fades in, builds the stage with its intro animation and clears any
            // unlocked hint.
            Panel_FadeIn();
            Stage.LoadStage("StageData/" + stageDifficulty + "Stage/" +
                    stageDifficulty + stageLevel, true);
            PlayerPrefs.SetInt("Hint", 0);
        }
        else if (fromAction == "Reset")
        {
            // A reset rebuilds the same stage without animation and re-reveals the hint if it was
            // unlocked; maxHintNum must be fetched before ShowHint because the general assignment
            // below runs after this branch.
            Stage.LoadStage("StageData/" + stageDifficulty + "Stage/" +
                stageDifficulty + stageLevel, false);

            hint = PlayerPrefs.GetInt("Hint", 0);
            if (hint == 1)
            {
                maxHintNum = Stage.GetMaxHintNum();
                ShowHint();
            }
            // ShowHint stored 1, so this returns Hint to 0; Reset_Button writes the live value
            // again before the next reload.
            PlayerPrefs.SetInt("Hint", 0);
        }


        maxHintNum = Stage.GetMaxHintNum();
        gameState = GameState.SettingStage;
        tutorialState = TutorialState.Tutorial2;
    }

    // Update is called once per frame
    void Update()
    {
        // EasyA level 1 is the tutorial stage; every other stage uses the free Game loop.
        if (stageDifficulty == "EasyA" && stageLevel == 1)
        {
            Tutorial();
        }
        else
        {
            Game();
        }
    }

    /// <summary>
    /// Same state flow as Game, but before TutorialEnd a flick moves the player only when it lies
    /// in the quadrant the current step expects and the Animator already shows that step; any other
    /// flick is ignored.
    /// </summary>
    private void Tutorial()
    {
        switch (gameState)
        {
            case GameState.SettingStage:
                //ステージのセットアップが終わっているかどうか
                if (Stage.StageSetupComplete())
                {
                    gameState = GameState.PlayingGame;
                }
                break;
            case GameState.PlayingGame:
                //指を離したら動かせる。
                if (FlickEnd())
                {
                    float aim = GetAim(); //フリック入力の角度を取得
                    bool currentState = false;
                    // Steps run Tutorial2 Down, Tutorial3 Down, Tutorial4 Left, then TutorialEnd
                    // with all four directions; each accepted step fires the trigger for the next
                    // animation.
                    switch (tutorialState)
                    {
                        case TutorialState.TutorialEnd:
                            if (0f <= aim && aim < 90f)
                            {
                                Stage.PlayerMove("Down");
                            }
                            else if (-90f <= aim && aim < 0f)
                            {
                                Stage.PlayerMove("Left");
                            }
                            else if (-180f <= aim && aim < -90f)
                            {
                                Stage.PlayerMove("Up");
                            }
                            else if (90f <= aim && aim <= 180f)
                            {
                                Stage.PlayerMove("Right");
                            }
                            break;
                        case TutorialState.Tutorial4:
                            // Requiring the Animator to be in this step's state on layer 0 keeps
                            // input blocked until the step is actually on screen.
                            currentState = tutorial.GetCurrentAnimatorStateInfo(0).IsName("Tutorial4");
                            if (currentState && -90f <= aim && aim < 0f)
                            {
                                Stage.PlayerMove("Left");
                                tutorialState = TutorialState.TutorialEnd;
                                tutorial.SetTrigger("NextTutorialEnd");
                            }
                            break;
                        case TutorialState.Tutorial3:
                            currentState = tutorial.GetCurrentAnimatorStateInfo(0).IsName("Tutorial3");
                            if (currentState && 0f <= aim && aim < 90f)
                            {
                                Stage.PlayerMove("Down");
                                tutorialState = TutorialState.Tutorial4;
                                tutorial.SetTrigger("NextTutorial4");
                            }
                            break;
                        case TutorialState.Tutorial2:
                            currentState = tutorial.GetCurrentAnimatorStateInfo(0).IsName("Tutorial2");
                            if (currentState && 0f <= aim && aim < 90f)
                            {
                                Stage.PlayerMove("Down");
                                tutorialState = TutorialState.Tutorial3;
                                tutorial.SetTrigger("NextTutorial3");
                            }
                            break;
                    }

                    //上げたブロックの個数が１こだったら実行
                    if (Stage.ActiveBlockNum() == 1)
                    {
                        gameState = GameState.ClearGame;
                    }
                }

                break;
            // Runs for one frame: shows the clear screen, records the stage under a key such as
            // Clear_EasyB7, then switches to Stay so none of this repeats.
            case GameState.ClearGame:
                //クリア画面を表示
                clearImage.Active();
                PlayerPrefs.SetString("Clear_" + stageDifficulty + stageLevel, "Clear");
                gameState = GameState.Stay;
                break;
        }
    }

    private void Game()
    {
        // Hides the tutorial overlay; this is done on every frame that takes this path.
        tutorial.gameObject.SetActive(false);

        switch (gameState)
        {
            case GameState.SettingStage:
                //ステージのセットアップが終わっているかどうか
                if (Stage.StageSetupComplete())
                {
                    gameState = GameState.PlayingGame;
                }
                break;
            case GameState.PlayingGame:
                //指を離したら動かせる。
                if (FlickEnd())
                {
                    float aim = GetAim(); //フリック入力の角度を取得

                    // The quadrant of the flick angle picks the move: a drag of dx 40, dy 30 gives
                    // about 36.9 degrees and moves Down; exactly 90 goes Right and exactly -90
                    // goes Left.
                    if (0f <= aim && aim < 90f)
                    {
                        Stage.PlayerMove("Down");
                        Debug.Log("R_Up");
                    }
                    else if (-90f <= aim && aim < 0f)
                    {
                        Stage.PlayerMove("Left");
                        Debug.Log("R_Down");
                    }
                    else if (-180f <= aim && aim < -90f)
                    {
                        Stage.PlayerMove("Up");
                        Debug.Log("L_Down");
                    }
                    else if (90f <= aim && aim <= 180f)
                    {
                        Stage.PlayerMove("Right");
                        Debug.Log("L_Up");
                    }
                    //上げたブロックの個数が１こだったら実行
                    if (Stage.ActiveBlockNum() == 1)
                    {
                        gameState = GameState.ClearGame;
                    }
                }

                break;
            case GameState.ClearGame:
                //クリア画面を表示
                clearImage.Active();
                PlayerPrefs.SetString("Clear_" + stageDifficulty + stageLevel, "Clear");

                gameState = GameState.Stay;
                break;
        }
    }

    //アニメーション終了後に行う処理
    void SetActiveFalse_FadePanel()
    {
        FadeInPanel.SetActive(false);
    }

    /// <summary>
    /// Call once per frame. A press records the start point and zeroes the timer, and the release
    /// frame returns true only for a long, quick drag. For example, a 100-pixel drag released after
    /// 0.5 seconds counts, while a 40-pixel drag or one held for 2 seconds does not; every other
    /// frame returns false.
    /// </summary>
    private bool FlickEnd()
    {
        var flickEnd = false;

        //左クリックが押されたら
        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            timer = 0;
            touchStartPos = Input.mousePosition;
        }
        //左クリックが離れたら
        else if (Input.GetKeyUp(KeyCode.Mouse0))
        {
            touchEndPos = Input.mousePosition;
            // Only x and y are compared; z is dropped.
            float length = (new Vector2(touchEndPos.x, touchEndPos.y)
                - new Vector2(touchStartPos.x, touchStartPos.y)).magnitude;//フリックの距離
            if (length >= flickMagnitude && timer <= flickTime)
            {
                flickEnd = true;
            }
        }

        // Runs after the release check, so the timer measures time since the last press.
        timer += Time.deltaTime;

        return flickEnd;
    }

    //終点から始点に向けて引く(始点から終点に向かってではありません)
    private float GetAim()
    {
        // Uses the points FlickEnd stored, so it must follow a true FlickEnd; the result is the
        // angle of the press-to-release vector in degrees, counterclockwise from screen right,
        // between -180 and 180.
        float difx = touchEndPos.x - touchStartPos.x;
        float dify = touchEndPos.y - touchStartPos.y;

        //逆正接を求める
        float rad = Mathf.Atan2(dify, difx);

        //ラジアンを角度に変換
        return rad * Mathf.Rad2Deg;
    }

    /// <summary>
    /// Makes the panel fully opaque and shows it. iTween then drives its alpha from 1 to 0 over 0.7
    /// seconds after a 0.2-second delay, calling SetValue_FadePanel on each step and
    /// SetActiveFalse_FadePanel at the end to hide it.
    /// </summary>
    private void Panel_FadeIn()
    {
        float currentColorR = FadeInPanel.GetComponent<Image>().color.r;
        float currentColorG = FadeInPanel.GetComponent<Image>().color.g;
        float currentColorB = FadeInPanel.GetComponent<Image>().color.b;
        FadeInPanel.GetComponent<Image>().color = new Color(currentColorR, currentColorG, currentColorB, 1f);
        FadeInPanel.SetActive(true);
        iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 0.7f, "delay", 0.2f, "onupdate", "SetValue_FadePanel",
            "oncomplete", "SetActiveFalse_FadePanel"));
    }

    /// <summary>
    /// The reverse of Panel_FadeIn without a delay: alpha goes from 0 to 1 over 0.6 seconds, then
    /// iTween calls the method named by changeScene on this object, so the argument must name one
    /// of the SceneChange_ methods here.
    /// </summary>
    private void Panel_FadeOut(string changeScene)
    {
        //currentColorRGBA, 0 => currentColorRGBA,
        float currentColorR = FadeInPanel.GetComponent<Image>().color.r;
        float currentColorG = FadeInPanel.GetComponent<Image>().color.g;
        float currentColorB = FadeInPanel.GetComponent<Image>().color.b;
        FadeInPanel.GetComponent<Image>().color = new Color(currentColorR, currentColorG, currentColorB, 0f);
        FadeInPanel.SetActive(true);
        iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.6f, "onupdate", "SetValue_FadePanel",
            "oncomplete", changeScene));
    }

    /// <summary>
    /// Keeps the panel's colour and replaces only its alpha with the tweened value.
    /// </summary>
    void SetValue_FadePanel(float alpha)
    {
        float currentColorR = FadeInPanel.GetComponent<Image>().color.r;
        float currentColorG = FadeInPanel.GetComponent<Image>().color.g;
        float currentColorB = FadeInPanel.GetComponent<Image>().color.b;
        FadeInPanel.GetComponent<Image>().color = new Color(currentColorR, currentColorG, currentColorB, alpha);
    }

    //アニメーション終了後に行う処理
    void SceneChange_EasyAStageSelect()
    {
        SceneManager.LoadScene("EasyAStageSelect");
    }

    void SceneChange_EasyBStageSelect()
    {
        SceneManager.LoadScene("EasyBStageSelect");
    }

    void SceneChange_HardAStageSelect()
    {
        SceneManager.LoadScene("HardAStageSelect");
    }

    void SceneChange_HardBStageSelect()
    {
        SceneManager.LoadScene("HardBStageSelect");
    }

    void SceneChange_ManiaAStageSelect()
    {
        SceneManager.LoadScene("ManiaAStageSelect");
    }

    void SceneChange_ManiaBStageSelect()
    {
        SceneManager.LoadScene("ManiaBStageSelect");
    }

    void SceneChange_MainGame()
    {
        // Every fifth next-stage press shows an interstitial before loading, and the count is
        // saved either way so it survives the scene load: a stored 4 plus one press gives 5, the
        // ad shows and 0 is saved.
        if (clearCount >= 5)
        {
            adMob.ShowInterstitial();
            clearCount = 0;
        }

        PlayerPrefs.SetInt("ClearCount", clearCount);

        SceneManager.LoadScene("MainGame");
    }

    void SceneChange_Home()
    {
        // Same ad check as SceneChange_MainGame; this path is reached after ManiaB stage 25.
        if (clearCount >= 5)
        {
            adMob.ShowInterstitial();
            clearCount = 0;
        }

        PlayerPrefs.SetInt("ClearCount", clearCount);
        SceneManager.LoadScene("Home");
    }

    //右ボタンが押された際の処理
    public void Right_Button()
    {
        Stage.PlayerMove("Right");
    }

    //左ボタンが押された際の処理
    public void Left_Button()
    {
        Stage.PlayerMove("Left");
    }

    //上ボタンが押された際の処理
    public void Up_Button()
    {
        Stage.PlayerMove("Up");
    }

    //下のボタンが押された際の処理
    public void Down_Button()
    {
        Stage.PlayerMove("Down");
    }

    //ホームボタンが押されたときの処理
    public void Home_Button()
    {
        PlayerPrefs.SetString("PreviousScene", "MainGame");
        // Each group returns to its own stage-select scene after the fade-out; an unrecognised
        // group leaves the scene as it is.
        if (stageDifficulty == "EasyA")
        {
            Panel_FadeOut("SceneChange_EasyAStageSelect");
        }
        else if (stageDifficulty == "EasyB")
        {
            Panel_FadeOut("SceneChange_EasyBStageSelect");
        }
        else if (stageDifficulty == "HardA")
        {
            Panel_FadeOut("SceneChange_HardAStageSelect");
        }
        else if (stageDifficulty == "HardB")
        {
            Panel_FadeOut("SceneChange_HardBStageSelect");
        }
        else if (stageDifficulty == "ManiaA")
        {
            Panel_FadeOut("SceneChange_ManiaAStageSelect");
        }
        else if (stageDifficulty == "ManiaB")
        {
            Panel_FadeOut("SceneChange_ManiaBStageSelect");
        }
    }

    //ステージ選択画面へのボタンが押された際の処理
    public void StageSelect_Button()
    {
        PlayerPrefs.SetString("PreviousScene", "MainGame");
        if (stageDifficulty == "Easy")
        {
            SceneManager.LoadScene("EasyStageSelect");
        }
        else if (stageDifficulty == "Hard")
        {
            SceneManager.LoadScene("HardStageSelect");
        }
        else if (stageDifficulty == "Mania")
        {
            SceneManager.LoadScene("ManiaStageSelect");
        }
    }

    //リセットボタンが押された際の処理
    public void Reset_Button()
    {
        // Stores the reset route and the current hint flag, then reloads MainGame so Start
        // rebuilds the same stage without the intro animation.
        PlayerPrefs.SetString("FromAction", "Reset");
        PlayerPrefs.SetInt("Hint", hint);
        SceneManager.LoadScene("MainGame");
    }


    //次のステージへのボタンが押された際の処理
    public void NextStage_Button()
    {
        // Counted for the interstitial check in SceneChange_MainGame and SceneChange_Home.
        clearCount++;

        // Level 25 ends a group, so the next stage is level 1 of the following group, and ManiaB
        // wraps to EasyA; any other level rises by one, such as HardA 7 to HardA 8.
        if (stageLevel == 25)
        {
            PlayerPrefs.SetInt("Level", 1);
            if (stageDifficulty == "EasyA")
            {
                PlayerPrefs.SetString("Difficulty", "EasyB");
            }
            else if (stageDifficulty == "EasyB")
            {
                PlayerPrefs.SetString("Difficulty", "HardA");
            }
            else if (stageDifficulty == "HardA")
            {
                PlayerPrefs.SetString("Difficulty", "HardB");
            }
            else if (stageDifficulty == "HardB")
            {
                PlayerPrefs.SetString("Difficulty", "ManiaA");
            }
            else if (stageDifficulty == "ManiaA")
            {
                PlayerPrefs.SetString("Difficulty", "ManiaB");
            }
            else if (stageDifficulty == "ManiaB")
            {
                PlayerPrefs.SetString("Difficulty", "EasyA");
            }
        }
        else
        {
            PlayerPrefs.SetString("Difficulty", stageDifficulty);
            PlayerPrefs.SetInt("Level", stageLevel + 1);
        }

        // After ManiaB 25 the player goes Home instead of reloading MainGame.
        if (stageLevel == 25 && stageDifficulty == "ManiaB")
        {
            Panel_FadeOut("SceneChange_Home");
        }
        else
        {
            Panel_FadeOut("SceneChange_MainGame");
        }
    }

    public void Hint_Button()
    {
        // Once the hint is unlocked the button does nothing; otherwise a rewarded ad is requested
        // with ShowHint and ShowFailedText passed as its two callbacks.
        if (hint == 0)
        {
            adMobReward.ShowAdMob(ShowHint, ShowFailedText);
        }
    }

    /// <summary>
    /// Swaps the button image, records the unlock and reveals the hint numbers. Each
    /// SetActive_HintText(i) call reveals the first i hint blocks, so the last call, with
    /// maxHintNum, covers the first maxHintNum of them.
    /// </summary>
    public void ShowHint()
    {
        hintButton.SetUnHintImage();
        hint = 1;
        PlayerPrefs.SetInt("Hint", hint);
        for (int i = 0; i <= maxHintNum; i++)
        {
            Stage.SetActive_HintText(i);
        }
    }

    public void ShowFailedText()
    {
        // The text is shown at full alpha, then fades out over 1 second after a 1.5-second delay.
        rewardFailedText.gameObject.SetActive(true);
        iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 1f, "delay", 1.5f, "onupdate", "RewardFailedText_Alpha",
            "oncomplete", "RewardFailedText_ActiveFalse"));
    }

    /// <summary>
    /// Tween callback that keeps the text colour and sets only its alpha.
    /// </summary>
    private void RewardFailedText_Alpha(float alpha)
    {
        float currentColorR = rewardFailedText.color.r;
        float currentColorG = rewardFailedText.color.g;
        float currentColorB = rewardFailedText.color.b;
        rewardFailedText.color = new Color(currentColorR, currentColorG, currentColorB, alpha);
    }

    /// <summary>
    /// Hides the text and restores full alpha so the next failure message starts fully visible.
    /// </summary>
    private void RewardFailedText_ActiveFalse()
    {
        rewardFailedText.gameObject.SetActive(false);
        float currentColorR = rewardFailedText.color.r;
        float currentColorG = rewardFailedText.color.g;
        float currentColorB = rewardFailedText.color.b;
        rewardFailedText.color = new Color(currentColorR, currentColorG, currentColorB, 1f);
    }
}
