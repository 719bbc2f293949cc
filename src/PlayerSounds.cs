/*
 * Plays a positive sound on the up arrow and a negative sound on the 2 key, letting each one run
 * to its end before it can start again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class PlayerSounds : MonoBehaviour
{
    public AudioSource positiveSound;
    public AudioSource negativeSound;

    /// <summary>
    /// Each field holds its running coroutine and is cleared only after the clip's length has
    /// passed, so a non-null value blocks a new start of that sound.
    /// </summary>
    IEnumerator positiveSoundCoroutine;
    IEnumerator negativeSoundCoroutine;

    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.UpArrow) && positiveSoundCoroutine == null)
        {
            positiveSoundCoroutine = PlaySound();
            StartCoroutine(positiveSoundCoroutine);
        }
        if(Input.GetKeyDown(KeyCode.Alpha2) && negativeSoundCoroutine == null)
        {
            negativeSoundCoroutine = PlaySoundNegative();
            StartCoroutine(negativeSoundCoroutine);
        }
    }

    IEnumerator PlaySound()
    {
        positiveSound.Play();
        yield return new WaitForSeconds(positiveSound.clip.length);
        positiveSoundCoroutine = null;
    }

    IEnumerator PlaySoundNegative()
    {
        negativeSound.Play();
        yield return new WaitForSeconds(negativeSound.clip.length);
        negativeSoundCoroutine = null;
    }
}
