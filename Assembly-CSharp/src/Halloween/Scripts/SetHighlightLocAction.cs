/*
 * Operation on highlight locations. An unset field defaults to Nothing, value 0.
 */
using UnityEngine;

#region SetHighlightLocAction Enum
[System.Serializable]
public enum SetHighlightLocAction { Nothing, Set, Add, Clear }
#endregion
