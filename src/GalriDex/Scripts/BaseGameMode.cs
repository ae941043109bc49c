/*
 * Declares what the GameManager needs from a mode: its state and whether drawing is allowed,
 * set-up from the manager, data, class links and three audio sources, starting, switching the
 * active player, ending painting, and input as a start call, a call per surface hit and an end
 * call.
 */
using UnityEngine;

// A game mode (SoloPlayVsAIMode, PassAndPlayMode), run by the GameManager on the same object.
public abstract class BaseGameMode : MonoBehaviour {
    public abstract GameStateController.GameState GetState();
    public abstract bool GetCanDraw();
    public abstract void SetGameManager(GameManager gameMan);
    /// <summary>
    /// One overload for each mode data type.
    /// </summary>
    public abstract void SetData(MultiplayerPassAndPlayData gameModeData);
    public abstract void SetData(SoloVsAIData gameModeData);
    public abstract void SetupGame(GameClassLinks links, AudioSource brushAudioSource, AudioSource gameManagerAudioSource, AudioSource musicAudioSource);
    public abstract void StartGame();
    public abstract void SwitchActivePlayer();
    public abstract void DonePainting();
    public abstract void InputStart();
    public abstract void OnInput(RaycastHit surface);
    public abstract void InputEnd();
}
