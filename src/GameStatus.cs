public enum GameStatus
{
    Playing,
    GameOver
}
