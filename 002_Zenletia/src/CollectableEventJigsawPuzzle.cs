/*
 * Shows the jigsaw pieces the player holds and, when asked, the border of one chosen piece.
 * Children of "pieces" and "borders" with numeric names are read as 1-based numbers and matched
 * against 0-based indices. Children whose names aren't numbers are left as they are.
 */
using System.Collections.Generic;
using UnityEngine;

public class CollectableEventJigsawPuzzle : MonoBehaviour {
    public void Initialize(List<int> puzzles, int piece = -1, bool addTouchDetection = false)
    {
        Transform pieces = this.transform.FindChild("pieces");
        foreach(Transform t in pieces)
        {
            int index;
            if(int.TryParse(t.name, out index))
            {
                // Example: the child named "3" is shown when puzzles contains 2. A null list hides
                // every numbered piece.
                t.gameObject.SetActive(puzzles != null && puzzles.Contains(index - 1));
            }
        }

        if(addTouchDetection)
        {
            pieces = this.transform.FindChild("borders");
            if (pieces)
            {
                foreach (Transform t in pieces)
                {
                    int index;
                    if (int.TryParse(t.name, out index))
                    {
                        // Only the border whose 1-based name equals piece+1 stays active; all
                        // other numbered borders are hidden.
                        t.gameObject.SetActive(index - 1 == piece);
                    }
                }
            }
        }
    }
}
