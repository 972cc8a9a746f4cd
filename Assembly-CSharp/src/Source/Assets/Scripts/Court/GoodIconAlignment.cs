// Which side a row of good icons is anchored on.
public enum GoodIconAlignment
{
    Left,
    Right,
}
