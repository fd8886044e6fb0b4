/*
 * Keeps one superpower's turn highlight in step with the game: each frame it reads the phasing
 * player from the game world and sets the animator's IsOn flag to match.
 */
using UnityEngine;

public class Country_SuperpowerHighlight : MonoBehaviour {

	public Country[]	m_adjacentCountries;
	public Animator		m_animator;
	public bool			m_bIsUSA;




	// Use this for initialization
	void Start () {
	}


	// Update is called once per frame
	void Update ()
	{
        // If the object, component or world is missing, the method returns and the animator keeps
        // its last state.
        GameObject twilightGameObject = GameObject.Find("/TwilightStruggle");

        if (twilightGameObject == null)
        {
            return;
        }

        TwilightStruggle twilightStruggle = twilightGameObject.GetComponent<TwilightStruggle>();
        if (twilightStruggle == null)
        {
            return;
        }

        GameWorld gameWorld = twilightStruggle.m_GameWorld;
        if (gameWorld == null)
        {
            return;
        }

        // Phasing player 2 lights the USA copy and 1 lights the other copy; any other value
        // switches both off.
        if (m_bIsUSA && gameWorld.m_PhasingPlayer == (int)Side.USA)
        {
			SetIsActivePlayer(true);
        }
		else if (! m_bIsUSA && gameWorld.m_PhasingPlayer == (int)Side.USSR)
        {
			SetIsActivePlayer(true);
        }
		else
        {
			SetIsActivePlayer(false);
        }
	}

	void HandleEnter()
	{
		if (m_adjacentCountries != null)
		{
			foreach(Country adjCountry in m_adjacentCountries)
			{
				adjCountry.m_adjacentGlow.SetActive(true);
			}
		}
	}

	void HandleExit()
	{
		if (m_adjacentCountries != null)
		{
			foreach(Country adjCountry in m_adjacentCountries)
			{
				adjCountry.m_adjacentGlow.SetActive(false);
			}
		}
	}

	void SetIsActivePlayer(bool bIsActive)
	{
		m_animator.SetBool("IsOn", bIsActive);
	}

}
