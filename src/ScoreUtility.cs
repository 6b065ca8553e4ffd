/*
 * Places a score popup 1.8 units from a card's centre, on one of four sides.
 */
using UnityEngine;

public class ScoreUtility
{
  public const float SCORE_DISTANCE_FROM_CARD_CENTER = 1.8f;

  public static Vector3 ComputeScoreSoucePosition(Card card, int side)
  {
		// Rotates the offset by side·90° about z. Side 0 is above the card, 1 is left (-1.8, 0,
		// 0), 2 is below and 3 is right.
		float angle = side * 90;
	  Vector3 delta = Quaternion.Euler(0, 0, angle) * (Vector3.up * SCORE_DISTANCE_FROM_CARD_CENTER);
	  
	  return card.transform.position + delta;
  }
}
