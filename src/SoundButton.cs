/*
 * Shows the sound-on or silence sprite on its own UI Image. Start picks one from the saved Sound
 * setting, which defaults to 1 for on, and the two setters swap it on request.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundButton : MonoBehaviour {

    [SerializeField] private Sprite soundImage;
    [SerializeField] private Sprite silenceImage;

    // Use this for initialization
    void Start () {

        int soundBool = PlayerPrefs.GetInt("Sound", 1);

        if (soundBool == 1)
        {
            this.GetComponent<Image>().sprite = soundImage;
        }
        else if (soundBool == 0)
        {
            this.GetComponent<Image>().sprite = silenceImage;
        }
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    public void SetSilenceImage()
    {
        this.GetComponent<Image>().sprite = silenceImage;
    }

    public void SetSoundImage()
    {
        this.GetComponent<Image>().sprite = soundImage;
    }
}
