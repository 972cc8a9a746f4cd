/*
 * Shows one status line: a description label and an integer formatted with the invariant culture.
 */
using System.Globalization;
using JetBrains.Annotations;
using UnityEngine;

public class StatusEntry : MonoBehaviour
{
    [UsedImplicitly] public SpriteText DescLabel;
    [UsedImplicitly] public SpriteText StatLabel;

    public void SetStat(string desc, int stat)
    {
        DescLabel.Text = desc;
        StatLabel.Text = stat.ToString(CultureInfo.InvariantCulture);
    }
}
