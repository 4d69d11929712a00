/*
 * Loads each effect by resource path and plays it after the delay in a coroutine; PlayOneShot lets
 * effects overlap on the one AudioSource.
 */
using System.Collections;
using UnityEngine;

// Plays the game's sound effects on its AudioSource.
public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance;

    private AudioSource _source;

    private void Awake()
    {
        // The manager awoken last becomes Instance.
        Instance = this;
        _source = GetComponent<AudioSource>();
    }

    public void PlaySoundEffect(string name, float volume = 1f, float delay = 0f)
    {
        StartCoroutine(PlayAfter(Resources.Load<AudioClip>(name), volume, delay));
    }

    private IEnumerator PlayAfter(AudioClip clip, float volume, float delay)
    {
        yield return new WaitForSeconds(delay);
        _source.PlayOneShot(clip, volume);
    }
}
