/*
 * Keeps one audio object alive across scene loads, reachable through the static instance. It
 * offers a global mute and plays one-shot clips on its sound source.
 */
using UnityEngine;

public class AudioManagement : MonoBehaviour
{
    public static AudioManagement instance = null;

    public bool Mute
    {
        get { return mute; }
        set
        {
            mute = value;
            // Sets the global listener volume, so muting silences every audio source and not just
            // the two held here.
            AudioListener.volume = mute ? 0 : 1;
        }
    }

    private bool mute;

    [SerializeField]
    private AudioSource musicSource;

    [SerializeField]
    private AudioSource soundSource;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);
    }


    public void PlayOneShot(AudioClip audioClip)
    {
        soundSource.PlayOneShot(audioClip);
    }


}
