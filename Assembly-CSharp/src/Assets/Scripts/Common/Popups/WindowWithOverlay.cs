using UnityEngine;

/// <summary>
/// A window shown over a backdrop that dims the screen behind it and catches the clicks meant for it.
/// </summary>
public class WindowWithOverlay : Window
{
    /// The backdrop; shown while the window shows, just behind it.
    public GameObject Overlay;

    public override void OnShow()
    {
        base.OnShow();

        if (Overlay != null)
        {
            Overlay.transform.position = transform.position + new Vector3(0f, 0f, 1f);
            Overlay.SetActive(true);
        }
    }

    public override void OnHide()
    {
        if (Overlay != null)
        {
            Overlay.SetActive(false);
        }

        base.OnHide();
    }
}
