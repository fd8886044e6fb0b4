/*
 * A victory point marker: the size of a change on the side it favours (positive for the USA).
 */
using UnityEngine;
using UnityEngine.UI;

public class MarkerVictoryPoints : AnimateObject
{
    public Text m_text;
    public GameObject m_USA;
    public GameObject m_USSR;

    public void SetVictoryPoints(int victoryPoints)
    {
        m_text.text = System.Math.Abs(victoryPoints).ToString();
        m_USA.SetActive(victoryPoints > 0);
        m_USSR.SetActive(victoryPoints < 0);
    }
}
