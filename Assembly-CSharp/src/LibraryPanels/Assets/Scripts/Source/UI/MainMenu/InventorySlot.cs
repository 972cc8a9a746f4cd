/*
 * Grid slot that sorts itself row-major through IComparable and can show or hide its optional
 * empty-slot sprite.
 */
using System;
using LanleVo.Simulation;
using UnityEngine;
using Object=UnityEngine.Object;

public class InventorySlot : MonoBehaviour, IComparable
{
    public int Row = 0;
    public int Column = 0;
    public PackedSprite EmptySlotSprite;

    /// <summary>
    /// Row decides first and column only breaks ties; e.g. (1,3) comes before (2,0). The argument
    /// must be an InventorySlot, because the cast result is used directly.
    /// </summary>
    public int CompareTo(object other)
    {
        InventorySlot invSlot = other as InventorySlot;
        if (Row == invSlot.Row)
        {
            return Column.CompareTo(invSlot.Column);
        }

        return Row.CompareTo(invSlot.Row);
    }

     public void ShowEmptySlotSprite( bool show )
     {
         if ( EmptySlotSprite != null )
         {
             EmptySlotSprite.gameObject.SetActive( show );
         }
     }
}
