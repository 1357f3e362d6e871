/*
 * A chest the player opens by touching it and then pressing F or clicking its child button.
 * Opening plays the button sound, fires the "ChestOpen" animation trigger, spawns a gold prefab
 * after one second carrying the rolled amount, and destroys the chest after two seconds.
 * Subclasses override OpenChest and SpawnGold to change the delays and the drop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Chest : MonoBehaviour
{
    protected Animator chestAnim;

    [SerializeField]
    protected GameObject buttonCanvas;

    [SerializeField]
    protected Button buttonOpenChest;

    [SerializeField]
    protected int _minGold, _maxGold;
    [SerializeField]
    protected float _randomGold;

    [SerializeField]
    protected GameObject goldPrefab;

    [SerializeField]
    protected SoundManager soundManager;

    [SerializeField]
    protected bool  isOpenend;
    bool isCollide;

    // Start is called before the first frame update
    protected void Start()
    {
        chestAnim = GetComponent<Animator>();
        // The int overload of Random.Range excludes the maximum, so _minGold 10 and _maxGold 20
        // give 10 to 19; equal values give exactly that value.
        _randomGold = Random.Range(_minGold, _maxGold);

        // The first Canvas under the chest and its first Button are taken, and the button stays
        // hidden until the player touches the chest.
        buttonCanvas = GetComponentInChildren<Canvas>().gameObject;
        buttonOpenChest = buttonCanvas.GetComponentInChildren<Button>();

        buttonOpenChest.onClick.AddListener(OpenChest);
        buttonOpenChest.gameObject.SetActive(false);

        soundManager.GetComponent<SoundManager>();
    }

    // Update is called once per frame
    protected void Update()
    {
        // The isOpenend check stops F from reopening the chest during the two seconds before it is
        // destroyed.
        if (isOpenend == false && isCollide && Input.GetKeyDown(KeyCode.F)){
            OpenChest();
        }
    }
    protected virtual void OnCollisionEnter2D(Collision2D other){
        if(other.gameObject.tag == "Player" && (other.gameObject.GetComponent<Player>() != null && isOpenend == false)){
            isCollide = true;
            buttonOpenChest.gameObject.SetActive(true);
        }
    }

    protected virtual void OnCollisionExit2D(Collision2D other){
        if(other.gameObject.tag == "Player"){
            isCollide = false;
            buttonOpenChest.gameObject.SetActive(false);
        }
    }
    
    public virtual  void OpenChest(){
        isOpenend = true;
        soundManager.PlayChestSound(soundManager.chestButtonSound);
        buttonOpenChest.gameObject.SetActive(false);
        chestAnim.SetTrigger("ChestOpen");

        StartCoroutine(SpawnDelay(1));

        // The two-second destroy outlasts the one-second spawn delay, so the gold spawns before
        // the chest object and its coroutine are gone.
        Destroy(transform.gameObject,2);

    }
    protected IEnumerator SpawnDelay(float delay){
        yield return new WaitForSeconds(delay);
        SpawnGold();
    }
    public virtual  void SpawnGold(){
        Vector2 spawnVec = transform.position;
        spawnVec.y -= 0.5f;

        soundManager.PlayChestSound(soundManager.chestSpawnGoldSound);

        var goldObject = Instantiate(goldPrefab, spawnVec, Quaternion.identity);

        Gold gold = goldObject.GetComponent<Gold>();

        if(gold != null ){
            gold.golds = _randomGold;
        }
    }
    public virtual void EventPlayChestSound(){
        soundManager.PlayChestSound(soundManager.chestOpenSound);
    }
}
