/*
 * Player key inventory: isFull[i] marks whether keySlots[i] already holds a key sprite.
 */
using UnityEngine;

public class InventoryKey : MonoBehaviour
{
    public bool[] isFull;
    public GameObject[] keySlots;
    public delegate void OnInventoryChanged();
}
