/*
 * Holds a gold amount, zeroed on Start and settable through the GoldReward property or
 * SetGoldReward.
 */
using UnityEngine;

public class QuizReward : MonoBehaviour
{
    private double goldReward;
    public double GoldReward { get => goldReward; set => goldReward = value; }
    
    void Start()
    {
        goldReward = 0;
    }
    
    public void SetGoldReward(double goldReward)
    {
        this.goldReward = goldReward;
    }
    
}
