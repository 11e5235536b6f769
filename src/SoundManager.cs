using UnityEngine;

/// <summary>
/// Plays the background music and the sound effects that the other scripts ask for by number.
/// </summary>
public class SoundManager : MonoBehaviour {
    public AudioClip[] bgm;
    public AudioClip[] se;
    AudioSource audioSource;

    void Awake(){
        audioSource = GetComponent<AudioSource>();
    }

    public void BGMPlay(int bgmNum){
        audioSource.clip = bgm[bgmNum];
        audioSource.loop = true;
        audioSource.Play();
    }

    public void SEPlay(int seNum){
        audioSource.PlayOneShot(se[seNum]);
    }
}
