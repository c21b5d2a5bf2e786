/*
 * Fills one pet cell: the localized name, the grade sprite, and either the level and medium icon
 * for an owned pet or a silhouette for one not owned. The equipped tag and the rare marker are
 * never shown together. When the pet is the user's equipped pet the tag shows; otherwise the
 * marker shows for FOUR grade. Select and DeSelect switch between these two states by the same
 * rule. ShowInfo opens PetInfoLayer in a way that depends on which layer built the cell. Awake
 * must run before Init, because Init uses the rare sprite cached there.
 */
using UnityEngine;
using ZenleTia.Extensions;
using LitJson;

namespace Zenletia.World
{
    public class PetSimpleInfo : MonoBehaviour
    {
        public UILabel name;
        public UITexture petIcon;
        public UILabel levelLabel;
        public UILabel level;
        public UISprite grade;
        public GameObject equipTag;

        private Model.Pet pet;
        private Model.UserPet userPet;
        private PetShopLayer petShopLayer;
        /// <summary>
        /// Set by Init; it makes ShowInfo hide one previous layer and pass PET_SELECT instead of
        /// PET_SHOP.
        /// </summary>
        private bool isCallByPetSelectLayer;

        public GameObject spRare;
        private UISprite spriteRare;
        public void Awake()
        {
            // The public field is overwritten here with the child "SpRare", so any value assigned
            // in the inspector is replaced.
            spRare = transform.Find("SpRare").gameObject;
            spriteRare = spRare.GetComponent<UISprite>();
            spriteRare.enabled = false;
        }
        public void Init(Model.Pet pet, Model.UserPet userPet, JsonData petJsonData, PetShopLayer petShopLayer, bool isCallByPetSelectLayer)
        {
            equipTag.SetActive(false);
            this.pet = pet;
            this.userPet = userPet;
            this.petShopLayer = petShopLayer;

            // The name key is built from the friendId between fixed parts, so each pet needs its
            // own "Text.Pet.<id>.Name" entry.
            name.text = I2.Loc.ScriptLocalization.Get("Text.Pet." + pet.friendId + ".Name");

            this.isCallByPetSelectLayer = isCallByPetSelectLayer;

            if (userPet != null)
            {
                level.text = userPet.level.ToString();
                levelLabel.gameObject.SetActive(true);
                level.gameObject.SetActive(true);
                petIcon.mainTexture = PetInspector.instance.GetTextureMedium(pet.friendId);
                petIcon.depth = 6;
                petIcon.MakePixelPerfect();
                petIcon.gameObject.MakeObjectSlopping();

                // The user's equipped pet may be null, which is checked before its friendId is
                // compared with this pet's.
                if (Zenletia.Support.LineGameManager.instance.GetUser().GetEquipPet() != null && Zenletia.Support.LineGameManager.instance.GetUser().GetEquipPet().friendId == pet.friendId)
                {
                    equipTag.SetActive(true);
                    // An equipped pet shows the tag in place of the rare marker, even for FOUR
                    // grade.
                    spriteRare.enabled = false;
                }
                else
                {
                    equipTag.SetActive(false);
                    if (pet.grade == Model.FRIEND_GRADE.FOUR)
                    {
                        spriteRare.enabled = true;
                    }
                    else
                    {
                        spriteRare.enabled = false;
                    }
                }
            }
            else
            {
                // A pet the user does not own shows no level, its silhouette and no slopping
                // effect, but the rare marker still follows its grade.
                levelLabel.gameObject.SetActive(false);
                level.gameObject.SetActive(false);
                petIcon.mainTexture = PetInspector.instance.GetTextureSilhouette(pet.friendId);
                petIcon.depth = 6;
                petIcon.MakePixelPerfect();
                petIcon.gameObject.DisableObjectSlopping();
                if (pet.grade == Model.FRIEND_GRADE.FOUR)
                {
                    spriteRare.enabled = true;
                }
                else
                {
                    spriteRare.enabled = false;
                }
            }

            grade.spriteName = PetInspector.instance.GetGradeSpriteName(pet.friendId, false);
            grade.MakePixelPerfect();
        }

        /// <summary>
        /// Returns the cell to the unequipped look: the tag is hidden and the rare marker is shown
        /// again for FOUR grade.
        /// </summary>
        public void DeSelect()
        {
            equipTag.SetActive(false);
            if (pet.grade == Model.FRIEND_GRADE.FOUR)
            {
                spriteRare.enabled = true;
            }
            else
            {
                spriteRare.enabled = false;
            }
        }

        public void Select()
        {
            equipTag.SetActive(true);
            spriteRare.enabled = false;
        }

        public Model.Pet GetPet()
        {
            return pet;
        }

        /// <summary>
        /// From the pet select layer, one previous layer is hidden; from the shop, none is. The pet
        /// and the caller type are passed as the layer parameters.
        /// </summary>
        public void ShowInfo()
        {
            if (isCallByPetSelectLayer)
            {
                SceneManager.instance.ShowLayer("PetInfoLayer", SceneManager.HidePrevLayerType.ONE, new System.Object[] { pet, PET_INFO_CALL_TYPE.PET_SELECT });
            }
            else
            {
                SceneManager.instance.ShowLayer("PetInfoLayer", SceneManager.HidePrevLayerType.NONE, new System.Object[] { pet, PET_INFO_CALL_TYPE.PET_SHOP });
            }
        }
    }
}
