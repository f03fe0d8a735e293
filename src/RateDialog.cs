/*
 * Each of the three button handlers passes the player's rating choice to the main menu controller
 * and then closes the dialog. CallDestroy sets a flag first, so OnDestroy treats any destruction
 * not caused by a button as a "rate later".
 */
using UnityEngine;

public class RateDialog : MonoBehaviour
{
    bool _isDestroyed = false;

    public void RateNow()
    {
        MainMenuController.Instance.RateGame();
        CallDestroy();
    }

    public void RateLater()
    {
        MainMenuController.Instance.RateLater();
        CallDestroy();
    }

    public void RateNever()
    {
        MainMenuController.Instance.RateNever();
        CallDestroy();
    }

    void OnDestroy()
    {
        if (_isDestroyed)
        {
            return;
        }

        MainMenuController.Instance.RateLater();
    }

    private void CallDestroy()
    {
        _isDestroyed = true;
        if (MainMenuController.Instance != null)
        {
            MainMenuController.Instance.HideDialog();
        }

        Destroy(gameObject);
    }
}
