/*
 * A scrolling text popup whose OK handler runs the callback and then releases the window.
 */
using System;

public class TextPopup : WindowWithOverlay
{
    public SpriteText Caption;
    public SpriteText Body;
    public BTButton Back;
    public BTButton OkButton;
    public UIScrollList ScrollList;
    private Action _callback;
    
    public void SetText(string caption, string value)
    {
        Caption.Text = caption;
        Body.Text = value;
        // The slider shows only when the body is taller than the view, so a 300-pixel body in a
        // 200-pixel view shows it.
        ScrollList.slider.gameObject.SetActive(Body.PixelSize.y > ScrollList.viewableArea.y);
    }

    public void SetCallback(Action callback)
    {
        _callback = callback;
    }

    public void OnOKClicked()
    {
        if (_callback != null)
        {
            _callback();
        }

        Release();
    }
}
