public static class NewGame
{
    /// <summary>
    /// Set by the start for a new game; SaveData then deletes the old save before loading.
    /// </summary>
    public static bool newGame;
}
