/*
 * Runs a shop that opens while the player is inside this object's trigger and closes when they
 * leave. SelectItem maps a button index from 0 to 7 to an item, price and name, moves the
 * selection highlight and shows that item's description. BuyItem checks the player's gold and the
 * item's own rules, applies the effect, takes the gold, refreshes the UI and shows a timed
 * message. A failed purchase closes the shop through FailedBuy and charges nothing. The player
 * reference comes from the trigger, so entering must come before buying; purchase state lives in
 * GameManager flags.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Shop : MonoBehaviour
{
    public GameObject shopUI;
    public Image goldMessage;
    public Image successBuyMessage;
    public Image healthFullMessage;
    public Image haveSuccessBuyMessage;

    public TextMeshProUGUI successMessageText;
    public TextMeshProUGUI healthFullMessageText;
    public TextMeshProUGUI haveSuccessMessageText;

    [SerializeField] private Button[] _shopButtons;

    [SerializeField] private SoundManager _soundManager;

    private Player player;
    /// <summary>
    /// The enum order matches SelectItem's case numbers, and BuyItem casts the item to int to index
    /// _shopButtons, so the buttons and description panels must be in this same order.
    /// </summary>
    public enum ShopItems { ElixirOfVitality, RevitalizingElixir, HealingPotion, UnknownFragment, Orange, Watermelon, Strawberry, Blueberry }
    private ShopItems currentSelectedItem;
    /// <summary>
    /// Stays 0 until an item is selected, which BuyItem reads as nothing selected.
    /// </summary>
    public double currentItemCost;
    public string currentItemName;

    /// <summary>
    /// Starts true; the exit handler only closes an open shop, so leaving after FailedBuy plays no
    /// second close sound.
    /// </summary>
    private bool isClosed = true;

    [SerializeField] private List<GameObject> _descriptionPanels;

    private InventoryFood inventoryFood;

    void Start()
    {
        _soundManager.GetComponent<SoundManager>();
        
        shopUI.SetActive(false);
        goldMessage.gameObject.SetActive(false);
        successBuyMessage.gameObject.SetActive(false);

        foreach (GameObject panel in _descriptionPanels)
        {
            panel.SetActive(false);
        }
        
        // Needs a Player-tagged object with an InventoryFood component to exist when Start runs.
        inventoryFood = GameObject.FindGameObjectWithTag("Player").GetComponent<InventoryFood>();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            // This is the only place player is set, which BuyItem depends on.
            player = other.GetComponent<Player>();
            if (player != null)
            {
                UIManager.Instance.OpenShop(player.golds);
            }
            // The shop opens even if the tagged object has no Player component; only the gold
            // display is skipped.
            OpenShop();
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Player") && !isClosed)
        {
            CloseShop();
        }
    }

    public void OpenShop()
    {
        shopUI.SetActive(true);
        _soundManager.PlayShopSound(_soundManager.shopOpenSound);
        isClosed = false;
        GameManager.Instance.hasShopMode = true;
    }

    public void CloseShop()
    {
        shopUI.SetActive(false);
        _soundManager.PlayShopSound(_soundManager.shopCloseSound);
        isClosed = true;
        GameManager.Instance.hasShopMode = false;
    }

    /// <summary>
    /// Expects to be called from a UI button click: the logging below reads the currently selected
    /// object, and item must also be a valid index into _descriptionPanels.
    /// </summary>
    public void SelectItem(int item)
    {
        Debug.Log(EventSystem.current.currentSelectedGameObject.name);
        Debug.Log(EventSystem.current.currentSelectedGameObject.GetComponentInChildren<TextMeshProUGUI>().text);
        
        Debug.Log("Select Item : " + item);
        switch (item)
        {
            case 0:
                // The highlight positions form a 4 by 2 grid, x at -375, -125, 125 and 375, with
                // items 0 to 3 at y -175 and items 4 to 7 at y -425; item 5 lands at (-125, -425).
                UIManager.Instance.UpdateSelection(-375, -175);
                currentSelectedItem = ShopItems.ElixirOfVitality;
                currentItemCost = 5000;
                currentItemName = "Elixir of Vitality";
                _soundManager.PlayShopSound(_soundManager.shopSelectItemSound);
                break;
            case 1:
                UIManager.Instance.UpdateSelection(-125, -175);
                currentSelectedItem = ShopItems.RevitalizingElixir;
                currentItemCost = 1000;
                currentItemName = "Revitalizing Elixir";
                _soundManager.PlayShopSound(_soundManager.shopSelectItemSound);
                break;
            case 2:
                UIManager.Instance.UpdateSelection(125, -175);
                currentSelectedItem = ShopItems.HealingPotion;
                currentItemCost = 100;
                currentItemName = "Healing Potion";
                _soundManager.PlayShopSound(_soundManager.shopSelectItemSound);
                break;
            case 3:
                UIManager.Instance.UpdateSelection(375, -175);
                currentSelectedItem = ShopItems.UnknownFragment;
                currentItemCost = 1000000;
                currentItemName = "Unknown Fragment";
                _soundManager.PlayShopSound(_soundManager.shopSelectItemSound);
                break;
            case 4:
                UIManager.Instance.UpdateSelection(-375, -425);
                currentSelectedItem = ShopItems.Orange;
                currentItemCost = 30;
                currentItemName = "Orange";
                _soundManager.PlayShopSound(_soundManager.shopSelectItemSound);
                break;
            case 5:
                UIManager.Instance.UpdateSelection(-125, -425);
                currentSelectedItem = ShopItems.Watermelon;
                currentItemCost = 50;
                currentItemName = "Watermelon";
                _soundManager.PlayShopSound(_soundManager.shopSelectItemSound);
                break;
            case 6:
                UIManager.Instance.UpdateSelection(125, -425);
                currentSelectedItem = ShopItems.Strawberry;
                currentItemCost = 25;
                currentItemName = "Strawberry";
                _soundManager.PlayShopSound(_soundManager.shopSelectItemSound);
                break;
            case 7:
                UIManager.Instance.UpdateSelection(375, -425);
                currentSelectedItem = ShopItems.Blueberry;
                currentItemCost = 25;
                currentItemName = "Blueberry";
                _soundManager.PlayShopSound(_soundManager.shopSelectItemSound);
                break;
        }

        // Hides every description before showing the chosen one, so only one is visible at a time.
        foreach (GameObject panel in _descriptionPanels)
        {
            panel.SetActive(false);
        }
        
        _descriptionPanels[item].SetActive(true);
    }

    public void CloseDescriptionPanel()
    {
        foreach (GameObject panel in _descriptionPanels)
        {
            panel.SetActive(false);
        }
    }
    
    public void BuyItem()
    {
        // Nothing is bought before an item is selected.
        if (currentItemCost == 0) return;
        // Equal gold is enough: 100 gold buys the 100-gold Healing Potion and leaves 0.
        if (player.golds >= currentItemCost)
        {
            // Item Pertama : Elixir of Vitality
            if (currentSelectedItem == ShopItems.ElixirOfVitality)
            {
                // A one-time purchase: once maxHealthSize6 is set, later attempts show the
                // already-purchased message and cost nothing.
                if (GameManager.Instance.maxHealthSize6)
                {
                    FailedBuy();
                    StartCoroutine(ShowHaveSuccessBuyMessage(1.5f));
                    return;
                }
                else
                {
                    GameManager.Instance.maxHealthSize6 = true;
                    shopUI.SetActive(false);
                }
            }
            
            // Item Kedua : Revitalizing Elixir
            if (currentSelectedItem == ShopItems.RevitalizingElixir)
            {
                // Refills to the highest unlocked cap, checked from 10 down, with 5 as the base
                // cap needing no flag. Health 4 with caps 6 and 7 unlocked skips the 10, 9 and 8
                // checks and is set to 7; health already at the top cap falls through to the
                // health-full message.
                if(player.Health < 10 && GameManager.Instance.maxHealthSize10)
                {
                    player.Health = 10;
                    UIManager.Instance.UpdateLives(player.Health);
                    shopUI.SetActive(false);
                }
                else if(player.Health < 9 && GameManager.Instance.maxHealthSize9)
                {
                    player.Health = 9;
                    UIManager.Instance.UpdateLives(player.Health);
                    shopUI.SetActive(false);
                }
                else if(player.Health < 8 && GameManager.Instance.maxHealthSize8)
                {
                    player.Health = 8;
                    UIManager.Instance.UpdateLives(player.Health);
                    shopUI.SetActive(false);
                }
                else if(player.Health < 7 && GameManager.Instance.maxHealthSize7)
                {
                    player.Health = 7;
                    UIManager.Instance.UpdateLives(player.Health);
                    shopUI.SetActive(false);
                }
                else if(player.Health < 6 && GameManager.Instance.maxHealthSize6)
                {
                    player.Health = 6;
                    UIManager.Instance.UpdateLives(player.Health);
                    shopUI.SetActive(false);
                }
                else if(player.Health < 5)
                {
                    player.Health = 5;
                    UIManager.Instance.UpdateLives(player.Health);
                    shopUI.SetActive(false);
                }
                else
                {
                    FailedBuy();
                    StartCoroutine(ShowHealthFullMessage(1.5f));
                    return;
                }
            }
            
            // Item Ketiga : Healing Potion
            if(currentSelectedItem == ShopItems.HealingPotion)
            {
                // Heals through HealthPickup while health is below any unlocked cap, checked from
                // the base cap of 5 upward; health 5 with cap 6 unlocked matches the second
                // branch.
                if(player.Health < 5)
                {
                    player.HealthPickup();
                }
                else if(player.Health < 6 && GameManager.Instance.maxHealthSize6)
                {
                    player.HealthPickup();
                }
                else if(player.Health < 7 && GameManager.Instance.maxHealthSize7)
                {
                    player.HealthPickup();
                }
                else if (player.Health < 8 && GameManager.Instance.maxHealthSize8)
                {
                    player.HealthPickup();
                }
                else if(player.Health < 9 && GameManager.Instance.maxHealthSize9)
                {
                    player.HealthPickup();
                }
                else if(player.Health < 10 && GameManager.Instance.maxHealthSize10)
                {
                    player.HealthPickup();
                }
                else
                {
                    FailedBuy();
                    StartCoroutine(ShowHealthFullMessage(1.5f));
                    return;
                }
            }
            
            // Item Keempat : Unknown Fragment
            if (currentSelectedItem == ShopItems.UnknownFragment)
            {
                if (GameManager.Instance.hasHavingUnknownFragment)
                {
                    FailedBuy();
                    StartCoroutine(ShowHaveSuccessBuyMessage(1.5f));
                    return;
                }
                else
                {
                    GameManager.Instance.hasHavingUnknownFragment = true;
                    shopUI.SetActive(false);
                }
            }
            
            // Item Kelima : Orange
            if (currentSelectedItem == ShopItems.Orange)
            {
                // The shown code places no limit on food purchases, so they succeed whenever the
                // gold is enough.
                inventoryFood.AddFood(InventoryFood.FoodName.Orange);
            }
            
            // Item Keenam : Watermelon
            if (currentSelectedItem == ShopItems.Watermelon)
            {
                inventoryFood.AddFood(InventoryFood.FoodName.Watermelon);
            }
            
            // Item Ketujuh : Strawberry
            if (currentSelectedItem == ShopItems.Strawberry)
            {
                inventoryFood.AddFood(InventoryFood.FoodName.Strawberry);
            }
            
            // Item Kedelapan : Blueberry
            if (currentSelectedItem == ShopItems.Blueberry)
            {
                inventoryFood.AddFood(InventoryFood.FoodName.Blueberry);
            }
            
            // Gold is taken only after the effect, so every early return above leaves the balance
            // untouched.
            player.golds -= currentItemCost;
            
            UIManager.Instance.UpdateGoldCount(player.golds);
            // Passes the new balance to UIManager.OpenShop, as entering the trigger does.
            UIManager.Instance.OpenShop(player.golds);
            
            Debug.Log("Purchased Item : " + currentItemName);
            Debug.Log("Remaining Golds : " + player.golds);
            _soundManager.PlayShopSound(_soundManager.shopSuccessBuySound);
            StartCoroutine(ShowSuccessBuyMessage(1.5f));

            // Disables the buttons of the two one-time items, relying on their enum values, 0 and
            // 3, matching their button positions.
            if (currentSelectedItem == ShopItems.UnknownFragment || currentSelectedItem == ShopItems.ElixirOfVitality)
            {
                _shopButtons[(int)currentSelectedItem].interactable = false;
            }
        }
        else
        {
            Debug.Log("You don't have enough golds");
            FailedBuy();
            StartCoroutine(ShowGoldMessage(2));
        }
        
    }

    /// <summary>
    /// Closes the shop like CloseShop but with the failure sound; since only OnTriggerEnter2D opens
    /// it, the player must leave and re-enter to reopen it.
    /// </summary>
    private void FailedBuy()
    {
        _soundManager.PlayShopSound(_soundManager.shopFailedBuySound);
        shopUI.SetActive(false);
        isClosed = true;
        GameManager.Instance.hasShopMode = false;
    }

    /// <summary>
    /// Each message coroutine shows its message, waits waitTime scaled seconds and hides it; the
    /// gold message gets 2 seconds and the others 1.5.
    /// </summary>
    public IEnumerator ShowGoldMessage(float waitTime)
    {
        goldMessage.gameObject.SetActive(true);
        yield return new WaitForSeconds(waitTime);
        goldMessage.gameObject.SetActive(false);
    }

    public IEnumerator ShowSuccessBuyMessage(float waitTime)
    {
        successBuyMessage.gameObject.SetActive(true);
        // Uses the item name as it was when the coroutine started.
        successMessageText.text = "You have purchased " + currentItemName;
        yield return new WaitForSeconds(waitTime);
        successBuyMessage.gameObject.SetActive(false);
    }

    public IEnumerator ShowHealthFullMessage(float waitTime)
    {
        healthFullMessage.gameObject.SetActive(true);
        healthFullMessageText.text = "Health is full!";
        yield return new WaitForSeconds(waitTime);
        healthFullMessage.gameObject.SetActive(false);
    }
    
    public IEnumerator ShowHaveSuccessBuyMessage(float waitTime)
    {
        haveSuccessBuyMessage.gameObject.SetActive(true);
        haveSuccessMessageText.text = "You have already\npurchased\n" + currentItemName;
        yield return new WaitForSeconds(waitTime);
        haveSuccessBuyMessage.gameObject.SetActive(false);
    }
    
}
