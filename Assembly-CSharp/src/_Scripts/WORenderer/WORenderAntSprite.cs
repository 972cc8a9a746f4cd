/*
 * Extends PackedSprite with sprite-set and frame setters whose bodies take no action.
 */
using UnityEngine;

public class AntSprite : PackedSprite
{
  // Constructor
  public AntSprite()
    : base()
  {
  }

  public void SetCurrSpriteSet(string setName)
  {
  }

  public void SetCurrFrame(float rotation, float percent)
  {
  }
}
