/*
 * Teleports the player to a destination transform, using either the F key or an on-screen button.
 * Each frame, the player's offset from the portal decides whether teleporting is allowed and
 * whether the button is shown. Trigger entry and exit open and close the portal animation. A
 * teleport closes the portal, plays its sounds and moves the player after a fixed delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Portal : MonoBehaviour
{
    private PortalAnim _portalAnim;
    private bool _isPlayerInPortal;
    private Player _player;
    [SerializeField] private Transform destinationPortal;
    
    [SerializeField] private GameObject canvasButtonTeleport;
    [SerializeField] private Button buttonTeleport;

    [SerializeField] private SoundManager _soundManager;

    void Start()
    {
        _portalAnim = GetComponent<PortalAnim>();
        _player = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();

        // The serialized canvas is replaced by child index 2, whose Button gets Teleport as its
        // click handler; the canvas starts hidden.
        canvasButtonTeleport = transform.GetChild(2).gameObject;
        buttonTeleport = canvasButtonTeleport.GetComponentInChildren<Button>();

        buttonTeleport.onClick.AddListener(Teleport);
        canvasButtonTeleport.SetActive(false);

        _soundManager.GetComponent<SoundManager>();
    }

    // Update is called once per frame
    void Update()
    {

        // Runs every frame, so _isPlayerInPortal follows distance rather than only the trigger
        // events.
        ActivatedButtonByDistance();

        if(_isPlayerInPortal && Input.GetKeyDown(KeyCode.F)){ 
            Teleport();
        }
    }

    public void DistanceCheck(){
        float distanceX = Mathf.Abs(_player.transform.position.x - transform.position.x); 
        float distanceY = Mathf.Abs(_player.transform.position.y - transform.position.y); 
        canvasButtonTeleport.SetActive(_isPlayerInPortal && distanceX < 0.5 && distanceY < 0.5f);
    }

    public void ActivatedButtonByDistance(){
        float distanceX = Mathf.Abs(_player.transform.position.x - transform.position.x); 
        float distanceY = Mathf.Abs(_player.transform.position.y - transform.position.y); 

        // The allowed box is narrow in x and tall in y: a player 0.4 units across and 1.5 units
        // above still counts as in the portal.
        if(distanceX < 0.5 && distanceY < 2f){
            _isPlayerInPortal = true;
        }else{
            _isPlayerInPortal = false;
        }

        canvasButtonTeleport.SetActive(_isPlayerInPortal && distanceX < 0.5);
    }

    public void Teleport(){
        _soundManager.PlayPortalSound(_soundManager.portalButtonSound);
        // A repeated press restarts the wait, so the player is teleported once.
        StopAllCoroutines();
        StartCoroutine(TeleportAfterAnimation());
    }    

    IEnumerator TeleportAfterAnimation(){
        _portalAnim.ClosePortal();
        _soundManager.PlayPortalSound(_soundManager.portalTeleportSound);
        // Waits 1.8 s of scaled time. Only x and y of the destination are copied, so the player's
        // z becomes 0.
        yield return new WaitForSeconds(1.8f);
        if(_player != null){
            _player.transform.position = new Vector2(destinationPortal.position.x, destinationPortal.position.y);
        }
    }

    private void OnTriggerEnter2D(Collider2D other) {
        if(other.tag == "Player"){
            _portalAnim.OpenPortal();

            _soundManager.PlayPortalSound(_soundManager.portalOpenSound);
        }
    }

    private void OnTriggerExit2D(Collider2D other) {
        if(other.tag == "Player"){
            _isPlayerInPortal = false;
            _portalAnim.ClosePortal();
        }
    }
}
