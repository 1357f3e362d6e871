/*
 * Data for one quiz question; QuizUI shows the text, image, video or audio field that matches
 * questionType, and correctAnswer scores only on an exact match with an answers entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;

[Serializable]
public class Question
{
    public string questionInfo;
    public List<string> answers;
    public string correctAnswer;
    public QuestionType questionType;
    public Sprite questionImage;
    public AudioClip questionAudioClip;
    public VideoClip questionVideoClip;
}
