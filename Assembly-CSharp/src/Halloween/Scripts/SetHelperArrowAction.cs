/*
 * Three-way choice for the helper arrow: Nothing, Clear or Set. Nothing is value 0, so it is the
 * default.
 */
using UnityEngine;

#region SetHelperArrowAction Enum
[System.Serializable]
public enum SetHelperArrowAction { Nothing, Clear, Set }
#endregion
