/*
 * Pairs a list index with the game object shown there.
 */
using UnityEngine;

public class CListViewItem
{
    public int m_Index;
    public GameObject m_GameObject;
}
