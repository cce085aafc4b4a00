/*
 * Plays the click and touch clips through one AudioSource on a singleton kept across scenes, and
 * RequireComponent makes sure that source exists.
 */
using UnityEngine;

[RequireComponent (typeof (AudioSource))]
public class AudioPlay : MonoBehaviour {
    [SerializeField]
    AudioClip clickClip;

    [SerializeField]
    AudioClip touchClip;

    public AudioSource myAudio;
    public static AudioPlay Inst;

   
    private void Awake()
    {
        if (Inst == null)
        {
            Inst = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else if (Inst!=this)
            Destroy(this.gameObject);
        
    }

    void Start()
    {
        myAudio = GetComponent<AudioSource>();
    }

    /// <summary>
    /// PlayOneShot lets repeated clicks overlap instead of cutting each other off.
    /// </summary>
    public void PlayClick()
    {
        myAudio.PlayOneShot(clickClip);
    }
    public void PlayTouch()
    {
        myAudio.PlayOneShot(touchClip);
    }
}
