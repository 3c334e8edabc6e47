namespace Template.Nordemex
{
    /// <summary>
    /// How a round ended (Results.completeCondition); anything but incomplete counts as a win
    /// in SceneStateResults.
    /// </summary>
    public enum CompleteCondition { incomplete, completed }
}
