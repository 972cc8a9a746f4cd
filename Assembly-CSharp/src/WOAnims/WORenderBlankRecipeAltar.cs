/*
 * After the base update, the border and its shadow are shown for a real blank recipe altar and
 * hidden for a ghost one.
 */
using UnityEngine;
using LanleVo.Simulation;
using JetBrains.Annotations;

public class WORenderBlankRecipeAltar : WORenderStatic
{
    public GameObject _border;
    public GameObject _borderShadow;

    public override void Update()
    {
        if(WorldObjectProxy.WorldObject == null)
            return;

        base.Update();

        // Switches only when the border's active state disagrees with the ghost flag, so SetActive
        // is not called every frame.
        if (WorldObjectProxy.WorldObject.IsGhost && _border.gameObject.activeSelf)
        {
            // hide ghosted border
            _border.SetActive(false);
            _borderShadow.SetActive(false);
        }
        else if (!WorldObjectProxy.WorldObject.IsGhost && !_border.gameObject.activeSelf)
        {
            // show non-ghosted border
            _border.SetActive(true);
            _borderShadow.SetActive(true);
        }
    }
}
