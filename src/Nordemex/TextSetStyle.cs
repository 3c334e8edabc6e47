namespace Template.Nordemex
{
    /// <summary>
    /// Descriptions of the StringSet entries inside a TextSet; their values are the locale keys of
    /// the question / answer format strings (ResultPanel.PrepareQuestionTxt / PrepareAnswerTxt).
    /// </summary>
    public enum TextSetStyle { questionFormatKey, answerFormatKey }
}
