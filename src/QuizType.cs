public enum QuizType
{
    PreTest,
    PostTest
}
