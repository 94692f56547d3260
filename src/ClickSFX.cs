/*
 * Plays a clip through the shared audio manager instance, which must already exist.
 */
using UnityEngine;

public class ClickSFX : MonoBehaviour
{
    public void PlaySound(AudioClip audioClip)
    {
        AudioManagement.instance.PlayOneShot(audioClip);
    }

}
