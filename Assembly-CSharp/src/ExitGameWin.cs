using System;
using JetBrains.Annotations;

/// <summary>
/// Asks whether to leave the world for the lobby (the NavPanel's exit tab).
/// </summary>
public class ExitGameWin : Window
{
    private Action _closed;

    public void Setup(Action closed)
    {
        _closed = closed;
    }

    [UsedImplicitly]
    public void OnExitClicked()
    {
        if (Globals.GameInstance == null)
        {
            OnCancelClicked();
            return;
        }

        Globals.GameInstance.ReturnToMainMenu(delegate(bool leaving)
        {
            if (leaving)
            {
                OnCancelClicked();
            }
        });
    }

    [UsedImplicitly]
    public void OnCancelClicked()
    {
        if (_closed != null)
        {
            _closed();
        }
    }
}
