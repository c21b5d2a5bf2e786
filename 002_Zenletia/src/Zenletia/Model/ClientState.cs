/*
 * Holds a single client-side counter, expRemovedBlocks, with no behavior.
 */
using UnityEngine;

namespace Zenletia.Model
{
    public class ClientState
    {
        public int expRemovedBlocks { get; set; }
    }
}
