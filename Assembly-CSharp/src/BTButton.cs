using UnityEngine;

// The game's own button: an EZ GUI button whose size is given in screen pixels (one UI unit is one pixel).
public class BTButton : UIButton
{
    public Vector2 sizeOnScreen
    {
        get { return new Vector2(this.width, this.height); }
        set { this.SetSize(value.x, value.y); }
    }

    public void SetSizeOnScreen(float widthOnScreen, float heightOnScreen)
    {
        this.SetSize(widthOnScreen, heightOnScreen);
    }
}
