/*
 * Contracts for scene states and task panels. A scene state has enter and exit hooks, an argument
 * list, Update and FixedUpdate, and handlers for UI and game events keyed by strings, ints or
 * bools. A task UI receives its manager and parent transform, data, question creation, answer
 * clicks and erasure.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Template.Nordemex
{
  public interface ISceneState
  {
    void OnStateEnter();
    void StateExitAttempt(SceneStates newState);
    void OnStateExit(SceneStates newState);
    void StateArguments(List<object> arguments);

    void Update();
    void FixedUpdate();

    void GenericEvent(string description);
    void ButtonClicked(string description);
    void ButtonClickedString(string parameter);
    void ButtonClickedInt(int parameter );
    void InputFieldValueChanged(string description);
    void IndexValueChanged(int index);
    /// <summary>
    /// params lets an event carry any number of extra values of any type.
    /// </summary>
    void PlayerEvents(string eventDescription, params object[] values);
    void LetterButtonClicked(string txt);
    void ToggleChanged(bool value);
    void TimeUp();

    void SetButtonList(List<Button> buttonList);
    void ActivateButtons(bool enable);
    void ActivateButton(Button button, bool enable);
  }

  public interface ITaskUI
  {
    void Init(TaskManager taskManager, Transform parentTransform);
    void InitData(TaskGenericType taskDataSet, params object[] parameters);
    void CreateNextQuestion();

    void ShowPanel(bool enable);

    void AnswerClicked(params object[] parameters);

    void Erase();
  }
}
