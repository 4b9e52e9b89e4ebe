/*
 * Button handlers for the arena list: one closes it through UIManager, the other selects the timed
 * arena mode before opening the reward view.
 */
using UnityEngine;

public class ArenaListUI : MonoBehaviour
{
    public void ArenaCloseAction()
    {
        UIManager.Instance.CloseArenaList();
    }

    public void ArenaTimeLimitAction()
    {
        GameManager.Instance.gameMode = GameMode.GameModeArena1;

        UIManager.Instance.ShowRewardView();
    }
}
