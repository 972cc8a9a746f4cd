/*
 * Operation on static text. Nothing is value 0, so unset fields hold Nothing.
 */
using UnityEngine;

#region StaticTextOperation Enum
[System.Serializable]
public enum StaticTextOperation { Nothing, Set, Add, Clear }
#endregion
