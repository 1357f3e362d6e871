public enum QuestionType
{
    Text,
    Image,
    Video,
    Audio
}
