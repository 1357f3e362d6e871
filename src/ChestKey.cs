/*
 * Drops keyPrefab half a unit below the chest with the key sound 1.5 seconds after opening,
 * instead of gold, and destroys the chest at 2.2 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChestKey : Chest
{
     [SerializeField] private GameObject keyPrefab;
    public override void OpenChest(){
        isOpenend = true;
        soundManager.PlayChestSound(soundManager.chestButtonSound);
        buttonOpenChest.gameObject.SetActive(false);
        chestAnim.SetTrigger("ChestOpen");

        StartCoroutine(SpawnDelay(1.5f));

        Destroy(transform.gameObject,2.2f);
    }
    /// <summary>
    /// Hides the base SpawnDelay so the wait ends in SpawnKey rather than SpawnGold.
    /// </summary>
    IEnumerator  SpawnDelay(float delay){
        yield return new WaitForSeconds(delay);
        SpawnKey();
    }
    public  void SpawnKey(){
        Vector2 spawnVec = transform.position;
        spawnVec.y -= 0.5f;

        soundManager.PlayChestSound(soundManager.chestSpawnKeySound);

        Instantiate(keyPrefab, spawnVec, Quaternion.identity);

    }
}
