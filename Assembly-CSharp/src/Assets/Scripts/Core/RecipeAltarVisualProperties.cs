using UnityEngine;

// Placed on a recipe altar sprite prefab to tell the renderer what "shopkeeper" animation
// to use for that altar type.
public class RecipeAltarVisualProperties : MonoBehaviour
{
    public GameObject ShopkeeperFlan;
}
