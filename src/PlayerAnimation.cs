/*
 * Relays the player's state to its Animator and to the sword-trail Animator on child index 1. It
 * plays the swing and death sounds through a SoundManager found by tag at awake.
 */
using UnityEngine;

public class PlayerAnimation : MonoBehaviour
{
    private Animator _playerAnim;
    private Animator _swordTrailAnim;
    private Animator _swordCollider1Anim;
    private Animator _swordCollider2Anim;

    SoundManager _soundManager;

    private void Awake()
    {
        _soundManager = GameObject.FindGameObjectWithTag("SoundManager").GetComponent<SoundManager>();
    }

    void Start()
    {
        _playerAnim = GetComponentInChildren<Animator>();
        _swordTrailAnim = transform.GetChild(1).GetComponent<Animator>();
    }

    void Update()
    {
        
    }

    public void Move(float move){
        // The absolute value is passed, so the animator sees speed only; Player handles facing by
        // flipping the sprite.
        _playerAnim.SetFloat("Move", Mathf.Abs(move));
    }

    public void Jump(bool jump){
        _playerAnim.SetBool("Jump", jump);
    }

    public void Attack(){
        _playerAnim.SetTrigger("Attack");
        _swordTrailAnim.SetTrigger("SwordTrailAnimation");

        _soundManager.PlayPlayerSoundEffect(_soundManager.playerSwordSwingSound);
    }

    public void Death(){
        _playerAnim.SetTrigger("Death");

        _soundManager.PlayPlayerSoundEffect(_soundManager.playerDeathSound);
    }
}
