/*
 * The zones cards can be dropped on, by slot.
 */
using UnityEngine;

public class DragManager : MonoBehaviour
{
    public DragTargetZone[] m_DragTargetZones;
}
