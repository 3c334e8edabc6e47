/*
 * Tracks the current GameState and ties Time.timeScale to it: paused sets it to 0, and every other
 * state sets it to baseTimeScale.
 */
using UnityEngine;
using Zenject;

namespace Template.Helpers
{
    public class StateManager
    {
        public GameState gameState;
        
        public float baseTimeScale = 1;
        public bool debugOn = true;

        public StateManager()
        {

        }

        /// <summary>
        /// Zenject calls this after construction; it sets the time scale and enters the init state.
        /// </summary>
        [Inject]
        public void Construct(){

            Time.timeScale = baseTimeScale;
            SwitchState(GameState.init);
        }

        public void SwitchState(GameState gameState)
        {
            this.gameState = gameState;
            if (debugOn){
                Debug.Log("GameState: " + gameState);
            }
            // baseTimeScale is read here, so a changed value takes effect at the next SwitchState.
            Time.timeScale = (gameState == GameState.paused) ?  0 : baseTimeScale;
        }

        public bool InGame()
        {
            return gameState == GameState.inGame;
        }

        public bool Paused()
        {
            return gameState == GameState.paused;
        }
    }
}
