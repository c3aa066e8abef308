/*
 * Builds a stage grid from a text file in Resources and moves the player over it. LoadStage reads
 * the file, creates one block object per cell as a child of this object and tags the hint blocks.
 * It then rotates, scales and places the whole stage, optionally starting each block's intro
 * animation. Afterwards GameManager polls StageSetupComplete, calls PlayerMove for each move and
 * ActiveBlockNum to detect a clear; all three index the blocks grid as [row][column], with
 * PlayerPos_x and PlayerPos_y holding the player's cell.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class StageManager : MonoBehaviour
{

    public GameObject block_a;
    public GameObject block_b;
    public GameObject block_c;
    public GameObject block_S;
    public GameObject block_Empty;

    public GameObject Stage;

    /// <summary>
    /// Holds the prefab at first; InstantiateBlocks replaces it with the spawned instance, which
    /// PlayerMove then moves.
    /// </summary>
    public GameObject player;

    private int PlayerPos_x;
    private int PlayerPos_y;

    private GameObject startBlock;

    /// <summary>
    /// One list per layout row, row 0 at the lowest local y, with one entry per recognised token.
    /// </summary>
    private List<List<GameObject>> blocks = new List<List<GameObject>>();
    /// <summary>
    /// Hint blocks ordered by hint number, filled by SetHint.
    /// </summary>
    private List<GameObject> Hintblocks = new List<GameObject>();

    /// <summary>
    /// Flat row-major layout tokens: the cell at row i, column j is stageData[i * stage_W + j].
    /// </summary>
    private string[] stageData;
    private int stage_W;
    private int stage_H;

    private string[] hintData;
    private int maxHintNum;

    // Use this for initialization
    void Start()
    {
        foreach (Transform child in transform)
        {
        }
    }

    private void Update()
    {
    }

    //ステージの状態を設定したテキストの読み込み
    private void SetStageData(string stageDataAddress)
    {
        // The file holds a width line, a height line, stage_H layout rows, the hint count, then
        // stage_H hint rows, with tokens split on commas and spaces. ReadLine drops line ends and
        // the rows are joined as they are, so each row must end in a comma or space or its last
        // token merges with the next row's first.
        TextAsset stageText = Resources.Load(stageDataAddress) as TextAsset;
        StringReader inStage = new StringReader(stageText.text);

        stage_W = int.Parse(inStage.ReadLine());
        stage_H = int.Parse(inStage.ReadLine());

        string stageDataLine = null;
        for (int i = 0; i < stage_H; i++)
        {
            string line = inStage.ReadLine();
            stageDataLine += line;
        }
        string[] delimiter = { ",", " ", "\r", "\n", "\r\n" };
        stageData = stageDataLine.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);

        maxHintNum = int.Parse(inStage.ReadLine());

        string hintDataLine = null;
        for (int i = 0; i < stage_H; i++)
        {
            string line = inStage.ReadLine();
            hintDataLine += line;
        }

        hintData = hintDataLine.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);
    }

    private void InstantiateBlocks()
    {
        float blockInterval = 1.09f;

        Vector3 defaultPos;
        // These offsets centre the grid on the parent's origin: for stage_W 4 and spacing 1.09, x
        // starts at -1.09 * 1.5 = -1.635 and the last column sits at +1.635.
        float xDefaultPos = -blockInterval * ((float)stage_W / 2 - 0.5f);
        float yDefaultPos = -blockInterval * ((float)stage_H / 2 - 0.5f);
        float zDefaultPos = -2f;
        defaultPos = new Vector3(xDefaultPos, yDefaultPos, zDefaultPos);

        Vector3 plusPos;
        float x, y, z;

        //Stageの中でブロックをつくる
        Transform ParentTransform = this.transform;

        for (int i = 0; i < stage_H; i++)
        {
            List<GameObject> tempBlock = new List<GameObject>();
            for (int j = 0; j < stage_W; j++)
            {
                x = blockInterval * j;
                y = blockInterval * i;
                // Every block is raised by half the block_a depth, whatever its type.
                z = block_a.transform.localScale.z / 2;
                plusPos = new Vector3(x, y, z);

                // a, b and c pick the three block kinds, S the start block where the player is
                // also spawned, and F the block_Empty prefab; any other token adds no block to the
                // row.
                switch (stageData[i * stage_W + j])
                {
                    case "a":
                        tempBlock.Add(Instantiate(block_a, defaultPos + plusPos, Quaternion.identity, ParentTransform));
                        tempBlock[tempBlock.Count() - 1].name = "BlockA_" + j + "_" + i;
                        break;
                    case "b":
                        tempBlock.Add(Instantiate(block_b, defaultPos + plusPos, Quaternion.identity, ParentTransform));
                        tempBlock[tempBlock.Count() - 1].name = "BlockB_" + j + "_" + i;
                        break;
                    case "c":
                        tempBlock.Add(Instantiate(block_c, defaultPos + plusPos, Quaternion.identity, ParentTransform));
                        tempBlock[tempBlock.Count() - 1].name = "BlockC_" + j + "_" + i;
                        break;
                    case "S":
                        tempBlock.Add(Instantiate(block_S, defaultPos + plusPos, Quaternion.identity, ParentTransform));
                        player = Instantiate(player, defaultPos + plusPos, Quaternion.identity, ParentTransform);
                        // The player sits at z -2.25, 0.25 below the grid's base z of -2.
                        player.transform.position = new Vector3(player.transform.position.x, player.transform.position.y, -0.25f + zDefaultPos);
                        PlayerPos_x = j;
                        PlayerPos_y = i;
                        tempBlock[tempBlock.Count() - 1].name = "BlockS_" + j + "_" + i;
                        startBlock = tempBlock[tempBlock.Count() - 1];
                        break;
                    case "F":
                        tempBlock.Add(Instantiate(block_Empty, defaultPos + plusPos, Quaternion.identity, ParentTransform));
                        tempBlock[tempBlock.Count() - 1].name = "BlockF_" + j + "_" + i;
                        break;
                    default:
                        break;
                }
            }
            blocks.Add(tempBlock);
        }
    }

    /// <summary>
    /// Scans the hint grid once for each number from 1 through maxHintNum + 1, so Hintblocks is
    /// ordered by number and, for equal numbers, row by row: a 1 at row 2 and a 2 at row 0 give the
    /// row-2 block first.
    /// </summary>
    private void SetHint()
    {
        int count = 0;
        while (count <= maxHintNum)
        {
            count++;
            for (int i = 0; i < stage_H; i++)
            {
                for (int j = 0; j < stage_W; j++)
                {
                    if (hintData[i * stage_W + j] == count.ToString())
                    {
                        blocks[i][j].GetComponent<Block>().SetHintNumber(count);
                        Hintblocks.Add(blocks[i][j]);
                    }
                }
            }
        }
    }

    //ブロックを生成するアニメーション
    private void StartAnimation()
    {
        // Start blocks are skipped; every other block gets its own random duration between 0.5 and
        // 1.5 seconds, so the blocks arrive at different times.
        float blockAnimationTime = 0.5f;
        for (int i = 0; i < stage_H; i++)
        {
            for (int j = 0; j < stage_W; j++)
            {
                string blockType = blocks[i][j].GetComponent<Block>().blockType;
                if (blockType != "Start")
                {
                    blockAnimationTime = UnityEngine.Random.Range(0.5f, 1.5f);
                    blocks[i][j].GetComponent<Block>().StartAnimation(-30f, 10f, blockAnimationTime);
                }
            }
        }
    }

    /// <summary>
    /// Reveals the first showHintNum hint blocks in hint order; 0 reveals none.
    /// </summary>
    public void SetActive_HintText(int showHintNum)
    {
        for (int i = 0; i < showHintNum; i++)
        {
            Hintblocks[i].GetComponent<Block>().SetActive_Hint();
        }
    }

    //サイズ、回転、配置を調整する
    private void SetStageTransform()
    {
        //ブロックの傾き
        this.transform.Rotate(new Vector3(0f, 0f, 135f));

        //大きさ
        float stageMax = Mathf.Max(stage_W, stage_H) * 1.12f; //sample3の時で6.09180 。近似値1.12で作った
        // Scale shrinks as the grid grows: a 5-by-5 stage gives 5 / 5.6, about 0.89.
        this.transform.localScale = new Vector3(5 / stageMax, 5 / stageMax, 5 / stageMax);

        //場所
        float x = this.transform.position.x;
        float y = this.transform.position.y;
        // Larger stages sit at lower z: 5 cells gives 0.1 and 8 gives -0.44.
        float z = 1f + -0.18f * Mathf.Max(stage_H, stage_W);
        this.transform.position = new Vector3(x, y, z);
    }

    //ステージのセット
    public void LoadStage(string stageDataAddress, bool animate)
    {
        //ステージのデータを読み込む
        SetStageData(stageDataAddress);

        //データに基づいてブロックを生成する
        InstantiateBlocks();

        //ヒントを表示するための数字をブロックに設定する
        SetHint();

        //ブロックを設定された大きさ、傾き、座標に調整する
        SetStageTransform();

        //ブロックをランダムに生成し、回転しながら所定の場所に移動する
        if (animate)
        {
            // Without animation, as on a reset reload, the blocks stay where InstantiateBlocks
            // placed them.
            StartAnimation();
        }
    }

    public int GetMaxHintNum()
    {
        return maxHintNum;
    }

    //セッティングが終わったら、true。
    public bool StageSetupComplete()
    {
        // Counts blocks whose animation has ended. The stage is ready when all but at most one
        // have, which leaves room for the start block that StartAnimation never animates; for a
        // 4-by-3 stage, 11 finished blocks are enough.
        bool completeStageCreate = false;
        int endAnimationBlockNum = 0;
        for (int i = 0; i < stage_H; i++)
        {
            for (int j = 0; j < stage_W; j++)
            {
                bool animationEnd = blocks[i][j].GetComponent<Block>().AnimationEnd();
                if (animationEnd)
                {
                    endAnimationBlockNum++;
                }
            }
        }
        if (endAnimationBlockNum + 1 >= stage_H * stage_W)
        {
            completeStageCreate = true;
        }
        return completeStageCreate;
    }

    //プレイヤーが移動したときの処理
    public void PlayerMove(string actionType)
    {
        // Up and Down change the row and Right and Left the column; the target is checked against
        // the grid before it is used.
        int movePos_x = 0, movePos_y = 0;
        switch (actionType)
        {
            case "Right":
                movePos_x = PlayerPos_x + 1;
                movePos_y = PlayerPos_y;
                break;
            case "Left":
                movePos_x = PlayerPos_x - 1;
                movePos_y = PlayerPos_y;
                break;
            case "Up":
                movePos_x = PlayerPos_x;
                movePos_y = PlayerPos_y + 1;
                break;
            case "Down":
                movePos_x = PlayerPos_x;
                movePos_y = PlayerPos_y - 1;
                break;
        }

        // A move off the grid is ignored.
        if (movePos_y < 0 || movePos_y >= blocks.Count || movePos_x < 0 || movePos_x >= blocks[movePos_y].Count)
        {
            return;
        }

        GameObject previousBlock = blocks[PlayerPos_y][PlayerPos_x];
        GameObject followingBlock = blocks[movePos_y][movePos_x];

        // The player moves only onto an active block; otherwise the position stays the same, but
        // the final check below still runs.
        bool followingBlockActive = followingBlock.GetComponent<Block>().active;

        if (followingBlockActive)
        {
            float x = followingBlock.transform.position.x;
            float y = followingBlock.transform.position.y;
            float z = player.transform.position.z;
            player.transform.position = new Vector3(x, y, z);

            PlayerPos_x = movePos_x;
            PlayerPos_y = movePos_y;

            string previousBlockType = previousBlock.GetComponent<Block>().blockType;
            string followingBlockType = followingBlock.GetComponent<Block>().blockType;

            // Leaving the start block makes it transparent. Leaving any other block for one of a
            // different type drops it, while moving between two blocks of the same type keeps
            // both.
            if (previousBlockType == "Start")
            {
                startBlock.GetComponent<Block>().StartBlockTransparent(true);
            }
            else if (previousBlockType != followingBlockType)
            {
                previousBlock.GetComponent<Block>().ToDrop();
            }
        }

        // When the start block is inactive and only one active block remains, the start block's
        // transparency is turned back off.
        if (!startBlock.GetComponent<Block>().active && ActiveBlockNum() == 1)
        {
            startBlock.GetComponent<Block>().StartBlockTransparent(false);
        }
    }

    /// <summary>
    /// Counts active blocks over the whole grid; GameManager treats a count of 1 as the stage
    /// cleared.
    /// </summary>
    public int ActiveBlockNum()
    {
        int ActiveNum = 0;
        for (int i = 0; i < stage_H; i++)
        {
            for (int j = 0; j < stage_W; j++)
            {
                bool activeState = blocks[i][j].GetComponent<Block>().active;
                if (activeState)
                {
                    ActiveNum++;
                }
            }
        }
        return ActiveNum;
    }
}
