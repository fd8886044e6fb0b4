/*
 * Tints a popup's images in the colour of a superpower.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorBySuperPower : MonoBehaviour
{
    public Image[] m_images;
    public Color m_colorUSA;
    public Color m_colorUSSR;

    public void Colorize(bool bIsUSA)
    {
        foreach (Image image in m_images)
        {
            image.color = bIsUSA ? m_colorUSA : m_colorUSSR;
        }
    }
}
