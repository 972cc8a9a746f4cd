/*
 * Groups the object, sprite, mouseover, clicker and button that make up one icon.
 */
using UnityEngine;

public class CourtIcon {
	public GameObject Object;
	public PackedSprite Sprite;
	public MouseoverUI Moui;
	public CourtIngredientClicker Clicker;
	public BTButton Button;
}
