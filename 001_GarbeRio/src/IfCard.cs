/*
 * Holds a game Card reference plus fade time and transparency settings for it.
 */
using UnityEngine;
using GarbeRio.GameEngine;

public class IfCard : MonoBehaviour {
  private Card card;
  
  // other properties

  public float fadeTime = 0.2f;
  public float transparencyLevel = 0.3f;

  public Card Card {
    get { return card; }
    set { card = value; }
  }
}
