using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds every sound effect clip and plays most of them through one shared source,
/// soundEffectSource.
/// </summary>
public class SoundManager : MonoBehaviour
{
  private float soundEffectVolume = 1f;
  public AudioSource[] audioSFXSources;
  public AudioSource soundEffectSource;
  public Slider soundEffectVolumeSlider;

  private float initialVolume;

  // all sound effect clips in game
  // player sound effect clips
  public AudioClip playerJumpSound;
  public AudioClip playerLandedSound;
  public AudioClip playerSwordSwingSound;
  public AudioClip playerSwordHitSound;
  public AudioClip playerHurtSound;
  public AudioClip playerHurtByEnemySound;
  public AudioClip playerDeathSound;

  // enemy sound effect clips
  public AudioClip enemyAttackSound;

  // chomper
  public AudioClip chomperEnemyAttackSound;
  public AudioClip chomperEnemyHurtSound;
  public AudioClip chomperEnemyDeathSound;

  //spitter
  public AudioSource[] spitterEnemyAttackSound;
  public AudioClip spitterEnemyAttackSoundClip;
  public AudioSource[] spitterEnemySpewsSound;
  public AudioClip spitterEnemySpewsSoundClip;
  public AudioClip spitterEnemyHurtSound;
  public AudioClip spitterEnemyDeathSound;

  //troll
  public AudioClip trollEnemyAttackSound;
  public AudioClip trollEnemyHurtSound;
  public AudioClip trollEnemyDeathSound;

  //orc
  public AudioClip orcEnemyAttackSound;
  public AudioClip orcEnemyHurtSound;
  public AudioClip orcEnemyDeathSound;

  //ogre
  public AudioClip ogreEnemyAttackSound;
  public AudioClip ogreEnemyHurtSound;
  public AudioClip ogreEnemyDeathSound;

  //reaper
  public AudioClip reaperEnemyAttackSound;
  public AudioClip reaperEnemyHurtSound;
  public AudioClip reaperEnemyDeathSound;

  //reaper02
  public AudioClip reaper02EnemyAttackSound;
  public AudioClip reaper02EnemyHurtSound;
  public AudioClip reaper02EnemyDeathSound;

  // interactable object sound effect clips
  public AudioClip platformActivatedSound;
  public AudioClip platformDeactivatedSound;

  //option sound effect clips
  public AudioClip optionsOpenSound;
  public AudioClip optionsCloseSound;
  public AudioClip optionsBackSound;

  //shop sound effect clips
  public AudioClip shopOpenSound;
  public AudioClip shopCloseSound;
  public AudioClip shopSelectItemSound;
  public AudioClip shopSuccessBuySound;
  public AudioClip shopFailedBuySound;

  //interactable sound effect clips
  public AudioClip portalOpenSound;
  public AudioClip portalTeleportSound;
  public AudioClip portalButtonSound;
  public AudioClip goldPickupSound;
  public AudioClip healthPickupSound;
  public AudioClip keyPickupSound;
  public AudioClip doorOpenCloseSound;
  public AudioClip doorActivatingSound;
  public AudioClip chestButtonSound;
  public AudioClip chestOpenSound;
  public AudioClip chestSpawnGoldSound;
  public AudioClip chestSpawnKeySound;
  public AudioClip callResetPlatformSound;
  public AudioClip GadgetActivatingSound;

  //button click sound effect clips
  public AudioClip buttonClickStoryNextSound;
  public AudioClip buttonClickStoryBackSound;

  // Start is called before the first frame update
  void Start()
  {
    // Falls back to the field default of 1 when no volume has been saved.
    initialVolume = PlayerPrefs.GetFloat("SoundEffectVolume", soundEffectVolume);
    soundEffectVolumeSlider.value = initialVolume;
    // Volume is applied only to audioSFXSources, so soundEffectSource changes with the slider only
    // when it is also listed there.
    SetSoundEffectVolume(initialVolume);
  }

