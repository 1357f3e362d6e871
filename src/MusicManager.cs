/*
 * Gathers every tagged background-music AudioSource at start and plays them. It also keeps their
 * volume in sync with a slider and stores the volume in PlayerPrefs under "MusicVolume", so the
 * level survives restarts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MusicManager : MonoBehaviour
{
  [SerializeField] private AudioSource[] musicSource;
  [SerializeField] private string bgmMusicTag;
  public Slider musicVolumeSlider;

  float musicVolume;

  void Start()
  {
    FindAndSetMusicSource();
    // Defaults to full volume, 1, when nothing has been saved yet.
    musicVolume = PlayerPrefs.GetFloat("MusicVolume", 1f);
    musicVolumeSlider.value = musicVolume;
    SetMusicVolume(musicVolume);
    PlayMusic();
  }

  private void FindAndSetMusicSource()
  {
    // The inspector array is replaced by whatever carries the tag at start. Objects tagged later
    // are not controlled, and tagged objects without an AudioSource are skipped.
    GameObject[] musicObjects = GameObject.FindGameObjectsWithTag(bgmMusicTag);
    List<AudioSource> audioSources = new List<AudioSource>();

    foreach (var musicObject in musicObjects)
    {
      AudioSource audioSource = musicObject.GetComponent<AudioSource>();
      if (audioSource != null)
      {
        audioSources.Add(audioSource);
      }
    }

    musicSource = audioSources.ToArray();
  }

  public void SetMusicVolume(float volume)
  {
    musicVolume = volume;
    // Every change is written straight to PlayerPrefs, including the one made at start.
    PlayerPrefs.SetFloat("MusicVolume", musicVolume);
    foreach (var source in musicSource)
    {
      source.volume = volume;
    }
  }

  public void OnMusicVolumeChange()
  {
    musicVolume = musicVolumeSlider.value;
    SetMusicVolume(musicVolume);
  }

  public void PlayMusic()
  {
    foreach (var source in musicSource)
    {
      source.Play();
    }
  }

  public void StopMusic()
  {
    foreach (var source in musicSource)
    {
      source.Stop();
    }
  }
}
