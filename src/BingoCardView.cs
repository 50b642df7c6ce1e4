/*
 * Each frame, draws the active round's first player card into the Numbers cell views.
 */
using Assets.Scripts;
using static Bingo.BingoRoundLogic;
using UnityEngine;

public class BingoCardView : MonoBehaviour
{
    public BingoNumberView[] Numbers;

    void Update()
    {
        var round = GameLogic.Instance.BingoIsland.ActiveBingoRound;
        if (round == null)
        {
            return;
        }
            
        UpdateView(round.PlayerCards[0]);
    }

    protected virtual void UpdateView(Card card)
    {
        var cells = card.Cells;
        for (var r = 0; r < cells.GetLength(0); r++)
        {
            for (var c = 0; c < cells.GetLength(1); c++)
            {
                    
                // Cells map row by row: with 5 columns, cell [2,3] goes to Numbers[13], so Numbers
                // must hold rows times columns views.
                Numbers[r * cells.GetLength(1) + c].SetCellView(cells[r, c]);
            }
        }
    }
}
