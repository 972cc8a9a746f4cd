/*
 * Computes screen rectangles for immediate-mode GUI by anchoring a box of a given size to one of
 * nine screen positions. Every overload funnels into the float form of PositionFixed, and
 * PositionScaled first turns fractional or percentage sizes into pixels from the current screen
 * size. Results depend on Screen.width and Screen.height at call time, so they must be recomputed
 * after a resolution change.
 */
using UnityEngine;
 
public static class GUIAnchor
{   
	public static Rect PositionFixed(Vector2 size, Vector2 offset, AnchorType type)
	{	        
        return PositionFixed(size.x, size.y, offset.x, offset.y, type);
    }   
	
	public static Rect PositionFixed(float x, float y, Vector2 offset, AnchorType type)
	{
        return PositionFixed(x, y, offset.x, offset.y, type);
    }
	
	public static Rect PositionFixed(Vector2 size, float xOffset, float yOffset, AnchorType type)
	{
        return PositionFixed(size.x, size.y, xOffset, yOffset, type);
    }
	
    /// <summary>
    /// Horizontal and vertical placement are chosen separately from the anchor. Offsets measure
    /// inward from the anchored edge, and center anchors ignore them; Screen.width / 2 is integer
    /// division. With a width of 800, a box of 200 and TopRight with xOffset 10, x1 = 800 - 200 -
    /// 10 = 590.
    /// </summary>
    public static Rect PositionFixed(float x, float y, float xOffset, float yOffset, AnchorType type)
	{
        float y1 = 0.0f;
        float x1 = 0.0f;

        switch (type) {
            case AnchorType.TopCenter:
            case AnchorType.MiddleCenter:
            case AnchorType.BottomCenter:
                x1 = (Screen.width / 2) - (x / 2);
                break;
            case AnchorType.TopRight:
            case AnchorType.MiddleRight:
            case AnchorType.BottomRight:
                x1 = Screen.width - x - xOffset;
                break;
            case AnchorType.TopLeft:
            case AnchorType.MiddleLeft:
            case AnchorType.BottomLeft:
                x1 = xOffset;
                break;
        }
		
        switch (type)
        {
            case AnchorType.TopLeft:
            case AnchorType.TopCenter:
            case AnchorType.TopRight:
                y1 = yOffset;
                break;
            case AnchorType.MiddleLeft:
            case AnchorType.MiddleCenter:
            case AnchorType.MiddleRight:
                y1 = (Screen.height / 2) - (y /2);
                break;
            case AnchorType.BottomLeft:
            case AnchorType.BottomCenter:
            case AnchorType.BottomRight:
                y1 = Screen.height - y - yOffset;
                break;
        }
        return new Rect(x1, y1, x, y);
    }
	
	public static Rect PositionScaled(Vector2 size, Vector2 offset, AnchorType type)
	{
        return PositionScaled(size.x, size.y, offset.x, offset.y, type);
    }	
	
	public static Rect PositionScaled(float x, float y, Vector2 offset, AnchorType type)
	{
        return PositionScaled(x, y, offset.x, offset.y, type);
    }
	
	public static Rect PositionScaled(Vector2 size, float xOffset, float yOffset, AnchorType type)
	{
        return PositionScaled(size.x, size.y, xOffset, yOffset, type);
    }
	
    /// <summary>
    /// Sizes above 1 are read as percentages and sizes up to 1 as fractions of the screen, so on a
    /// 1024-wide screen x = 50 and x = 0.5 both give 512. Offsets stay in pixels.
    /// </summary>
    public static Rect PositionScaled(float x, float y, float xOffset, float yOffset, AnchorType type)
    {
        if (x > 1)
            x /= 100;
        if (y > 1)
            y /= 100;

        x = Screen.width * x;
        y = Screen.height * y;

        return PositionFixed(x, y, xOffset, yOffset, type);
    }
}
