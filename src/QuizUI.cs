/*
 * Shows the quiz and passes clicks back to QuizManager, which drives it. SetUp swaps the start
 * menu for the quiz panel, IndexQuestion resets the question counter, and SetQuestion shows each
 * question in the widget for its type and fills shuffled answers into the buttons. Each button's
 * name carries its answer text; a click sends that name to QuizManager.Answer and colours the
 * button by the result. The isAnswered flag blocks further clicks until the next SetQuestion, and
 * the exposed texts and panels are written by QuizManager.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class QuizUI : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI headerQuestionTypeText;
    [SerializeField] private TextMeshProUGUI questionIndexText;
    [SerializeField] private QuizManager quizManager;
    [SerializeField] private TextMeshProUGUI questionText;
    [SerializeField] private TextMeshProUGUI gradeText;
    [SerializeField] private TextMeshProUGUI timerText;
    [SerializeField] private TextMeshProUGUI quizEndWarningText;
    [SerializeField] private TextMeshProUGUI correctlyAnswerText;

    [SerializeField] private UnityEngine.Video.VideoPlayer questionVideo;
    [SerializeField] private Image questionImage;
    [SerializeField] private AudioSource questionAudio;
    [SerializeField] private List<Button> answerButtons;
    [SerializeField] private Color normalColor;
    [SerializeField] private Color trueColor;
    [SerializeField] private Color falseColor;
    [SerializeField] private List<Image> attemptsImages;

    [SerializeField] private GameObject startMenuQuizPanel;
    [SerializeField] private GameObject quizPanel;
    [SerializeField] private GameObject quizEndWarningPanel;
    [SerializeField] private GameObject finishQuizPanel;
    
    [SerializeField] private Button startQuizButton;

    Player player;
    Question question;
    /// <summary>
    /// True after the first click on the current question, so one question cannot be answered
    /// twice.
    /// </summary>
    bool isAnswered;
    /// <summary>
    /// Cached clip length that sets the replay interval in PlayAudio.
    /// </summary>
    float audioLength;

    public TextMeshProUGUI finalGradeText;

    /// <summary>
    /// Zero after IndexQuestion and incremented in SetQuestion, so the first question shows as 1.
    /// </summary>
    int currentQuestionIndex;
    int totalQuestion;

    
    public TextMeshProUGUI GradeText => gradeText;
    public TextMeshProUGUI TimerText => timerText;
    public TextMeshProUGUI QuizEndWarningText => quizEndWarningText;
    public TextMeshProUGUI CorrectlyAnswerText => correctlyAnswerText;
    
    public GameObject QuizPanel => quizPanel;
    public GameObject QuizEndWarningPanel => quizEndWarningPanel;
    public GameObject FinishQuizPanel => finishQuizPanel;

    void Awake()
    {
        foreach(var button in answerButtons)
        {
            // Each loop pass captures its own button, so every listener reports the button that
            // was clicked.
            button.onClick.AddListener(() => onClick(button));
        }
    }

    void Start()
    {
        QuizEndWarningPanel.SetActive(false);
        quizPanel.SetActive(false);
        finishQuizPanel.SetActive(false);
    }

    public void SetUp()
    {
        startMenuQuizPanel.SetActive(false);
        quizPanel.SetActive(true);
    }
    public void IndexQuestion()
    {
        currentQuestionIndex = 0;
        totalQuestion = quizManager.GetTotalQuestions();
        
        UpdateQuestionIndexText();
    }

    void UpdateQuestionIndexText()
    {
        // With 10 questions the first one shows "Soal" over "1 dari 10".
        questionIndexText.text = string.Format("Soal \n{0} dari {1}", currentQuestionIndex, totalQuestion);
    }

    public void SetQuestion(Question question)
    {
        this.question = question;
        // Stops the replay loop of the previous question.
        StopAllCoroutines();

        // Each case activates only the widget for its type and hides the others; a type outside
        // these four leaves the previous widgets as they were.
        switch (question.questionType)
        {
            case QuestionType.Text:
                headerQuestionTypeText.text = "Kuis Trivia";
                questionText.gameObject.SetActive(true);
                questionText.text = question.questionInfo;
                questionVideo.gameObject.SetActive(false);
                questionImage.gameObject.SetActive(false);
                questionAudio.gameObject.SetActive(false);
                break;
            case QuestionType.Image:
                headerQuestionTypeText.text = "Kuis Tebak Gambar";
                questionText.gameObject.SetActive(false);
                questionVideo.gameObject.SetActive(false);
                questionImage.gameObject.SetActive(true);
                questionAudio.gameObject.SetActive(false);
                questionImage.sprite = question.questionImage;
                break;
            case QuestionType.Video:
                headerQuestionTypeText.text = "Kuis Tebak Video";
                questionText.gameObject.SetActive(false);
                questionVideo.gameObject.SetActive(true);
                questionImage.gameObject.SetActive(false);
                questionAudio.gameObject.SetActive(false);
                questionVideo.clip = question.questionVideoClip;
                questionVideo.Play();
                break;
            case QuestionType.Audio:
                headerQuestionTypeText.text = "Kuis Tebak Suara";
                questionText.gameObject.SetActive(false);
                questionVideo.gameObject.SetActive(false);
                questionImage.gameObject.SetActive(false);
                questionAudio.gameObject.SetActive(true);
                audioLength = question.questionAudioClip.length;
                StartCoroutine(PlayAudio());
                break;
        }

        // Shuffles a copy, so question.answers keeps its stored order.
        List<string> answers = ShuffleList.ShuffleListItems<string>(question.answers);

        // The question needs at least as many answers as there are buttons; answers beyond the
        // button count are not shown.
        for (int i = 0; i < answerButtons.Count; i++)
        {
            answerButtons[i].GetComponentInChildren<TextMeshProUGUI>().text = answers[i];
            // The name is the value onClick passes to QuizManager.Answer for the comparison with
            // correctAnswer.
            answerButtons[i].name = answers[i];
            // Clears the true or false colour left from the previous question.
            answerButtons[i].GetComponent<Image>().color = normalColor;
        }
        
        currentQuestionIndex++;
        UpdateQuestionIndexText();
        
        isAnswered = false;
    }

    void onClick(Button button)
    {
        // Clicks are ignored once the round is over, for example while the end warning is showing.
        if(quizManager.GameStatus == GameStatus.Playing)
        {
            if (!isAnswered)
            {
                isAnswered = true;
                // The true or false colour stays until the next SetQuestion resets it.
                if (quizManager.Answer(button.name))
                {
                    button.GetComponent<Image>().color = trueColor;
                }
                else
                {
                    button.GetComponent<Image>().color = falseColor;
                }
            }
            
        }
    }

    /// <summary>
    /// Repeats the clip every clip length plus 0.5 seconds while the current question is an Audio
    /// question and the round is still playing.
    /// </summary>
    IEnumerator PlayAudio()
    {
        if (question.questionType == QuestionType.Audio)
        {
            questionAudio.PlayOneShot(question.questionAudioClip);
            yield return new WaitForSeconds(audioLength + 0.5f);
            // The replay loop stops on its own once the round leaves the Playing state.
            if (quizManager.GameStatus == GameStatus.Playing)
                StartCoroutine(PlayAudio());
        }
        else
        {
            StopCoroutine(PlayAudio());
            yield return null;
        }
    }

    public void UpdateAttempts(int attempts)
    {
        // With 5 images and 3 attempts left, images 0 to 2 are shown and 3 and 4 are hidden.
        for (int i = 0; i < attemptsImages.Count; i++)
        {
            if (i < attempts)
            {
                attemptsImages[i].gameObject.SetActive(true);
            }
            else
            {
                attemptsImages[i].gameObject.SetActive(false);
            }
        }
    }
}
