/*
 * Reuses the base card rendering for mini cards with no overrides.
 */
using UnityEngine;

public class MiniBingoCardView : BingoCardView
{
 
}
