/*
 * The loading screen; its load sequence is complete once the level has started.
 */
using UnityEngine;

public class LoadLevelSplashScreen : MonoBehaviour
{
    public static LoadLevelSplashScreen instance;

    private bool m_bLoadSequenceComplete;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        m_bLoadSequenceComplete = true;
    }

    public bool IsLoadSequenceComplete()
    {
        return m_bLoadSequenceComplete;
    }
}
