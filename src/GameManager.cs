/*
 * Scene-wide singleton holding progress flags that pickups, tutorials and UI read and write; it
 * also toggles a quiz mode over the options screen. Awake stores the instance and caches the
 * tagged Player, so other scripts should use Instance only after this Awake has run. Every flag
 * starts false.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Each GameManager's Awake overwrites this, so the most recently awakened instance wins.
    /// </summary>
    private static GameManager _instance;

    public static GameManager Instance
    {
        get
        {
            // A missing instance is logged, and null is still returned to the caller.
            if (_instance == null)
            {
                Debug.LogError("GameManager is null");
            }

            return _instance;
        }
    }

    /// <summary>
    /// Set once in Awake; outside code can read it but not replace it.
    /// </summary>
    public Player Player { get; private set; } // Auto implement
    public bool hasPlayerMove { get; set; }

    public bool hasPlayerJump { get; set; }

    public bool hasFinishProlog { get; set; }

    public bool hasFinishIntroChapter1 { get; set; }


    public bool hasStartMoveTutorial { get; set; }
    public bool hasFinishMoveTutorial { get; set; }

    public bool hasStartOptionsTutorial { get; set; }
    public bool hasFinishOptionsTutorial { get; set; }

    public bool hasStartInventoryTutorial { get; set; }
    public bool hasFinishInventoryTutorial { get; set; }

    public bool hasStartFoodTutorial { get; set; }
    public bool hasPickUpFoodTutorial { get; set; }
    public bool hasGiveFoodTutorial { get; set; }
    public bool hasFinishFoodTutorial { get; set; }

    public bool hasStartGoldTutorial { get; set; }
    public bool hasFinishGoldTutorial { get; set; }

    public bool hasStartAttackTutorial { get; set; }
    public bool hasFinishAttackTutorial { get; set; }

    public bool hasStartJumpTutorial { get; set; }
    public bool hasFinishJumpTutorial { get; set; }

    public bool hasOptionsWithQuizMode { get; set; }

    public bool hasStartHurtTutorial { get; set; }
    public bool hasGetHurtTutorial { get; set; }
    public bool hasHealPickUpTutorial { get; set; }
    public bool hasFinishHurtTutorial { get; set; }

    public bool hasCheckFinishTutorial { get; set; }
    public bool hasAllFinishTutorial { get; set; }

    public bool hasQuizMode { get; set; }
    public bool hasFirstInteractRubah { get; set; }



    public bool hasKeyToOpenLockDoor { get; set; }
    public bool hasKeyToOpenEnterDoor { get; set; }
    public bool hasKeyToOpenExitDoor { get; set; }
    
    public bool hasKeyToOpenTreasureChamber { get; set; }
    public bool hasMysteriousKey { get; set; }
    
    public bool hasKeytoOpenChestS { get; set; }
    public bool hasKeytoOpenChestVS { get; set; }
    public bool hasKeytoOpenChest { get; set; }

    public bool hasKeyActivatePlatformA { get; set; }
    public bool hasKeyActivatePlatformB { get; set; }


    public bool hasShopMode { get; set; }
    public bool hasSetMiddleInventory { get; set; }
    public bool hasOptionsMode { get; set; }

    /// <summary>
    /// Each flag raises the health level below which HealthItem still heals, e.g. maxHealthSize7
    /// lets a pickup heal at health 6.
    /// </summary>
    public bool maxHealthSize6 {get; set;}
    public bool maxHealthSize7 {get; set;}
    public bool maxHealthSize8 {get; set;}
    public bool maxHealthSize9 {get; set;}
    public bool maxHealthSize10 {get; set;}

    public bool hewanRubah {get; set;}

    public bool hasHavingUnknownFragment {get;set;}
    private void Awake()
    {
        _instance = this;
        // Needs an object tagged "Player" with a Player component present in the scene at Awake.
        this.Player = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
    }
    
    public void EnterOptionWithQuizMode()
    {
        // The guard makes repeated calls harmless, because the state only flips from off to on
        // here.
        if(!hasOptionsWithQuizMode)
        {
            hasOptionsWithQuizMode = true;
            hasQuizMode = true;
            // A timeScale of 1 resumes time-scaled updates while the quiz panels are shown.
            Time.timeScale = 1f;
            UIManager.Instance.SetPanelActive(UIManager.Instance.rubahLearning);
            UIManager.Instance.SetPanelActive(UIManager.Instance.rubahPanelLearning);
        }
    }

    public void ExitOptionWithQuizMode()
    {
        // Mirrors EnterOptionWithQuizMode: it clears both flags, sets timeScale to 0 so
        // time-scaled motion freezes again, and hides the same two panels.
        if(hasOptionsWithQuizMode)
        {
            hasOptionsWithQuizMode = false;
            hasQuizMode = false;
            Time.timeScale = 0f;
            UIManager.Instance.SetPanelInactive(UIManager.Instance.rubahLearning);
            UIManager.Instance.SetPanelInactive(UIManager.Instance.rubahPanelLearning);
        }
    }
    


}
