using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One tile of the stage. StageManager makes a copy of a tile prefab for each cell.
/// </summary>
public class Block : MonoBehaviour
{

    // "Start" on the start tile. Every other prefab has a type of its own, so tiles are compared by it.
    public string blockType;

    // A standing tile that the player can step on. The empty tile is never active.
    public bool active = true;

    [SerializeField] private Text hintText;

    private Vector3 placePos; //ブロックの所定の位置
    private float offsetAngle;
    private float offsetDistance;
    private float angle;

    private bool animationEnd = true;

    public void SetHintNumber(int hintNum)
    {
        hintText.text = hintNum.ToString();
        hintText.gameObject.SetActive(false);
    }

    public void SetActive_Hint()
    {
        hintText.gameObject.SetActive(true);
    }

    /// <summary>
    /// The tile starts startDistance behind its place, turned by startAngle, and comes into its place
    /// over time seconds, turning back as it comes.
    /// </summary>
    public void StartAnimation(float startAngle, float startDistance, float time)
    {
        placePos = transform.position;
        offsetAngle = startAngle;
        offsetDistance = startDistance;
        animationEnd = false;
        SetOffset(1f);
        iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "time", time, "onupdate", "SetOffset",
            "oncomplete", "EndAnimation"));
    }

    //アニメーションが終わっていたら、true。
    public bool AnimationEnd()
    {
        return animationEnd;
    }

    /// <summary>
    /// The tile stops standing at once, then falls out of the board over 0.5 seconds.
    /// </summary>
    public void ToDrop()
    {
        active = false;
        placePos = transform.position;
        offsetAngle = 0f;
        offsetDistance = 10f;
        iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.5f, "onupdate", "SetOffset"));
    }

    /// <summary>
    /// The start tile is see-through and cannot be stepped on while transparent is true.
    /// </summary>
    public void StartBlockTransparent(bool transparent)
    {
        active = !transparent;
    }

    /// <summary>
    /// This is the iTween onupdate target. rate 0 is the tile's place; rate 1 is the full offset.
    /// </summary>
    void SetOffset(float rate)
    {
        transform.position = placePos + new Vector3(0f, 0f, offsetDistance * rate);
        transform.Rotate(new Vector3(0f, 0f, offsetAngle * rate - angle));
        angle = offsetAngle * rate;
    }

    void EndAnimation()
    {
        animationEnd = true;
    }
}
