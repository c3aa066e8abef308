/*
 * Switches its own UI Image to the unHintImage sprite when GameManager reveals a stage's hints.
 */
using UnityEngine;
using UnityEngine.UI;

public class HintButton : MonoBehaviour
{

    [SerializeField] private Sprite hintImage;
    [SerializeField] private Sprite unHintImage;

    // Use this for initialization
    void Start()
    {

    }

    public void SetUnHintImage()
    {
        this.GetComponent<Image>().sprite = unHintImage;
    }
}
