/*
 * Enums shared by the game scenes: scene states, game and unit progress, and per-item states for
 * the word-search and memory games.
 */
namespace Template.Nordemex
{
  /// <summary>
  /// none comes last, so a default SceneStates value is init, not none.
  /// </summary>
  public enum SceneStates { init, login, menu, levelSelection, play, options, results, collection, none}
  public enum GameStatus { incomplete, completed }
  public enum GameResult { pass, fail }

  public enum UnitStatus { locked, unlock, incomplete, completed, completedPerfect }

  public enum WordItemState { hidden, found}
  public enum WordLetterState { idle, attempt, correct, wrong, found }
  public enum WordLineType { none,  hor, ver, diagUp, diagDown }

  public enum MemoryButtonState { closed, open, correct, wrong }
}
