/*
 * One card in the ranking strip. Each `Initialize` method records what the card stands for: the
 * user's own rank, a friend's rank, an invitable friend, or an empty default. It then fills
 * `RankProfileUI`, and `UpdateUI` sets the rank tag, the send tag and a freshly created pet that
 * plays a random action every 2 to 5 seconds. `OnShowProfile` opens the layer that fits the card's
 * kind. The nested `RankTag` shows medals for ranks 1–3 and a number above 3.
 */
using System;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;
using Zenletia.World;

public class RankingObjectItem : MonoBehaviour
{
    protected enum InitType
    {
        MY_RANK = 0,
        FRIEND_RANK,
        INVITABLE_FRIEND,
        DEFAULT,
    }

    private GameFriend rankFriend;
	private SdkFriend inviteFriend;
    private int score;
    private int rank;

    private GameObject friendRoot;
    private Friend petFriend;
    private GameObject sendTag;
    private RankTag rankTag;

    private RankProfileUI profileUI;

    /// <summary>
    /// Drives `UpdateUI`, `CreateFriend` and `OnShowProfile`, so it is set before `UpdateUI` runs.
    /// </summary>
    private InitType initType = InitType.DEFAULT;

    public void InitializeRankInfo(Ranking rankInfo)
    {
        SetRefObject();

        if (rankInfo != null)
        {
            initType = rankInfo.mid == SdkManager.instance.GetUserID(SdkManager.UserIdType.VALRINOR_ID) ? InitType.MY_RANK : InitType.FRIEND_RANK;
            // Own-rank cards keep no `GameFriend`, so `CreateFriend` uses the equipped pet.
            rankFriend = initType == InitType.MY_RANK ? null : rankInfo.gameFriend;
			inviteFriend = null;
            score = rankInfo.score;
            rank = rankInfo.rank;

            if (initType == InitType.MY_RANK)
            {
                profileUI.InitializeMine(score);
            }
            else
            {
                profileUI.Initialize(rankFriend != null ? rankFriend : null, score);
            }

            UpdateUI();
        }
        else
        {
            // A null entry falls back to the empty default card.
            InitializeDefault();
        }
    }

    public void InitializeInvite(SdkFriend invite)
    {
        SetRefObject();

        if (invite != null)
        {
            initType = InitType.INVITABLE_FRIEND;
            rankFriend = null;
            inviteFriend = invite;
            // Rank 0 makes `RankTag` hide the whole tag.
            score = 0;
            rank = 0;

			profileUI.InitializeInvitableFriend(inviteFriend, 0);

            UpdateUI();
        }
        else
        {
            InitializeDefault();
        }
    }

    public void InitializeDefault()
    {
        SetRefObject();

        initType = InitType.DEFAULT;
        rankFriend = null;
		inviteFriend = null;
        score = 0;
        rank = 0;

		// The null friend gives a placeholder name; `CreateFriend` then replaces it with the pet's
		// localized name.
		profileUI.InitializeInvitableFriend(null, 0);

        UpdateUI();
    }

    void UpdateUI()
    {
        rankTag.Init(rank);

        CreateFriend();

        if (initType == InitType.INVITABLE_FRIEND)
        {
            sendTag.transform.Find("IconSprite").GetComponent<UISprite>().spriteName =
                "s_rank_Invite_friend";
        }
        else if (initType == InitType.FRIEND_RANK)
        {
            sendTag.transform.Find("IconSprite").GetComponent<UISprite>().spriteName =
                "s_rank_request_heart";
        }
        // The send tag shows only on friend-rank and invite cards; other kinds keep the old icon
        // but hide it.
        sendTag.SetActive(initType == InitType.FRIEND_RANK || initType == InitType.INVITABLE_FRIEND);

        gameObject.SetActive(true);
    }

    public void SetRefObject()
    {
        if (friendRoot == null)
        {
            friendRoot = transform.Find("Friend").gameObject;
        }

        if (sendTag == null)
        {
            sendTag = transform.Find("SendTag").gameObject;
        }

        if (rankTag == null)
        {
            // Added on first use and cached in the field, so later calls reuse the same component.
            rankTag = transform.Find("RankTag").gameObject.AddComponent<RankTag>();
        }

        if (profileUI == null)
        {
            profileUI = gameObject.GetComponent<RankProfileUI>();
        }
    }

