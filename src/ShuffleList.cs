/*
 * Returns a new list holding the input's items in random order, moving a randomly chosen remaining
 * item across at each step, so the input list keeps its order.
 */
using System;
using System.Collections.Generic;

public abstract class ShuffleList
{
    public static List<E> ShuffleListItems<E>(List<E> inputList)
    {
        List<E> originalList = new List<E>();
        originalList.AddRange(inputList);
        List<E> randomList = new List<E>();

        System.Random random = new System.Random();
        int randomIndex = 0;
        while (originalList.Count > 0)
        {
            randomIndex = random.Next(0, originalList.Count);
            randomList.Add(originalList[randomIndex]);
            originalList.RemoveAt(randomIndex);
        }

        return randomList;
    }
}