  // this  play sound effect for object that interactable
  public void PlayInteractObjectSound(AudioClip clip)
  {
    // PlayOneShot lets clips overlap on the shared source, but every Stop method below halts all
    // of them at once, not just one category.
    soundEffectSource.PlayOneShot(clip);
  }
  public void StopInteractObjectSound()
  {
    // Stopping here also stops player, enemy, option and shop sounds, since they share this
    // source.
    soundEffectSource.Stop();
  }

  // this plays sound effect for player such as jump, land, hurt, die
  public void PlayPlayerSoundEffect(AudioClip clip)
  {
    soundEffectSource.PlayOneShot(clip);
  }
  public void StopPlayerSoundEffect()
  {
    soundEffectSource.Stop();
  }

  // sound effect that comes from enemies
  public void PlayEnemyAttackSound(AudioClip clip)
  {
    soundEffectSource.PlayOneShot(clip);
  }
  public void StopEnemyAttackSound()
  {
    soundEffectSource.Stop();
  }

  public void PlayEnemyHurtSound(AudioClip clip)
  {
    soundEffectSource.PlayOneShot(clip);
  }
  public void StopEnemyHurtSound()
  {
    soundEffectSource.Stop();
  }

  public void PlayEnemyDeathSound(AudioClip clip)
  {
    soundEffectSource.PlayOneShot(clip);
  }
  public void StopEnemyDeathSound()
  {
    soundEffectSource.Stop();
  }

  // sound effect that comes from spitter enemy
  public void PlaySpitterEnemyAttackSound()
  {
    // Each spitter source plays the clip assigned on that source, not spitterEnemyAttackSoundClip.
    foreach (var source in spitterEnemyAttackSound)
    {
      source.PlayOneShot(source.clip);
    }
  }
  public void StopSpitterEnemyAttackSound()
  {
    foreach (var source in spitterEnemyAttackSound)
    {
      source.Stop();
    }
  }

  public void PlaySpitterEnemySpewsSound()
  {
    // As with attack sounds, each source uses its own assigned clip.
    foreach (var source in spitterEnemySpewsSound)
    {
      source.PlayOneShot(source.clip);
    }
  }
  public void StopSpitterEnemySpewsSound()
  {
    foreach (var source in spitterEnemySpewsSound)
    {
      source.Stop();
    }
  }

  // this plays sound effect for option panel such as open and close option
  public void PlayOptionsSound(AudioClip clip)
  {
    soundEffectSource.PlayOneShot(clip);
  }

  //this plays sound effect for shop panel such as open and close shop
  public void PlayShopSound(AudioClip clip)
  {
    soundEffectSource.PlayOneShot(clip);
  }

  // this plays sound effect for interactable object such as portal, key, door etc.
  public void PlayPortalSound(AudioClip clip)
  {
    soundEffectSource.PlayOneShot(clip);
  }

  public void PlayChestSound(AudioClip clip)
  {
    soundEffectSource.PlayOneShot(clip);
  }

  public void PlayButtonStoryClickSound(AudioClip clip)
  {
    soundEffectSource.PlayOneShot(clip);
  }

  public void SetSoundEffectVolume(float volume)
  {
    soundEffectVolume = volume;
    // Saving on every change keeps the slider position and the stored volume the same.
    PlayerPrefs.SetFloat("SoundEffectVolume", soundEffectVolume);
    // Sources added after this call keep their old volume until the next change.
    foreach (var source in audioSFXSources)
    {
      source.volume = volume;
    }
  }

  public void OnSoundEffectVolumeChange()
  {
    soundEffectVolume = soundEffectVolumeSlider.value;
    SetSoundEffectVolume(soundEffectVolume);
  }

  /// <summary>
  /// Calls Play on each source, which starts its assigned clip from the beginning.
  /// </summary>
  public void PlayAllSoundEffect()
  {
    foreach (var source in audioSFXSources)
    {
      source.Play();
    }
  }

  public void StopAllSoundEffect()
  {
    foreach (var source in audioSFXSources)
    {
      source.Stop();
    }
  }
}
