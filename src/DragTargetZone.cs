/*
 * A zone a dragged card can be dropped on.
 */
using UnityEngine;

public class DragTargetZone : MonoBehaviour
{
}
