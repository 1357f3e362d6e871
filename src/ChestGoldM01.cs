/*
 * Keeps the base chest behaviour unchanged: one gold drop one second after opening.
 */
using UnityEngine;

public class ChestGoldM01 : Chest
{
    public override void OpenChest(){
        base.OpenChest();
    }
}
