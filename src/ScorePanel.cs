/*
 * A region's bars on the final scoring panel: one bar lit per victory point of each side.
 */
using UnityEngine;

public class ScorePanel : MonoBehaviour
{
    public GameObject[] m_barsUSSR;
    public GameObject[] m_barsUSA;

    public void UpdateBarsNormal(GameData.RegionFinalScore region)
    {
        for (int i = 0; i < m_barsUSSR.Length; i++)
        {
            m_barsUSSR[i].SetActive(i < region.region_victory_points_ussr);
        }
        for (int i = 0; i < m_barsUSA.Length; i++)
        {
            m_barsUSA[i].SetActive(i < region.region_victory_points_usa);
        }
    }
}