    void CreateFriend()
    {
        string petId = null;
        // Own rank uses the equipped pet's id when set, a friend rank uses the friend's id, and
        // the other cases, or missing ids, use a random default id.
        switch (initType)
        {
            case InitType.MY_RANK:
                var pet = LineGameManager.instance.GetUser().GetEquipPet();
                if (pet != null && string.IsNullOrEmpty(pet.friendId) == false)
                {
                    petId = pet.friendId;
                }
				else
				{
					petId = Friend.GetDefaultRandomFriendId();
				}
                break;
            case InitType.FRIEND_RANK:
                if (rankFriend != null && string.IsNullOrEmpty(rankFriend.friendId) == false)
                {
                    petId = rankFriend.friendId;
                }
                else
                {
					petId = Friend.GetDefaultRandomFriendId();

					// With no `GameFriend` at all, the name becomes the chosen pet's localized
					// name, looked up by key "Text.Pet.{id}.Name".
					if (rankFriend == null)
					{
						profileUI.SetNickname(I2.Loc.ScriptLocalization.Get(string.Format("Text.Pet.{0}.Name", petId)));
					}
                }
                break;
            case InitType.INVITABLE_FRIEND:
                petId = Friend.GetDefaultRandomFriendId();
                break;
			case InitType.DEFAULT:
				petId = Friend.GetDefaultRandomFriendId();
				profileUI.SetNickname(I2.Loc.ScriptLocalization.Get(string.Format("Text.Pet.{0}.Name", petId)));
				break;
        }

        // Cards are re-initialised, so any earlier pet under friendRoot is removed before another
        // is created.
        CancelInvoke("DoFriendAction");
        if (petFriend)
        {
            Destroy(petFriend.gameObject);
            petFriend = null;
        }
        // The friend's mid is passed only for friend-rank cards; the others pass null.
        var friend = Friend.Create(petId, friendRoot, rankFriend != null ? rankFriend.mid : null);
        if (friend != null)
        {
            // Shrinks the pet and draws it on the Popup sorting layer at order 20.
            friend.Scale = 0.6f;
            friend.Noise = false;
            friend.SetSortingLayer("Popup");
            friend.SetSortingOrder(20);

            petFriend = friend;

            // Every 2 to 5 seconds the pet plays an action. The chain of an earlier pet was
            // cancelled above, so only one chain runs.
            Invoke("DoFriendAction", UnityEngine.Random.Range(2f, 5f));
        }
    }

    /// <summary>
    /// Reschedules itself while the pet exists; after the pet is destroyed it tests false and the
    /// chain stops.
    /// </summary>
    void DoFriendAction()
    {
        if (petFriend)
        {
            petFriend.DoAction(0);
            Invoke("DoFriendAction", UnityEngine.Random.Range(2f, 5f));
        }
    }

    public void OnShowProfile()
    {
        switch (initType)
        {
            case InitType.MY_RANK:
                SceneManager.instance.ShowLayer("WorldMapProfileLayer", SceneManager.HidePrevLayerType.NONE,
                    null);
                break;
            case InitType.FRIEND_RANK:
                // A friend-rank card without a `GameFriend` opens nothing.
                if (this.rankFriend == null)
                {
                    return;
                }
                SceneManager.instance.ShowLayer("WorldMapProfileLayer", SceneManager.HidePrevLayerType.NONE,
                    this.rankFriend.mid);
                break;
            case InitType.INVITABLE_FRIEND:

                // A true result from the SDK check ends the tap without opening the invite.
                if (SdkManager.instance.WarningContentsInCBT()) 
                {
                    return;
                }
				var popup = SceneManager.instance.ShowLayer("InviteConfirm_Layer", SceneManager.HidePrevLayerType.NONE, inviteFriend.uuid, inviteFriend.nickname);
                var invitePopup = popup as InviteFriendPopupLayer;
                if (invitePopup != null)
                {
                    // After the invite, the card's collider and send tag are turned off so it
                    // cannot be tapped again.
                    invitePopup.SetInviteDisableAction(() =>
                    {
                        GetComponent<BoxCollider>().enabled = false;
                        sendTag.SetActive(false);
                    });
                }
                break;
            default:
                break;
        }
    }

    protected internal class RankTag : MonoBehaviour
    {
        private UISprite bgSprite;
        private UILabel rankLabel;
        private UISprite rankTagSprite;

        private void SetRefObject()
        {
            if (bgSprite == null)
            {
                bgSprite = transform.Find("RankLabelBgSprite").gameObject.GetComponent<UISprite>();
            }
            if (rankLabel == null)
            {
                rankLabel = transform.Find("RankLabel").gameObject.GetComponent<UILabel>();
            }
            if (rankTagSprite == null)
            {
                rankTagSprite = transform.Find("RankTagSprite").gameObject.GetComponent<UISprite>();
            }
        }

        /// <summary>
        /// Rank 0 hides all three parts. Ranks 1–3 show only the medal sprite, and higher ranks
        /// show the background and number without a medal. Example: rank 2 shows the second medal;
        /// rank 7 shows "7".
        /// </summary>
        public void Init(int rank)
        {
            SetRefObject();
            if (rank == 0)
            {
                bgSprite.gameObject.SetActive(false);
                rankLabel.gameObject.SetActive(false);
                rankTagSprite.gameObject.SetActive(false);
            }
            else
            {
                bgSprite.gameObject.SetActive(rank > 3);
                rankLabel.text = rank.ToString();
                rankLabel.gameObject.SetActive(rank > 3);
                rankTagSprite.gameObject.SetActive(true);
                
                switch (rank)
                {
                    case 1:
                        rankTagSprite.spriteName = "s_rank_ranking_1st";
                        break;
                    case 2:
                        rankTagSprite.spriteName = "s_rank_ranking_2nd";
                        break;
                    case 3:
                        rankTagSprite.spriteName = "s_rank_ranking_3rd";
                        break;
                    default:
                        rankTagSprite.gameObject.SetActive(false);
                        break;
                }
            }
        }
    }
}
