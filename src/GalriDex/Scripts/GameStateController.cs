/*
 * Keeps one current game state and changes it only through SetState. SetState calls ExitState with
 * the old value, stores the new value, then calls EnterState with it. Both handlers branch on the
 * state they receive.
 */
using UnityEngine;

public class GameStateController : MonoBehaviour {
    public enum GameState {
        Ordering,
        Attack,
        Defense,
        Combat,
        EndCombat,
        InMenu,
        Invalid
    };

    /// <summary>
    /// Starts at Invalid, so the first SetState to any other state runs exit handling for Invalid
    /// before entering the new state.
    /// </summary>
    private GameState curGameState = GameState.Invalid;
    public GameManager gameManager;
    
    public GameState GetState() {
        return curGameState;
    }

    public void SetState(GameState state) {
        // Asking for the state already held does nothing: neither ExitState nor EnterState runs,
        // so a repeated call cannot trigger entry work again.
        if (curGameState != state) {
            ExitState(curGameState);

            curGameState = state;
            
            // Enter Next State.
            EnterState(curGameState);
        }
    }
    
    private void ExitState(GameState state) {
        switch(state) {
            case GameState.Ordering:
                break;

            case GameState.Attack:
                break;

            case GameState.Defense:
                break;

            case GameState.Combat:
                break;

            case GameState.EndCombat:
                break;

            case GameState.Invalid:
                break;

            case GameState.InMenu:
                break;
        }
    }
    
    private void EnterState(GameState state) {
        switch(state) {
            case GameState.Ordering:
                break;
                
            case GameState.Attack:
                break;
                
            case GameState.Defense:
                break;

            case GameState.Combat:
                break;
                
            case GameState.EndCombat:
                break;

            case GameState.InMenu:
                break;
                
                case GameState.Invalid:
                break;
        }
    }
}
