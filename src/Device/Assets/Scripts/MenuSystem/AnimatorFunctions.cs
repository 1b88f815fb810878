/*
 * Plays a sound through the menu controller's audio source, but skips exactly one request after
 * disableOnce is set.
 */
using UnityEngine;

public class AnimatorFunctions : MonoBehaviour
{
    [SerializeField]
    private MenuButtonController menuButtonController;

    public bool disableOnce;

    void PlaySound(AudioClip whichSound)
    {
        if (!disableOnce)
        {
            menuButtonController.audioSource.PlayOneShot(whichSound);
        }
        else
        {
            disableOnce = false;
        }
    }
}
