/*
 * Keeps the music on or off. Start applies the saved Sound setting, 1 by default, to the music
 * source's mute flag, and the two setters save and apply a new value. The button click sound plays
 * only while music is on.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour {

    [SerializeField] private AudioSource musicAudio;
    [SerializeField] private AudioSource buton1Sound;

    private bool musicSound;

    // Use this for initialization
    void Start () {

        int soundBool = PlayerPrefs.GetInt("Sound", 1);

        if (soundBool == 1)
        {
            musicSound = true;
            musicAudio.mute = false;
        }
        else if(soundBool == 0)
        {
            musicSound = false;
            musicAudio.mute = true;
        }
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void SetMuteSound()
    {
        // Stores 1 so the next scene's Start also unmutes.
        PlayerPrefs.SetInt("Sound", 1);
        musicSound = true;
        musicAudio.mute = false;
    }

    public void SetMuteSilence()
    {
        PlayerPrefs.SetInt("Sound", 0);
        musicSound = false;
        musicAudio.mute = true;
    }

    public bool MusicSound()
    {
        return musicSound;
    }

    public void PlayButon1Sound()
    {
        if (musicSound)
        {
            buton1Sound.Play();
        }
    }
}
