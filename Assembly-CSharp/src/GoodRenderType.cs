// How a good's sprite is shaded (see GoodRender.SetRenderType and GoodIconSprite.SetRenderType).
public enum GoodRenderType
{
    Normal,
    UI,
    Golden,
    Grayscale,
}
