/*
 * Client-side models for matches: room settings, invitations, per-player state, results, rankings
 * and join tokens. MatchState holds the joined players, and GetPlayer finds one by mid. Each
 * MatchPlayer turns its Base64 encryptedInfo into UserMatch data once a decryptor is supplied.
 * MatchRanking runs its assigned user through LineUser.FromMID, so SDK friend data replaces it
 * when available.
 */
using Zenletia.Model;
using System;
using Zenletia.Support;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using System.Collections.Generic;

namespace Zenletia.Model
{
    public class Match
    {
        public string matchKey;
        public string uri;
        public MatchType matchType;
        public MatchDifficulty difficulty;
        public string inviterMid; // MID of the first player who created the match room
        public int numUser; // Number of users in the match including the first player
        public int timeLimit; // Ingame timeLimit
        public int removableBlocks; // Maximum number of blocks that each user can remove
    }

    public class MatchInvitation
    {
        public string matchKey;
        public MatchDifficulty difficulty;
        public string inviterMid;
        public string inviteeMid;
        public double timeout;
        public string denyReason; // usually null but filled only when inviter cancels his invitation
        public bool accepted;
        public string inviterDisplayName;
        public string inviterPictureUrl;
    }

    public class MatchModeProfile
    {
        public int win { get; set; }
        public int lose { get; set; }
        public MatchGrade matchGrade { get; set; }
        public int level { get; set; }
        public List<UserPet> activePet { get; set; }
    }

    /// <summary>
    /// Per-player match state; userMatchJson and userMatch stay null until Decrypt has processed
    /// encryptedInfo.
    /// </summary>
    public class MatchPlayer
    {
        public string mid;
        public bool ready;
        public bool online;
        public int removedBlocks;
        public long playTime;
        public bool winner;
        public string encryptedInfo;
        public string userMatchJson;
        public UserMatch userMatch;
        public string readyParam;

        /// <summary>
        /// Decodes encryptedInfo from Base64 and decrypts it in a single TransformFinalBlock call.
        /// It reads the bytes as UTF-8 JSON and maps them to UserMatch. Once userMatchJson is set,
        /// later calls do nothing. A null decryptor or a null encryptedInfo also leaves both fields
        /// untouched.
        /// </summary>
        public void Decrypt(ICryptoTransform decryptor)
        {
            if (decryptor != null && encryptedInfo != null && userMatchJson == null)
            {
                // Invalid Base64 throws FormatException here, before any field has changed.
                var encBytes = Convert.FromBase64String(encryptedInfo);
                var plainBytes = decryptor.TransformFinalBlock(encBytes, 0, encBytes.Length);
                userMatchJson = Encoding.UTF8.GetString(plainBytes);
                // userMatchJson is assigned before this mapping, so it alone is what the guard
                // above treats as already decrypted.
                userMatch = JsonAliasMapper.ToObject<UserMatch>(userMatchJson);
            }
        }
    }

    public class MatchResult
    {
        public List<UserMatchRecord> userMatchRecords { get; set; }
        public MatchResultParam currentParam { get; set; }
        public MatchResultParam pastParam { get; set; }
        public bool levelUp { get; set; }
        public List<Goods> levelUpRewards { get; set; }
    }

    public class MatchResultParam
    {
        public MatchGrade grade { get; set; }
        public int level { get; set; }
        public int relativeExp { get; set; }
        public int levelExp { get; set; }
        public MatchGrade nextGrade { get; set; }
        public int nextLevel { get; set; }
    }

    public class MatchStartResult
    {
        public string matchKey { get; set; }
        public bool matchMode { get; set; }
        public List<PlayMap> stagesInfo { get; set; }
    }

    /// <summary>
    /// Snapshot of a match room; the timing and end-of-match fields below apply only under the code
    /// values noted beside them.
    /// </summary>
    public class MatchState
    {
        public MatchStateCode code;
        public List<MatchPlayer> players; // joined players
        public string inviterMid; // first player's MID
        public int maxPlayer; // maximum number of users
        public int timeLimit;
        public int removableBlocks; // Maximum number of blocks that each user can remove

        // For MatchStateCode.READY before count-down
        public long beginTime;

        // For MatchStateCode.COUNT
        public long endTime;

        // For MatchStateCode.END
        public bool rematchable; // Match was free and should be matched with same match setting
        public bool savable; // Result should be saved

        /// <summary>
        /// Returns the first joined player whose mid equals the argument. Returns null when players
        /// is null or nothing matches, and skips null entries in the list.
        /// </summary>
        public MatchPlayer GetPlayer(string mid)
        {
            if (this.players == null)
            {
                return null;
            }

            return this.players.Find((MatchPlayer p) => ((p != null) && (p.mid == mid)));
        }
    }

    public class MatchRanking
    {
        private LineUser _lineUser;
        public int ranking { get; set; }
        public int score { get; set; }
        public bool mine { get; set; }
        public UserPet userPet { get; set; }
        /// <summary>
        /// The setter swaps in a fresh LineUser from FromMID when the SDK knows that mid, and keeps
        /// the assigned object otherwise; a null value throws because its mid is read.
        /// </summary>
        public LineUser lineFriend
        {
            get
            {
                return _lineUser;
            }
            set
            {
                LineUser user = LineUser.FromMID(value.mid);
                _lineUser = user ?? value;
            }
        }
    }

    public class MatchJoinToken
    {
        public string matchKey;
        public string uri;
        public string token;
        public string key;
    }
}
