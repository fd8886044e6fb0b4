/*
 * The text shown when the pointer rests on this object.
 */
using UnityEngine;

public class Tooltip_Location : MonoBehaviour
{
    public string m_tooltipText;
}
