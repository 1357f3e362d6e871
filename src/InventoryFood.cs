/*
 * Four-slot food inventory on the player, with two UI layouts. AddFood stacks onto a slot that
 * already holds the same kind or claims the first empty slot, parenting a copy of that kind's
 * prefab under the slot background as its icon and wiring the slot's drop button. DropFood and the
 * button path lower the count and clear the slot at zero. Slot identity is read from the Food
 * component on foodPrefab. Key B or the UI buttons switch between a compact bottom bar and a
 * doubled, centered panel, and FoodSpawn reads isSetMiddle before dropping.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class InventoryFood : MonoBehaviour
{
    /// <summary>
    /// Start overwrites this with the Image on the parent of the first slot background, so an
    /// Inspector value is replaced.
    /// </summary>
    [SerializeField]
    private Image slotFoodBG;
    [SerializeField]
    private Image slotBG01;
    [SerializeField]
    private Image slotBG02;
    [SerializeField]
    private Image slotBG03;
    [SerializeField]
    private Image slotBG04;

    /// <summary>
    /// Cached in Start so the layout methods can rescale effect distances; a slot without Outline
    /// or Shadow leaves null here.
    /// </summary>
    private Outline outlineSlotBG01;
    private Outline outlineSlotBG02;
    private Outline outlineSlotBG03;
    private Outline outlineSlotBG04;
    private Shadow shadowSlotBG01;
    private Shadow shadowSlotBG02;
    private Shadow shadowSlotBG03;
    private Shadow shadowSlotBG04;

    [SerializeField]
    private GameObject cancelSetMiddleButton;
    [SerializeField]
    private GameObject setMiddleButton;
    /// <summary>
    /// Start fills this from the first four foodSlotsBG entries, so that array needs at least four
    /// elements.
    /// </summary>
    private Image[] foodImagesBG = new Image[4];

    /// <summary>
    /// Index i here pairs with foodSlot[i]: the slot icon is instantiated under foodSlotsBG[i] and
    /// removed as its child 0 when the count reaches zero.
    /// </summary>
    public GameObject[] foodSlotsBG;
    /// <summary>
    /// For each entry AddFood and the drop paths keep isFull true only while foodPrefab is set and
    /// itemCount is at least 1.
    /// </summary>
    public List<FoodSlot> foodSlot = new List<FoodSlot>();
    /// <summary>
    /// Text containers are moved and resized with their slot by the two layout methods.
    /// </summary>
    public RectTransform containerText01;
    public RectTransform containerText02;
    public RectTransform containerText03;
    public RectTransform containerText04;

    private Outline outlineContainerText01;
    private Outline outlineContainerText02;
    private Outline outlineContainerText03;
    private Outline outlineContainerText04;
    private Shadow shadowContainerText01;
    private Shadow shadowContainerText02;
    private Shadow shadowContainerText03;
    private Shadow shadowContainerText04;

    public RectTransform button01;
    public RectTransform button02;
    public RectTransform button03;
    public RectTransform button04;

    public enum FoodName
    {
        Watermelon,
        Strawberry,
        Orange,
        Blueberry
    }

    /// <summary>
    /// GetFoodPrefab returns these. Each needs a Food component whose foodName matches its kind,
    /// because FindExistingItem compares against that value.
    /// </summary>
    public GameObject watermelonPrefab;
    public GameObject strawberryPrefab;
    public GameObject orangePrefab;
    public GameObject blueberryPrefab;

    [System.Serializable]
    public class FoodSlot
    {
        public bool isFull;
        public GameObject foodPrefab;
        public int itemCount;
        public TextMeshProUGUI countText;
        public Button DropFood;
    }

    //for spawning food
    [SerializeField]
    private SpriteRenderer playerSpriteRenderer;
    [SerializeField]
    private Transform playerTransform;

    void Start()
    {
        for (int i = 0; i < 4; i++)
        {
            // Must run before the slotBG assignments below, which read from foodImagesBG.
            foodImagesBG[i] = foodSlotsBG[i].GetComponent<Image>();
        }

        // All four slot backgrounds are assumed to sit under this one panel, which the layout
        // methods move as a whole.
        slotFoodBG = foodSlotsBG[0].transform.parent.GetComponent<Image>();
        slotBG01 = foodImagesBG[0];
        slotBG02 = foodImagesBG[1];
        slotBG03 = foodImagesBG[2];
        slotBG04 = foodImagesBG[3];

        outlineContainerText01 = containerText01.GetComponent<Outline>();
        outlineContainerText02 = containerText02.GetComponent<Outline>();
        outlineContainerText03 = containerText03.GetComponent<Outline>();
        outlineContainerText04 = containerText04.GetComponent<Outline>();

        shadowContainerText01 = containerText01.GetComponent<Shadow>();
        shadowContainerText02 = containerText02.GetComponent<Shadow>();
        shadowContainerText03 = containerText03.GetComponent<Shadow>();
        shadowContainerText04 = containerText04.GetComponent<Shadow>();

        outlineSlotBG01 = slotBG01.GetComponent<Outline>();
        outlineSlotBG02 = slotBG02.GetComponent<Outline>();
        outlineSlotBG03 = slotBG03.GetComponent<Outline>();
        outlineSlotBG04 = slotBG04.GetComponent<Outline>();

        shadowSlotBG01 = slotBG01.GetComponent<Shadow>();
        shadowSlotBG02 = slotBG02.GetComponent<Shadow>();
        shadowSlotBG03 = slotBG03.GetComponent<Shadow>();
        shadowSlotBG04 = slotBG04.GetComponent<Shadow>();

        // The starting state is isSetMiddle false, so only the set-middle button should be
        // visible.
        cancelSetMiddleButton.SetActive(false);

        playerSpriteRenderer = GetComponentInChildren<SpriteRenderer>();
        playerTransform = GetComponent<Transform>();

    }

    void Update()
    {
        // B toggles the layout. Each target method also checks isSetMiddle, so a stray call is a
        // no-op.
        if (Input.GetKeyDown(KeyCode.B))
        {
            if (isSetMiddle)
            {
                SetBottomCenter();
            }
            else
            {
                SetMiddleCenter();
            }
        }
    }


    /// <summary>
    /// Drop-button handler bound by AddFood. It only lowers the count for that slot and spawns
    /// nothing in the world.
    /// </summary>
    private void DropFoodAtIndex(int index)
    {
        if(foodSlot[index].isFull)
        {
            foodSlot[index].itemCount--;
            foodSlot[index].countText.text = foodSlot[index].itemCount.ToString();

            if (foodSlot[index].itemCount == 0)
            {
                foodSlot[index].isFull = false;
                // Removes the icon AddFood instantiated, which is expected to be the slot's first
                // child.
                Destroy(foodSlotsBG[index].transform.GetChild(0).gameObject);
                foodSlot[index].foodPrefab = null;
            }
        }
    }



    /// <summary>
    /// Removes one of a food kind by name. It does nothing when no full slot holds that kind or the
    /// count is already zero.
    /// </summary>
    public void DropFood(FoodName foodName)
    {
        int index = FindExistingItem(foodName);

        if(index != -1 && foodSlot[index].itemCount > 0)
        {
            foodSlot[index].itemCount--;
            foodSlot[index].countText.text = foodSlot[index].itemCount.ToString();

            if(foodSlot[index].itemCount == 0)
            {
                foodSlot[index].isFull = false;
                Destroy(foodSlotsBG[index].transform.GetChild(0).gameObject);
                foodSlot[index].foodPrefab = null;
            }
        }


    }

    /// <summary>
    /// Example: with slots [Orange x2, empty, empty, empty], AddFood(Orange) makes slot 0 show 3,
    /// and AddFood(Strawberry) then claims slot 1 with count 1. When no slot matches and none is
    /// empty, nothing changes.
    /// </summary>
    public void AddFood(FoodName foodName)
    {
        int existingitemIndex = FindExistingItem(foodName);

        // Stacking is checked first, so one kind never occupies two slots while one of them is
        // still full.
        if(existingitemIndex != -1)
        {
            foodSlot[existingitemIndex].itemCount++;
            foodSlot[existingitemIndex].countText.text = foodSlot[existingitemIndex].itemCount.ToString();
            return;
        }

        for(int i = 0; i < foodSlot.Count; i++)
        {
            if(foodSlot[i].isFull == false)
            {
                foodSlot[i].isFull = true;
                foodSlot[i].itemCount = 1;
                foodSlot[i].foodPrefab = GetFoodPrefab(foodName);
                
                foodSlot[i].countText.GetComponent<TextMeshProUGUI>();
                foodSlot[i].countText.text = foodSlot[i].itemCount.ToString();

                // Passing false keeps the prefab's local position and scale relative to the slot,
                // rather than its world placement.
                Instantiate(foodSlot[i].foodPrefab, foodSlotsBG[i].transform, false);

                // Clears handlers left from an earlier occupant, so a reused slot's button does
                // not fire several drops per click.
                foodSlot[i].DropFood.onClick.RemoveAllListeners();
                // The loop breaks right after, so the shared loop variable i captured by this
                // lambda keeps this slot's index.
                foodSlot[i].DropFood.onClick.AddListener(() => DropFoodAtIndex(i));

                break;

            }


        }

    }

    /// <summary>
    /// Linear scan that returns the first full slot whose prefab's Food.foodName matches, or -1.
    /// Empty slots are skipped before foodPrefab is dereferenced.
    /// </summary>
    private int FindExistingItem(FoodName foodName)
    {
        for(int i = 0; i < foodSlot.Count; i++)
        {
            if(foodSlot[i].isFull == true && foodSlot[i].foodPrefab.GetComponent<Food>().foodName == foodName)
            {
                return i;
            }
        }

        return -1;
    }


    /// <summary>
    /// Any value outside the four listed kinds maps to null.
    /// </summary>
    private GameObject GetFoodPrefab(FoodName foodName)
    {
        switch (foodName)
        {
            case FoodName.Watermelon:
                return watermelonPrefab;
            case FoodName.Strawberry:
                return strawberryPrefab;
            case FoodName.Orange:
                return orangePrefab;
            case FoodName.Blueberry:
                return blueberryPrefab;
            default:
                return null;
        }
    }

    /// <summary>
    /// Shared layout flag, mirrored into GameManager.Instance.hasSetMiddleInventory by both layout
    /// methods.
    /// </summary>
    public bool isSetMiddle = false;
    /// <summary>
    /// Centered layout at double the bottom layout's scale: slots grow from 50 to 100, spacing from
    /// 55 to 110, effect distances from 0.75 to 1.5, and count font from 20 to 40.
    /// </summary>
    public void SetMiddleCenter()
    {

        if (isSetMiddle == false)
        {
            isSetMiddle = true;
            GameManager.Instance.hasSetMiddleInventory = true;

            // Anchoring both corners at (0.5, 0.5) with a zero offset pins the panel to its
            // parent's center at a fixed 450 by 170.
            slotFoodBG.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
            slotFoodBG.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
            slotFoodBG.rectTransform.anchoredPosition = Vector2.zero;
            slotFoodBG.rectTransform.sizeDelta = new Vector2(450f, 170f);


            // Slots sit 110 apart around 0. The outer edges fall at ±215 (165 + 50), inside the
            // panel's ±225 half-width, leaving a 10-unit margin.
            slotBG01.rectTransform.anchoredPosition = new Vector2(-165f, 25f);
            slotBG02.rectTransform.anchoredPosition = new Vector2(-55f, 25f);
            slotBG03.rectTransform.anchoredPosition = new Vector2(55f, 25f);
            slotBG04.rectTransform.anchoredPosition = new Vector2(165f, 25f);

            slotBG01.rectTransform.sizeDelta = new Vector2(100f, 100f);
            slotBG02.rectTransform.sizeDelta = new Vector2(100f, 100f);
            slotBG03.rectTransform.sizeDelta = new Vector2(100f, 100f);
            slotBG04.rectTransform.sizeDelta = new Vector2(100f, 100f);

            // Each slot spans y -25 to 75, and a 40-high label centered at -55 has its top at -35,
            // leaving a 10-unit gap under the slot.
            containerText01.anchoredPosition = new Vector2(-165f, -55f);
            containerText02.anchoredPosition = new Vector2(-55f, -55f);
            containerText03.anchoredPosition = new Vector2(55f, -55f);
            containerText04.anchoredPosition = new Vector2(165f, -55f);

            containerText01.sizeDelta = new Vector2(100f, 40f);
            containerText02.sizeDelta = new Vector2(100f, 40f);
            containerText03.sizeDelta = new Vector2(100f, 40f);
            containerText04.sizeDelta = new Vector2(100f, 40f);

            outlineSlotBG01.effectDistance = new Vector2(1.5f, -1.5f);
            outlineSlotBG02.effectDistance = new Vector2(1.5f, -1.5f);
            outlineSlotBG03.effectDistance = new Vector2(1.5f, -1.5f);
            outlineSlotBG04.effectDistance = new Vector2(1.5f, -1.5f);

            shadowSlotBG01.effectDistance = new Vector2(1.5f, -1.5f);
            shadowSlotBG02.effectDistance = new Vector2(1.5f, -1.5f);
            shadowSlotBG03.effectDistance = new Vector2(1.5f, -1.5f);
            shadowSlotBG04.effectDistance = new Vector2(1.5f, -1.5f);


            outlineContainerText01.effectDistance = new Vector2(1.5f, -1.5f);
            outlineContainerText02.effectDistance = new Vector2(1.5f, -1.5f);
            outlineContainerText03.effectDistance = new Vector2(1.5f, -1.5f);
            outlineContainerText04.effectDistance = new Vector2(1.5f, -1.5f);

            shadowContainerText01.effectDistance = new Vector2(1.5f, -1.5f);
            shadowContainerText02.effectDistance = new Vector2(1.5f, -1.5f);
            shadowContainerText03.effectDistance = new Vector2(1.5f, -1.5f);
            shadowContainerText04.effectDistance = new Vector2(1.5f, -1.5f);


            // Every count label gets the same size, whether the slot is full or not.
            for (int i = 0; i < foodSlot.Count; i++)
            {
                if (foodSlot[i].isFull)
                {
                    foodSlot[i].countText.fontSize = 40f;
                }
                else
                {
                    foodSlot[i].countText.fontSize = 40f;
                }
            }


            // Only the button that leaves the current layout stays visible.
            cancelSetMiddleButton.SetActive(true);
            setMiddleButton.SetActive(false);

        }

    }

    /// <summary>
    /// Restores the compact bar: anchored at bottom center with its pivot raised 92.5 units, at 225
    /// by 85.
    /// </summary>
    public void SetBottomCenter()
    {
        if (isSetMiddle == true)
        {
            isSetMiddle = false;
            GameManager.Instance.hasSetMiddleInventory = false;

            slotFoodBG.rectTransform.anchorMin = new Vector2(0.5f, 0f);
            slotFoodBG.rectTransform.anchorMax = new Vector2(0.5f, 0f);
            slotFoodBG.rectTransform.anchoredPosition = new Vector2(0f, 92.5f);
            slotFoodBG.rectTransform.sizeDelta = new Vector2(225f, 85f);


            // Slots sit 55 apart, spanning ±107.5 within the panel's ±112.5 half-width, a 5-unit
            // margin that is half the centered layout's.
            slotBG01.rectTransform.anchoredPosition = new Vector2(-82.5f, 12.5f);
            slotBG02.rectTransform.anchoredPosition = new Vector2(-27.5f, 12.5f);
            slotBG03.rectTransform.anchoredPosition = new Vector2(27.5f, 12.5f);
            slotBG04.rectTransform.anchoredPosition = new Vector2(82.5f, 12.5f);

            slotBG01.rectTransform.sizeDelta = new Vector2(50f, 50f);
            slotBG02.rectTransform.sizeDelta = new Vector2(50f, 50f);
            slotBG03.rectTransform.sizeDelta = new Vector2(50f, 50f);
            slotBG04.rectTransform.sizeDelta = new Vector2(50f, 50f);

            containerText01.anchoredPosition = new Vector2(-82.5f, -27.5f);
            containerText02.anchoredPosition = new Vector2(-27.5f, -27.5f);
            containerText03.anchoredPosition = new Vector2(27.5f, -27.5f);
            containerText04.anchoredPosition = new Vector2(82.5f, -27.5f);

            containerText01.sizeDelta = new Vector2(50f, 20f);
            containerText02.sizeDelta = new Vector2(50f, 20f);
            containerText03.sizeDelta = new Vector2(50f, 20f);
            containerText04.sizeDelta = new Vector2(50f, 20f);

            // Slot outline and shadow distances drop back to 0.75 to match the halved size.
            outlineSlotBG01.effectDistance = new Vector2(0.75f, -0.75f);
            outlineSlotBG02.effectDistance = new Vector2(0.75f, -0.75f);
            outlineSlotBG03.effectDistance = new Vector2(0.75f, -0.75f);
            outlineSlotBG04.effectDistance = new Vector2(0.75f, -0.75f);

            shadowSlotBG01.effectDistance = new Vector2(0.75f, -0.75f);
            shadowSlotBG02.effectDistance = new Vector2(0.75f, -0.75f);
            shadowSlotBG03.effectDistance = new Vector2(0.75f, -0.75f);
            shadowSlotBG04.effectDistance = new Vector2(0.75f, -0.75f);

            for (int i = 0; i < foodSlot.Count; i++)
            {
                if (foodSlot[i].isFull)
                {
                    foodSlot[i].countText.fontSize = 20f;
                }
                else
                {
                    foodSlot[i].countText.fontSize = 20f;
                }
            }

            // Swaps the buttons back so only set-middle is offered.
            cancelSetMiddleButton.SetActive(false);
            setMiddleButton.SetActive(true);
        }

    }


}
