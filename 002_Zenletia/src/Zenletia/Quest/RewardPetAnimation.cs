/*
 * Shows a pet reward. ShowPet looks up the pet, fills the grade sprite, name and large texture,
 * and then chooses between a "new pet" and a "power up" presentation based on whether the user
 * already owns the pet at a level other than 1. The chosen label gets a bounce-in scale tween, and
 * a sound is played by grade. Finally the skill panel is initialized. Close hides the clear
 * object.
 */
using UnityEngine;
using I2.Loc;
using Zenletia.Model;
using Zenletia.Support;
using Zenletia.World;

namespace Zenletia.Quest
{
    public class RewardPetAnimation : MonoBehaviour
    {
        public UISprite grade;
        public UILabel name;
        public UITexture petIcon;
        public UISprite newPetLabel;
        public UISprite powerUpLabel;
        public GameObject backgroundStar;
        public GameObject effectNewPet;
        public GameObject effectPowerUp;
        public GameObject clear;
        public PetSkillDescriptionPanel panelSkills;

        /// <summary>
        /// Set by ShowPet before CheckAlreadyOwned runs, because that check compares owned pets
        /// against it.
        /// </summary>
        private string rewardPetNum;

        public void ShowPet(string petNum)
        {
            gameObject.SetActive(true);

            // Pet info is resolved from the pet number, while the name, texture and skills below
            // use the resolved friendId.
            Pet rewardPet = PetInspector.instance.GetPetInfo(petNum, true);

            this.rewardPetNum = petNum;
            this.grade.spriteName = PetInspector.instance.GetGradeSpriteName(petNum, false);
            this.grade.MakePixelPerfect();
            this.name.text = I2.Loc.ScriptLocalization.Get("Text.Pet." + rewardPet.friendId + ".Name");
            this.petIcon.mainTexture = PetInspector.instance.GetTextureLarge(rewardPet.friendId);

            bool alreadyOwned = CheckAlreadyOwned();
            UISprite petLabel = null;
            // The power-up path enables the Animator and hides the new-pet effect. The new-pet
            // path disables the Animator and instead plays the icon's own TweenScale.
            if (alreadyOwned)
            {
                this.newPetLabel.gameObject.SetActive(false);
                this.powerUpLabel.gameObject.SetActive(true);
                this.GetComponent<Animator>().enabled = true;
                this.effectNewPet.SetActive(false);
                petLabel = this.powerUpLabel;
            }
            else
            {
                this.newPetLabel.gameObject.SetActive(true);
                this.powerUpLabel.gameObject.SetActive(false);
                this.GetComponent<Animator>().enabled = false;
                this.effectNewPet.SetActive(true);
                petLabel = this.newPetLabel;
                this.petIcon.GetComponent<TweenScale>().PlayForward();
            }

            if (petLabel != null)
            {
                // A new TweenScale is added on each ShowPet, scaling the label from 2x to normal
                // size over 0.9 s with BounceIn easing.
                TweenScale comp = petLabel.gameObject.AddComponent<TweenScale>();
                comp.from = new Vector3(2f, 2f, 1f);
                comp.to = Vector3.one;
                comp.duration = 0.9f;
                comp.method = UITweener.Method.BounceIn;
                comp.PlayForward();
            }

            // Grade FOUR pets get the "result_global_ranking" sound, and every other grade gets
            // "summon_basic".
            if (rewardPet.grade == Zenletia.Model.FRIEND_GRADE.FOUR)
            {
                AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("result_global_ranking", false);
            }
            else
            {
                AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("summon_basic", false);
            }

            this.panelSkills.Init(rewardPet.friendId, 3);
        }

        private UserPet GetUserPet()
        {
            foreach (UserPet pet in LineGameManager.instance.GetUser().ownPets)
            {
                if (pet.friendId == this.rewardPetNum)
                {
                    return pet;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns true only when a pet whose friendId matches rewardPetNum exists at a level other
        /// than 1. An empty or null list, no match, or a matching pet at level 1 all return false,
        /// so a level-1 pet is shown as new.
        /// </summary>
        private bool CheckAlreadyOwned()
        {
            var pets = LineGameManager.instance.GetUser().ownPets;
            if (pets == null || pets.Count == 0)
            {
                return false;
            }

            foreach (UserPet pet in pets)
            {
                if (pet.friendId == this.rewardPetNum)
                {
                    if (pet.level == 1)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private void Close()
        {
            clear.SetActive(false);
        }
    }
}
