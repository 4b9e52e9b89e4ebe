/*
 * Button handlers for the waiting page: play selects individual mode and marks UIManager ready,
 * while the others open the car picker or the arena list.
 */
using UnityEngine;

public class WaitingUI : MonoBehaviour
{
    public void PlayAction()
    {
        GameManager.Instance.gameMode = GameMode.GameModeIndivid;
        UIManager.Instance.hasReady = true;
    }

    public void PickCarAction()
    {
        UIManager.Instance.TogglePickCarView();
    }

    public void ArenaAction()
    {
        UIManager.Instance.ShowArenaList();
    }
}
