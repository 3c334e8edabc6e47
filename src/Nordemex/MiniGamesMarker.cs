namespace Template.MiniGames
{
    /// <summary>
    /// Marker only: SceneStateLevelSelection.cs imports Template.MiniGames but uses none of its types;
    /// the namespace needs one declared type for that using to compile.
    /// </summary>
    public static class MiniGamesMarker
    {
    }
}
