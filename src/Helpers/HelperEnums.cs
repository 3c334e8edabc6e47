/*
 * Enums and small types shared by the helpers: the global game state, directions, the lifecycle
 * steps that components act on, audio fades and collectible kinds.
 */
using System;

namespace Template.Helpers
{
    public enum GameState { init, intro, menu, inGame, paused, results }
    public enum Direction { none, up, down, left, right }
    public enum FlowStep { Construct, Awake, OnEnable, Start, OnDisable, OnDestroy }
    public enum ExecuteOrder { construct, initialization, awake, enable, start }
    public enum AudioControl { Play, Stop, Pause, Unpause }
    public enum Fade { In, Out }
    public enum CollectibleType { Coin, Gem }

    [Serializable]
    public struct FloatMinMax
    {
        public float min;
        public float max;
    }

    public interface IItem
    {
        string ReturnDescription();
    }
}
