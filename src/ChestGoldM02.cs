/*
 * Drops five gold objects 1.5 seconds after opening, each with its own random amount and scattered
 * around a point half a unit below the chest; the chest is destroyed at 2.2 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChestGoldM02 : Chest
{
    private int _numberOfGolds = 5; 

    private float rangeX = 0.5f;
    private float rangeY = 0.5f;
    public override void OpenChest(){
        isOpenend = true;
        soundManager.PlayChestSound(soundManager.chestButtonSound);
        buttonOpenChest.gameObject.SetActive(false);
        chestAnim.SetTrigger("ChestOpen");

        StartCoroutine(SpawnDelay(1.5f));

        Destroy(transform.gameObject,2.2f);
    }

    /// <summary>
    /// This SpawnDelay hides the base one, but both call the virtual SpawnGold, so the override
    /// below runs either way.
    /// </summary>
    IEnumerator  SpawnDelay(float delay){
        yield return new WaitForSeconds(delay);
        SpawnGold();
    }

    public override void SpawnGold(){
        for (int i = 0; i < _numberOfGolds; i++)
        {
        // Rolled per drop, so each of the five gets its own amount; the field ends up holding the
        // last roll.
        _randomGold = Random.Range(_minGold, _maxGold);

            //transform.position là thùng rương, tạo vị trí gold theo y, chi phối rangeY.
        float spawnY = transform.position.y - rangeY + Random.Range(-rangeY, rangeY);
            //tương tự, spawnX chi phối rangeX
        float spawnX = transform.position.x + Random.Range(-rangeX, rangeX);
            //tạo thành vec2 của x và y
        Vector2 spawnVec = new Vector2(spawnX, spawnY);

        soundManager.PlayChestSound(soundManager.chestSpawnGoldSound);

        var goldObject = Instantiate(goldPrefab, spawnVec, Quaternion.identity);

        Gold gold = goldObject.GetComponent<Gold>();

        if(gold != null ){
            gold.golds = _randomGold;
        }
        }
    }
}
