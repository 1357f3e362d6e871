/*
 * Drives the player character: keyboard running, jumping and attacking, health and gold pushed to
 * the UI, and death either by losing all lives or at once on spikes. Trigger contacts switch the
 * player light and material, play pickup sounds, and open a one-time learning prompt with a tagged
 * animal that pauses the game. The prompt's buttons toggle quiz mode on GameManager, which in turn
 * blocks input and damage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Player : MonoBehaviour, IDamageable
{
    private Rigidbody2D _playerRb;

    [SerializeField]
    private Joystick joystick;
    [SerializeField]
    private Joystick joystick2;

    [SerializeField] private bool _grounded;
    public float horizontalInput;
    [SerializeField] private LayerMask _floorLayer;

    [SerializeField] private GameObject playerLight;
    [SerializeField] private Material _playerLitMaterial;

    private float _playerSpeed = 5f;
    [SerializeField] private float _jumpForce = 5f;
    private bool _isJumpReset;

    private PlayerAnimation _playerAnim;
    private SpriteRenderer _playerSpriteRenderer;
    private SpriteRenderer _swordTrailSpriteRendererLook;

    public float Health { get; set; }
    public bool IsDead { 
        get { return isDead; }
    }

    bool isDead;

    public GameObject deathScreen;
    
    public GameObject lifeUI;
    /// <summary>
    /// Starting gold balance; AddGolds and the G key add to it and push the new total to the UI.
    /// </summary>
    public double golds = 3000000;

    /// <summary>
    /// Set on the first grounded frame after being airborne, so the landing sound plays once per
    /// touchdown.
    /// </summary>
    bool hasPlayerLanded;

    [SerializeField] private SoundManager _soundManager;
    [SerializeField] private MusicManager _musicManager;

    [SerializeField] private GameObject _keyPanelNotif;

    [SerializeField] private GameObject _rubahHewanLearning;
    [SerializeField] private GameObject _rubahHewanConfirmLearning;
    [SerializeField] private GameObject _rubahHewanPanelLearning;

    private Animator _rubahHewanAnim;
    private Hewan _hewan;

    /// <summary>
    /// Sets every tutorial and movement flag on GameManager to true, so the tutorial gates in
    /// Update, Movement and Damage are already open, then starts the player at 5 health.
    /// </summary>
    private void Start() {
        GameManager.Instance.hasPlayerMove = true;
        GameManager.Instance.hasPlayerJump = true;
        GameManager.Instance.hasFinishAttackTutorial = true;
        GameManager.Instance.hasAllFinishTutorial = true;

        _soundManager.GetComponent<SoundManager>();
        _musicManager.GetComponent<MusicManager>();

        horizontalInput = 0.0f;
        _playerRb = GetComponent<Rigidbody2D>();
        _playerAnim = GetComponent<PlayerAnimation>();

        _playerSpriteRenderer = GetComponentInChildren<SpriteRenderer>();
        // Child index 1 must carry the sword-trail SpriteRenderer; PlayerAnimation reads its
        // Animator from the same child.
        _swordTrailSpriteRendererLook = transform.GetChild(1).GetComponent<SpriteRenderer>();
        deathScreen.SetActive(false);
        playerLight.SetActive(false);

        Health = 5;
        UIManager.Instance.UpdateLives(Health);
    }

    // Update is called once per frame
    void Update()
    {
        // Input runs only outside quiz mode and while movement is allowed; the G key below also
        // works while dead.
        if(!GameManager.Instance.hasQuizMode && GameManager.Instance.hasPlayerMove){
            if(!isDead){
                // Movement runs before the ground check, so its jump test uses _grounded from the
                // previous frame.
                Movement();
                _grounded = CheckFloorGrounded();

                if(Input.GetKeyDown(KeyCode.X) && _grounded && !GameManager.Instance.hasShopMode && !GameManager.Instance.hasQuizMode && !GameManager.Instance.hasSetMiddleInventory && !GameManager.Instance.hasOptionsMode){
                    _playerAnim.Attack();
                } 
            }

            if(Input.GetKeyDown(KeyCode.G)){
                golds += 100;
                UIManager.Instance.UpdateGoldCount(golds);
            }
        }
        
    }

    void Movement(){
        horizontalInput = Input.GetAxisRaw("Horizontal");

        if(horizontalInput > 0.0f){
           PlayerSpriteRendererFlip(true);    
        }else if(horizontalInput < 0.0f) {
            PlayerSpriteRendererFlip(false);
        }

        if(Input.GetKeyDown(KeyCode.Z) && _grounded && GameManager.Instance.hasPlayerJump && !GameManager.Instance.hasShopMode && !GameManager.Instance.hasQuizMode && !GameManager.Instance.hasOptionsMode){
            // Only the vertical velocity is replaced here; the horizontal velocity is overwritten
            // from input a few statements later in the same frame.
            _playerRb.velocity = new Vector2(_playerRb.velocity.x, _jumpForce);
            StartCoroutine(JumpResetRoutine());

            _playerAnim.Jump(true);

            if(_soundManager.playerJumpSound != null)
            {
                _soundManager.PlayPlayerSoundEffect(_soundManager.playerJumpSound);
            }
        }

        // Horizontal speed is set directly each frame, so input of -1, 0 or 1 gives -5, 0 or 5
        // units per second, with no acceleration.
        _playerRb.velocity = new Vector2(horizontalInput * _playerSpeed, _playerRb.velocity.y);

        _playerAnim.Move(horizontalInput);
    }

    bool CheckFloorGrounded(){
        Vector2 dwn = Vector2.down;
        float dist = 1.1f;
        // Bit 6 set, value 64, so the ray tests only layer 6, up to 1.1 units below the player's
        // pivot.
        LayerMask floorLayer = 1 << 6;
        RaycastHit2D floorHit = Physics2D.Raycast(transform.position, dwn, dist, floorLayer);

        Debug.DrawRay(transform.position, dwn * dist, Color.red);

        if(floorHit.collider != null){
            // For 0.5 s after a jump the floor hit is ignored and false is returned. This keeps a
            // ray that still touches the ground at takeoff from clearing the Jump animation or
            // allowing another jump.
            if(!_isJumpReset){
                _playerAnim.Jump(false);
                if(!hasPlayerLanded){
                    hasPlayerLanded = true;
                    _soundManager.PlayPlayerSoundEffect(_soundManager.playerLandedSound);
                }
                return true;
            }
        }
        else{
            hasPlayerLanded = false;
        }

        return false;
    }

    void PlayerSpriteRendererFlip(bool facingRight){
        _playerSpriteRenderer.flipX = !facingRight;
        _swordTrailSpriteRendererLook.flipX = !facingRight;

        Vector3 localPos = _swordTrailSpriteRendererLook.transform.localPosition;
        localPos.x = facingRight ? 1.01f : -1.01f;
        _swordTrailSpriteRendererLook.transform.localPosition = localPos;
    }

    IEnumerator JumpResetRoutine(){
        _isJumpReset = true;
        yield return new WaitForSeconds(0.5f);
        _isJumpReset = false;
    }

    public void Damage()
    {
        // Damage is ignored during quiz mode, before the attack-tutorial flag is set, and once the
        // player is dead.
        if(!GameManager.Instance.hasQuizMode && GameManager.Instance.hasFinishAttackTutorial)
        {
            if (isDead)
            {
                return;
            }
            else
            {
                _soundManager.PlayPlayerSoundEffect(_soundManager.playerHurtByEnemySound);
                Health -= 1;

                UIManager.Instance.UpdateLives(Health);
                // Starting from 5, the fifth hit brings Health to 0 and kills. The body is frozen,
                // and the death screen appears 1.5 s of scaled time later, after which time is
                // stopped.
                if (Health < 1)
                {
                    isDead = true;

                    _playerRb.velocity = Vector2.zero;
                    _playerRb.gravityScale = 0;

                    _playerAnim.Death();
                    StartCoroutine(DeathScreenDelay(1.5f));
                }
            }
        }
    }

    public void DeadBySpike(){
        if(!GameManager.Instance.hasQuizMode)
        {
            if(isDead)
            {
                return;
            }

            // Spikes kill at once whatever the health; Health itself is left as it is, and only
            // the displayed lives count down.
            isDead = true;
            _playerRb.velocity = Vector2.zero;
            _playerRb.gravityScale = 0;
         
            _playerAnim.Death();

            StartCoroutine(ReduceHealthOverTime(Health));
        }        
    }

    /// <summary>
    /// Counts the lives display down by one every 0.2 s; from 5 this takes 1.0 s, plus 0.5 s before
    /// the death screen. Unlike DeathScreenDelay, it stops neither sound nor time.
    /// </summary>
    IEnumerator ReduceHealthOverTime(float startingHealth){
        float currentHealth = startingHealth;
        while (currentHealth > 0){
            currentHealth -= 1;
            UIManager.Instance.UpdateLives(currentHealth);
            yield return new WaitForSeconds(0.2f);
        }

        yield return new WaitForSeconds(0.5f);
        deathScreen.SetActive(true);
    }

    IEnumerator DeathScreenDelay(float delay){
        yield return new WaitForSeconds(delay);
        
        _soundManager.StopAllSoundEffect();
        _musicManager.StopMusic();
        Time.timeScale = 0;
        deathScreen.SetActive(true);
    }

    public void HealthPickup(){
        // No upper limit is applied here; each pickup adds one life and refreshes the display.
        Health += 1;
        UIManager.Instance.UpdateLives(Health);
    }

    public void AddGolds(double gold){
        golds += gold;
        UIManager.Instance.UpdateGoldCount(golds);
    }

    private void OnTriggerEnter2D(Collider2D other) {
        if(other.tag=="PlayerLightOnCTG"){
            playerLight.SetActive(true);
            if(_playerLitMaterial != null){
                _playerSpriteRenderer.material = _playerLitMaterial;
            }
        }

        if(other.tag=="PlayerLightOffCTG"){
            playerLight.SetActive(false);
            // Each entry into this trigger replaces the lit material with a fresh one using the
            // built-in Sprites/Default shader.
            Material defaultMat = new Material(Shader.Find("Sprites/Default"));
            if(defaultMat != null){
                _playerSpriteRenderer.material = defaultMat;
            }
        }

        if(other.tag=="PlayerLightOnSZCTG"){
            playerLight.SetActive(true);
        }

        if(other.tag=="PlayerLightOffSZCTG"){
            playerLight.SetActive(false);
        }

        if(other.tag=="Gold"){
            _soundManager.PlayInteractObjectSound(_soundManager.goldPickupSound);
        }

        if(other.tag=="Keys"){
            StartCoroutine(KeyPanelTimer());
        }

        if(other.tag=="HewanRubah"){
            // The prompt is offered only once: hasFirstInteractRubah is set here and no method in
            // this class clears it, so cancelling does not bring the prompt back.
            if(!GameManager.Instance.hasFirstInteractRubah && GameManager.Instance.hasAllFinishTutorial){
                _rubahHewanAnim = other.GetComponentInChildren<Animator>();
                _hewan = other.GetComponent<Hewan>();
                if(_rubahHewanAnim && _hewan != null)
                {
                    GameManager.Instance.hasFirstInteractRubah = true;
                    _musicManager.StopMusic();
                    _rubahHewanLearning.SetActive(true);
                    _rubahHewanConfirmLearning.SetActive(true);
                    Time.timeScale = 0;
                }
            }
        }
    }

    IEnumerator KeyPanelTimer(){
        float waitTime = 2.5f;
        yield return new WaitForSeconds(waitTime);
        _keyPanelNotif.SetActive(false);
    }

    /// <summary>
    /// Needs the animator and Hewan cached by the trigger handler. Quiz mode blocks player input
    /// and damage while the learning panel is open, the animal is held idle, and sound effects are
    /// muted.
    /// </summary>
    public void confirmRubahLearningButton(){
        GameManager.Instance.hasQuizMode = true;
        Time.timeScale = 1;
        _hewan.canMove = false;
        _rubahHewanAnim.SetTrigger("HewanIdle");
        _rubahHewanAnim.SetBool("IsWalking", false);
        _rubahHewanConfirmLearning.SetActive(false);
        _rubahHewanPanelLearning.SetActive(true);

        _soundManager.SetSoundEffectVolume(0f);
        UIManager.Instance.SetInteractable(UIManager.Instance.optionQuizDataButton);
        UIManager.Instance.SetInteractable(UIManager.Instance.quizDataRubahButton);
    }

    public void FinishRubahLearningButton(){
        GameManager.Instance.hasQuizMode = false;
        _rubahHewanAnim.SetTrigger("HewanIdle");
        _rubahHewanAnim.SetBool("IsWalking", true);
        _hewan.canMove = true;
        _rubahHewanLearning.SetActive(false);
        _rubahHewanPanelLearning.SetActive(false);

        _soundManager.SetSoundEffectVolume(1f);
        _musicManager.PlayMusic();
    }

    /// <summary>
    /// Closes the prompt without entering quiz mode; the quiz buttons are still made interactable.
    /// </summary>
    public void cancelRubahLearningButton(){
        _rubahHewanConfirmLearning.SetActive(false);
        _rubahHewanLearning.SetActive(false);
        _musicManager.PlayMusic();
        Time.timeScale = 1;
        UIManager.Instance.SetInteractable(UIManager.Instance.optionQuizDataButton);
        UIManager.Instance.SetInteractable(UIManager.Instance.quizDataRubahButton);
    }
}
