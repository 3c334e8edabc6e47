/*
 * Shared enums and a two-field serializable struct that name options for paths, saved files,
 * update timing, rewards, drag zones, UI items and state flow; no behavior lives here.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

namespace Template.Helpers
{
  public enum PathFolderType { none, texts, images, sounds, locale, content, speech}
  public enum PathFileType { none, locale, content, gameInfo, languages}
  public enum Orientation { none, horizontal, vertical, both }
  public enum SaveFileType { userList, userData, settings, activation }
  public enum UpdateMethod { update, fixedUpdate }
  public enum RewardType { none, score, coins, gems, life, misc, time}

  public enum ZoneType { None, Source, Target }

  public enum ItemType { none, text, image, both }
  public enum MenuPanelItemType { text, image }
  public enum UISelectorType { integer, integerMinMax, floatMinMax }

  public enum StateFlow { enter, exit }

  /// <summary>
  /// Serializable lets Unity save the struct and show it in the inspector; nothing here checks that
  /// min stays at or below max.
  /// </summary>
  [System.Serializable]
  public struct IntMinMax
  {
    public int min;
    public int max;
  }
}
