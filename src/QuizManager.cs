/*
 * Runs a timed multiple-choice round over the question bank in quizData and awards gold at the
 * end. StartQuizPreTest or StartQuizPostTest sets the quiz type and calls StartQuiz, which copies
 * the bank, resets the grade, five attempts and the timer, and draws the first question. QuizUI
 * passes each click to Answer, which scores it and draws the next question half a second later
 * without repeats. The round ends when attempts reach zero, the bank runs out or the timer hits
 * zero; each path sets GameOver and shows the end warning a second later. QuizEnd then turns the
 * grade into a percentage and a gold reward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuizManager : MonoBehaviour
{
    [SerializeField] private QuizUI quizUI;
    [SerializeField] private QuizData quizData;

    [SerializeField] private List<Question> questions;
    [SerializeField] private int grade;
    [SerializeField] private int attempts;
    /// <summary>
    /// 5 * 60 gives a 300-second round.
    /// </summary>
    [SerializeField] private float timeLimit = 5 * 60f;
    [SerializeField] private float timeLeft;
    Question selectedQuestion;

    GameStatus gameStatus;
    QuizType quizType;
    
    Player player;
    double goldReward;
    /// <summary>
    /// Gold held when the round started, so the final text can show the balance before the reward
    /// is added.
    /// </summary>
    double currentGold;
    
    public GameStatus GameStatus => gameStatus;

    

    void Awake()
    {
        // Starting in GameOver keeps Update from running the timer before StartQuiz is called.
        gameStatus = GameStatus.GameOver;
    }

    void Start()
    {
        // Needs an object tagged Player with a Player component to exist when Start runs.
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
    }

    public void StartQuiz()
    {
        timeLeft = timeLimit;
        grade = 0;
        attempts = 5;
        quizUI.GradeText.text = string.Format("Benar: \n{0}", grade);

        // A fresh copy is needed because SelectQuestion removes drawn questions, and
        // quizData.questions must stay whole for the totals shown at the end.
        questions = new List<Question>();
        questions.AddRange(quizData.questions);

        quizUI.SetUp();
        // Called before SelectQuestion so GetTotalQuestions still sees the full bank; after the
        // first draw it would report one fewer.
        quizUI.IndexQuestion();
        
        SelectQuestion();

        gameStatus = GameStatus.Playing;
        quizUI.UpdateAttempts(attempts);
        // Gold snapshot taken here and shown later as the earlier balance.
        currentGold = player.golds;
    }

    public void StartQuizPreTest()
    {
        quizType = QuizType.PreTest;
        StartQuiz();
    }
    
    public void StartQuizPostTest()
    {
        quizType = QuizType.PostTest;
        StartQuiz();
    }

    void Update()
    {
        if (gameStatus == GameStatus.Playing)
        {
            SetTimer();
        }
    }

    public int GetTotalQuestions()
    {
        return questions.Count;
    }

    private void SelectQuestion()
    {
        // The int overload of Random.Range excludes the maximum, so index is always valid.
        int index = UnityEngine.Random.Range(0, questions.Count);
        selectedQuestion = questions[index];

        quizUI.SetQuestion(selectedQuestion);

        // Removing the drawn question stops repeats, and the shrinking count is how Answer knows
        // the bank is used up.
        questions.RemoveAt(index);
    }

    public bool Answer(string answered)
    {
        bool isCorrect = false;

        // The button's name, set to the answer text by QuizUI, is compared by exact,
        // case-sensitive string equality.
        if (answered == selectedQuestion.correctAnswer)
        {
            isCorrect = true;
            grade++;
            quizUI.GradeText.text = string.Format("Benar: \n{0}", grade);
        }
        else
        {
            isCorrect = false;
            attempts--;
            quizUI.UpdateAttempts(attempts);
            
            // The fifth wrong answer ends the round; QuizEndWarning sets GameOver, so the check
            // below draws no further question.
            if(attempts == 0)
            {
                QuizEndWarning();
            }
        }

        // Checked after scoring because a wrong answer may already have ended the round.
        if(gameStatus == GameStatus.Playing)
        {
            if(questions.Count > 0)
                Invoke("SelectQuestion", 0.5f);
            else
                QuizEndWarning();
        }

        return isCorrect;
    }

    void QuizEndWarning()
    {
        // GameOver is set at once so Update stops the timer and QuizUI ignores clicks during the
        // one-second delay.
        gameStatus = GameStatus.GameOver;
        StartCoroutine(DelayEndWarning());
    }

    private IEnumerator DelayEndWarning()
    {
        yield return new WaitForSeconds(1f);
        ShowQuizEndWarning();
    }

    private void ShowQuizEndWarning()
    {
        // Uses the full bank count, not the questions left, as the total.
        quizUI.QuizEndWarningText.text = string.Format("Wah, seru banget! Makasih udah menjawab, ya! kamu berhasil jawab {0} pertanyaan dari {1} dengan benar! terus semangat, ya!\n\n Ayo, klik “Lorem” untuk melihat Score yang diperoleh!!", grade, quizData.questions.Count);
        quizUI.QuizEndWarningPanel.SetActive(true);
    }

    public void QuizEnd()
    {
        quizUI.QuizEndWarningPanel.SetActive(false);
        quizUI.QuizPanel.SetActive(false);
        quizUI.FinishQuizPanel.SetActive(true);

        // Float division keeps fractions: 7 correct of 10 gives 7 / 10 * 100 = 70.
        float percentage = grade;
        percentage /= quizData.questions.Count;
        percentage *= 100;

        #region score
        // Bands are below 60, 60 to under 70, 70 to under 80, 80 to under 90, and 90 or more; each
        // post-test reward is twice the pre-test one, so 70% pays 4,500 in a pre-test and 9,000 in
        // a post-test.
        if (percentage < 60)
        {
            if (quizType == QuizType.PreTest)
            {
                goldReward = 1500;
            }
            else
            {
                goldReward = 3000;
            }
            
            player.AddGolds(goldReward);
            
            quizUI.finalGradeText.text = "Nilai: " + percentage.ToString("F1") + "%" + "\n\n" + "Jangan khawatir!" + "\n\n" + "Sebagai penghargaan, kamu mendapatkan " + goldReward.ToString("#,##0") + " emas!" + "\n\n" + "Jumlah emas kamu sebelumnya: " + currentGold.ToString("#,##0") + " emas!" + "\n\n" + "Jumlah emas kamu sekarang: " + player.golds.ToString("#,##0") + " emas!";
        }
        else if(percentage < 70)
        {
            if (quizType == QuizType.PreTest)
            {
                goldReward = 3000;
            }
            else
            {
                goldReward = 6000;
            }
            
            player.AddGolds(goldReward);
            
            quizUI.finalGradeText.text = "Nilai: " + percentage.ToString("F1") + "%" + "\n\n" + "Bagus usaha kamu!" + "\n\n" + "Sebagai penghargaan, kamu mendapatkan " + goldReward.ToString("#,##0") + " emas!" + "\n\n" + "Jumlah emas kamu sebelumnya: " + currentGold.ToString("#,##0") + " emas!" + "\n\n" + "Jumlah emas kamu sekarang: " + player.golds.ToString("#,##0") + " emas!";
        }
        else if(percentage < 80)
        {
            if (quizType == QuizType.PreTest)
            {
                goldReward = 4500;
            }
            else
            {
                goldReward = 9000;
            }
            
            player.AddGolds(goldReward);
            
            quizUI.finalGradeText.text = "Nilai: " + percentage.ToString("F1") + "%" + "\n\n" + "Hebat! Terus tingkatkan pengetahuanmu, ya!" + "\n\n" + "Sebagai penghargaan, kamu mendapatkan " + goldReward.ToString("#,##0") + " emas!" + "\n\n" + "Jumlah emas kamu sebelumnya: " + currentGold.ToString("#,##0") + " emas!" + "\n\n" + "Jumlah emas kamu sekarang: " + player.golds.ToString("#,##0") + " emas!";
        }
        else if(percentage < 90)
        {
            if (quizType == QuizType.PreTest)
            {
                goldReward = 6000;
            }
            else
            {
                goldReward = 12000;
            }
            
            player.AddGolds(goldReward);
            
            quizUI.finalGradeText.text = "Nilai: " + percentage.ToString("F1") + "%" + "\n\n" + "Kamu benar-benar tahu banyak!" + "\n\n" + "Sebagai penghargaan, kamu mendapatkan " + goldReward.ToString("#,##0") + " emas!" + "\n\n" + "Jumlah emas kamu sebelumnya: " + currentGold.ToString("#,##0") + " emas!" + "\n\n" + "Jumlah emas kamu sekarang: " + player.golds.ToString("#,##0") + " emas!";
        }
        else
        {
            if (quizType == QuizType.PreTest)
            {
                goldReward = 7500;
            }
            else
            {
                goldReward = 15000;
            }
            
            player.AddGolds(goldReward);
            
            quizUI.finalGradeText.text = "Nilai: " + percentage.ToString("F1") + "%" + "\n\n" + "Wow! Score kamu sangat tinggi!" + "\n\n" + "Sebagai penghargaan, kamu mendapatkan " + goldReward.ToString("#,##0") + " emas!" + "\n\n" + "Jumlah emas kamu sebelumnya: " + currentGold.ToString("#,##0") + " emas!" + "\n\n" + "Jumlah emas kamu sekarang: " + player.golds.ToString("#,##0") + " emas!";
        }
        #endregion
        quizUI.CorrectlyAnswerText.text = string.Format("Benar: {0} dari {1}", grade, quizData.questions.Count);
    }

    private void SetTimer()
    {
        timeLeft -= Time.deltaTime;
        // Clamped so the display never shows a negative time.
        timeLeft = Mathf.Max(0, timeLeft);

        // For 125.7 seconds left, minutes = 2 and seconds = 5, shown as 02:05.
        int minutes = Mathf.FloorToInt(timeLeft / 60);
        int seconds = Mathf.FloorToInt(timeLeft % 60);
        quizUI.TimerText.text = string.Format("{0:D2}:{1:D2}", minutes, seconds);
        
        // Reached only while Playing, and QuizEndWarning sets GameOver, so this fires once per
        // round.
        if (timeLeft <= 0)
        {
            QuizEndWarning();
        }
    }

    
}
