/*
 * Editor-creatable asset that stores a list of Question entries.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New Quiz", menuName = "QuizData")]
public class QuizData : ScriptableObject
{
    public List<Question> questions;
}
