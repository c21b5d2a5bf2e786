/*
 * Wraps the signed-in player's data dictionary and fetches it with a request to
 * LocalPlayer.getCurrentPlayer, whose parser turns the answer's "player" object into an
 * NZLocalPlayer.
 */
using System.Collections.Generic;
using Valrinor.Base;
using Valrinor.SDK.Internal;

namespace Valrinor.SDK
{
    /// <summary>
    /// The signed-in player.
    /// </summary>
    public sealed class NZLocalPlayer : NZObject<string, object>
    {
        internal NZLocalPlayer(Dictionary<string, object> dic) : base(dic)
        {
        }

        public string playerId
        {
            // Null when the dictionary has no "playerId" entry.
            get { return this.GetValueOrDefault<string, string>("playerId", null); }
        }

        /// <summary>
        /// The signed-in player; null when none. Blocks until answered.
        /// </summary>
        public static NZLocalPlayer currentPlayer
        {
            get
            {
                return InterfaceBroker.Request(
                    uri: "Valrinor://LocalPlayer.getCurrentPlayer",
                    request: () => null,
                    parser: (int code, string description, Dictionary<string, object> contents) =>
                    {
                        var player = InterfaceBroker.Content<Dictionary<string, object>>(contents, "player");
                        // A failure code and a Success answer without a "player" object both give
                        // null, so callers cannot tell "no player" from a failed call.
                        return (code == NZResult.NZResultCode.Success && player != null) ? new NZLocalPlayer(player) : null;
                    })
                    .Acquire(false).content;
            }
        }
    }
}
