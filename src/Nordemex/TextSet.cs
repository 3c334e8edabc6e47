namespace Template.Nordemex
{
    /// <summary>
    /// Descriptions of the StringSets in ResultPanel.Settings.stringSets.
    /// </summary>
    public enum TextSet { trueFalse }
}
