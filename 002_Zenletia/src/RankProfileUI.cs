/*
 * Fills a ranking profile card: background, name, score and photo. `Initialize` and
 * `InitializeInvitableFriend` turn a game friend or an invitable friend into a name and photo URL
 * and pass them to `InitializeUI` with friend colours. `InitializeMine` uses the signed-in user's
 * nickname and photo, the "mine" background and black text. Child references are looked up on each
 * initialise; the score label is optional.
 */
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

public class RankProfileUI : MonoBehaviour
{
    private readonly Color myNameColor = Color.black;
    private readonly Color myScoreColor = Color.black;
    private readonly Color friendNameColor = Color.white;

    /// <summary>
    /// Channels 192, 203 and 68 out of 255, converted to the 0–1 range `Color` uses.
    /// </summary>
    private readonly Color  friendScoreColor = new Color (192f / 255f, 203f / 255f, 68f / 255f);


    private UISprite bgSprite;
    private UILabel nameLabel;
    private UILabel scoreLabel;
    private GameObject maskingProfile;
    private UITexture profileTexture;
    
    void SetRefObject()
    {
        if (bgSprite == null)
        {
            bgSprite = transform.Find("BgSprite").gameObject.GetComponent<UISprite>();
        }

        if (nameLabel == null)
        {
            nameLabel = transform.Find("NameLabel").gameObject.GetComponent<UILabel>();
        }

        // `ScoreLabel` may be absent; all score steps then do nothing.
        if (scoreLabel == null && transform.Find("ScoreLabel") != null)
        {
            scoreLabel = transform.Find("ScoreLabel").gameObject.GetComponent<UILabel>();
        }

        if (maskingProfile == null)
        {
            maskingProfile = transform.Find("ProfileMaskPanel").gameObject;
        }

        if (profileTexture == null)
        {
            profileTexture = transform.Find("ProfileMaskPanel/ProfileTexture").gameObject.GetComponent<UITexture>();
        }
    }

    /// <summary>
    /// A null friend gets a placeholder name from "Someone" and a random number from 1 to 999 (the
    /// int upper bound is exclusive), plus an empty URL, which hides the photo.
    /// </summary>
    public void Initialize(GameFriend friend, int score)
    {
        InitializeUI(
            friend == null ? "Someone" + UnityEngine.Random.Range(1, 1000).ToString() : friend.nickname,
            friend == null ? string.Empty : friend.profileImgUrl, 
            score);
    }

    public void InitializeInvitableFriend(SdkFriend friend, int score)
    {
        InitializeUI(
            friend == null ? "Someone" + UnityEngine.Random.Range(1, 1000).ToString() : friend.nickname,
            friend == null ? string.Empty : friend.profileImageUrl,
            score);
    }
    
    /// <summary>
    /// Resets every part of the card, so a reused card shows none of its previous content.
    /// </summary>
    private void InitializeUI(string nickname, string profileUrl, int score)
    {
        SetRefObject();

        bgSprite.spriteName = "s_rank_profile_back";

        SetNickname(nickname);
        nameLabel.color = friendNameColor;

        if (scoreLabel != null)
        {
            scoreLabel.color = friendScoreColor;
        }

        if (scoreLabel != null)
        {
            // Zero or a negative score shows nothing; otherwise N0 adds group separators, e.g.
            // 1234567 becomes "1,234,567" in a culture that uses commas.
            scoreLabel.text = score > 0 ? score.ToString("N0") : string.Empty;
        }

        LoadProfileImage(profileUrl);
    }

    /// <summary>
    /// The nickname and photo URL come from the SDK user rather than from a parameter.
    /// </summary>
    public void InitializeMine(int score)
    {
        SetRefObject();

        bgSprite.spriteName = "s_rank_profile_back_mine";

        nameLabel.text = ZenleTiaUtils.DisplayNickname(SdkManager.instance.GetUserNickname(), 0);
        nameLabel.color = myNameColor;

        if (scoreLabel != null)
        {
            scoreLabel.color = myScoreColor;
        }

        if (scoreLabel != null)
        {
            scoreLabel.text = score > 0 ? score.ToString("N0") : string.Empty;
        }

        LoadProfileImage(SdkManager.instance.GetUserProfileImgUrl());
    }
    
    /// <summary>
    /// With an empty URL the mask is hidden, so a reused card shows no photo.
    /// </summary>
    private void LoadProfileImage(string profileUrl)
    {
        if (string.IsNullOrEmpty(profileUrl) == false)
        {
            maskingProfile.gameObject.SetActive(true);
            ProfilePhotoManager.instance.LoadPhoto(profileUrl, profileTexture);
        }
        else
        {
            maskingProfile.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Requires a prior initialise call, since `nameLabel` is only cached by `SetRefObject`.
    /// </summary>
    public void SetNickname(string nickname)
    {
        nameLabel.text = ZenleTiaUtils.DisplayNickname(nickname, 0);
    }
}
