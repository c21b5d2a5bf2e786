/*
 * Shows up to three friend profile slots that sit folded into a stack and fan out when tapped.
 * Init decides which slots exist and shows each one's default image, ShowFriendProfile swaps in
 * loaded photos, and ShowDefaultImage switches back to the defaults. ShowFriendList fans the slots
 * out, and the Close coroutine then calls HideFriendList to fold them back after three seconds.
 * Each of these steps switches colliders and the button message, so a tap on the folded stack
 * reopens it and a tap on a fanned slot reaches that slot's images.
 * ShowFirst/Second/ThirdFriendProfile open the profile layer for the friend at that index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Zenletia.Common;
using Zenletia.Model;
using I2.Loc;
using Zenletia.Support;

namespace Zenletia.World
{
    public class FriendProfileItem : MonoBehaviour
    {
        public GameObject[] 		profiles;
        public GameObject[]		    defaultProfiles;
        public SpriteRenderer[] 	friendPics;
        private int		    		activeStage;
        private List<GameFriend> 	gameFriends;

        public void Init(List<GameFriend> gameFriends, int activeStage)
        {
            this.gameFriends = gameFriends;
            this.activeStage = activeStage;

            this.gameObject.transform.localPosition = new Vector3 (86, -10, 0);

            // Slots 0 to Count-1 get the default image with the photo hidden. The arrays must hold
            // at least Count entries, and at least three for the fixed loops below.
            for (int i = 0; i < gameFriends.Count; i++)
            {
                this.profiles[i].gameObject.SetActive (true);

                defaultProfiles [i].SetActive (true);
                this.friendPics [i].gameObject.SetActive (false);
            }

            // Counts down from the last slot to hide the empty ones. With one friend, i runs 2
            // then 1, hiding slots 2 and 1. With three friends the loop body never runs.
            for (int i = 2; i >= gameFriends.Count; i--)
            {
                this.profiles[i].gameObject.SetActive(false);
            }

            // A single friend gets the fanned-out state at once, without the timed fold-back, and
            // only slot 0's images accept taps.
            if (gameFriends.Count == 1)
            {
                for (int i = 0; i < 3; i++)
                {
                    profiles [i].GetComponent<TweenPosition> ().PlayForward ();
                    profiles [i].GetComponent<UIButtonMessage> ().functionName = string.Empty;
                    profiles [i].GetComponent<BoxCollider> ().enabled = false;
                }

                this.defaultProfiles [0].gameObject.GetComponent<BoxCollider> ().enabled = true;
                this.friendPics [0].gameObject.GetComponent<BoxCollider> ().enabled = true;
            }
		}

		public void ShowDefaultImage()
        {
            for(int i = 0; i < gameFriends.Count; i++) {
                defaultProfiles[i].SetActive(true);
                friendPics[i].gameObject.SetActive(false);
            }
        }

        public void ShowFriendProfile()
        {
            for (int i = 0; i < gameFriends.Count; i++) 
            {
                string profileUrl = (gameFriends[i] != null) ? gameFriends[i].profileImgUrl : null;
                SpriteRenderer spriteRenderer = friendPics[i];
                if (!string.IsNullOrEmpty (profileUrl))
                {
                    ProfilePhotoManager.instance.LoadPhotoSpriteInRenderer(profileUrl, spriteRenderer, 52);
                    friendPics[i].gameObject.SetActive (true);
                }
            }
        }

        private IEnumerator Close()
        {
            yield return new WaitForSeconds (3f);
            this.HideFriendList ();
        }

        public void ShowFriendList()
        {
            for (int i = 0; i < 3; i++)
            {
                profiles [i].GetComponent<TweenPosition> ().PlayForward ();
                profiles [i].GetComponent<UIButtonMessage> ().functionName = string.Empty;
                profiles [i].GetComponent<BoxCollider> ().enabled = false;

                defaultProfiles [i].GetComponent<BoxCollider> ().enabled = true;
                friendPics [i].GetComponent<BoxCollider> ().enabled = true;
            }

            // Each call starts its own coroutine, so a second tap within three seconds does not
            // push back the first fold-back.
            StartCoroutine (this.Close ());
        }

        public void HideFriendList()
        {
            for (int i = 0; i < 3; i++)
            {
                profiles [i].GetComponent<TweenPosition> ().PlayReverse ();
                profiles [i].GetComponent<BoxCollider> ().enabled = true;
                // UIButtonMessage sends this method name on click, so a tap on the folded stack
                // calls ShowFriendList again.
                profiles [i].GetComponent<UIButtonMessage> ().functionName = "ShowFriendList";

                defaultProfiles [i].GetComponent<BoxCollider> ().enabled = false;
                friendPics [i].GetComponent<BoxCollider> ().enabled = false;
            }
        }

        public void ShowFirstFriendProfile()
        {
            // Needs at least one friend in the list. The second and third variants need two and
            // three.
            SceneManager.instance.ShowLayer ("WorldMapProfileLayer", SceneManager.HidePrevLayerType.ONE, new object[]{ gameFriends[0].mid });					
        }

        public void ShowSecondFriendProfile()
        {
            SceneManager.instance.ShowLayer ("WorldMapProfileLayer", SceneManager.HidePrevLayerType.ONE, new object[]{ gameFriends[1].mid });					
        }

        public void ShowThirdFriendProfile()
        {
            SceneManager.instance.ShowLayer ("WorldMapProfileLayer", SceneManager.HidePrevLayerType.ONE, new object[]{ gameFriends[2].mid });					
        }
    }
}
