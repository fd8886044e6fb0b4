/*
 * Shows either one die, tinted for the side that rolled, or a US and USSR pair, each with an
 * optional message below.
 */
using UnityEngine;
using UnityEngine.UI;

public class ActionPopup_DieRoll : Popup_Base
{
  public GameObject m_blueDie;
  public GameObject m_redDie;
  public GameObject m_centerDie;

  public Color m_colorBlue;
  public Color m_colorRed;

  public Sprite[] m_dieSprites;

  public GameObject m_messageObj;
  public Text m_message;

  /// <summary>
  /// Values outside 1 to 6 keep whatever sprite and colour the centre die had before; an empty
  /// message hides the message object.
  /// </summary>
  public void DisplaySingle( int dieResult, bool bIsUSA, string message )
  {
    m_blueDie.SetActive(false);
    m_redDie.SetActive(false);
    m_centerDie.SetActive(true);

    if (dieResult > 0 && dieResult < 7)
    {
      Image image = m_centerDie.GetComponent<Image>();
      image.color = bIsUSA ? m_colorBlue : m_colorRed;
      image.sprite = m_dieSprites[dieResult - 1];
    }
    if (message.Length > 0)
    {
      m_messageObj.SetActive( true );
      m_message.text = message;
    }
    else
    {
      m_messageObj.SetActive( false );
    }
  }

  /// <summary>
  /// The blue die shows the US value and the red die the USSR value; each is updated only for
  /// values 1 to 6, so a 3 uses m_dieSprites[2].
  /// </summary>
  public void DisplayDouble( int dieResultUS, int dieResultUSSR, string message )
  {
    m_blueDie.SetActive(true);
    m_redDie.SetActive(true);
    m_centerDie.SetActive(false);

    if (dieResultUS > 0 && dieResultUS < 7)
    {
      Image imageBlue = m_blueDie.GetComponent<Image>();
      imageBlue.sprite = m_dieSprites[dieResultUS - 1];
    }

    if (dieResultUSSR > 0 && dieResultUSSR < 7)
    {
      Image imageRed = m_redDie.GetComponent<Image>();
      imageRed.sprite = m_dieSprites[dieResultUSSR - 1];
    }

    if (message.Length > 0)
    {
      m_messageObj.SetActive( true );
      m_message.text = message;
    }
    else
    {
      m_messageObj.SetActive( false );
    }
  }
}
