/*
 * Achievements earned during a move wait in the queue until the move is committed.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievementManager : MonoBehaviour
{
    public List<string> m_QueuedAchievements = new List<string>();
    public List<string> m_UnlockedAchievements = new List<string>();

    public void CommitQueue()
    {
        m_UnlockedAchievements.AddRange(m_QueuedAchievements);
        m_QueuedAchievements.Clear();
    }
}
