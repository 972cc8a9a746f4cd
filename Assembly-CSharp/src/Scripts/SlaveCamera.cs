/*
 * Inherits all GameCamera behaviour unchanged and adds nothing.
 */
using UnityEngine;

public class SlaveCamera : GameCamera {
}
