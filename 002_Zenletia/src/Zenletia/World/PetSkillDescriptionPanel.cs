/*
 * Builds three skill rows from the child Desc_1 by cloning it, each 50 units lower than the last.
 * It records the first row's font size once, as the baseline. It then fills the rows with the
 * pet's petSkills text and sets every row to the smallest fitted size among them, so the rows
 * match. Init and Awake may come in either order. Init stores the pet and displays only after
 * Awake has built the rows, and Awake displays if a pet was already set. The stored place decides
 * whether the rows show arrows.
 */
using System;
using UnityEngine;
using ZenleTia.Extensions;

namespace Zenletia.World
{
    /// <summary>
    /// Pet skill description panel class
    /// </summary>
    public class PetSkillDescriptionPanel : MonoBehaviour
    {
        /// <summary>
        /// Place codes a caller passes as the scene to Init. Only PET_SPIN is compared anywhere.
        /// </summary>
        private const Int32 WORLD_PET_SHOP = 1;
        private const Int32 BATTLE_PET_SHOP = 2;
        private const Int32 PET_SPIN = 3;

        private Int32 _place;
        private Model.Pet _pet;
        private PetSkillDescription[] _skills;
        private bool _initialized;
        /// <summary>
        /// -1 marks the baseline as not yet measured; _setOriginFontSize fills it in once.
        /// </summary>
        private Int32 _originFontSize = -1; // for ingame pet skill tutorial

        public void Awake()
        {
            // Stops a second Awake call from cloning another set of rows.
            if (_initialized)
            {
                return;
            }

            // Create child
            this._skills = new PetSkillDescription[3];

            // First description
            this._skills[0] = this.transform.Find("Desc_1").gameObject.AddComponent<PetSkillDescription>();

            // Clones from index 1 on, each offset 50 units per index: Desc_2 sits at -50 and
            // Desc_3 at -100 relative to Desc_1.
            for (Int32 nIndex = 1; nIndex < this._skills.Length; nIndex++)
            {
                // Desc_1 already carries the added PetSkillDescription, so each clone has one too,
                // and its Awake caches that clone's own children.
                this._skills[nIndex] = (Instantiate(this._skills[0].gameObject) as GameObject).GetComponent<PetSkillDescription>();
                this._skills[nIndex].name = "Desc_" + (nIndex + 1);
                this._skills[nIndex].transform.parent = this._skills[0].transform.parent;
                this._skills[nIndex].gameObject.layer = this._skills[0].gameObject.layer;
                this._skills[nIndex].transform.localScale = this._skills[0].transform.localScale;
                this._skills[nIndex].transform.localPosition = this._skills[0].transform.localPosition + new Vector3(0, -50 * nIndex, 0);
            }

            // for lingame pet skill tutorial
            _setOriginFontSize();

            // Covers the case where Init ran before Awake: the stored pet is displayed once the
            // rows exist.
            if (this._pet != null)
            {
                this._displayContent();
            }
            _initialized = true;
        }

        /// <summary>
        /// Init pet and scene
        /// </summary>
        public void Init(string nPetNum, Int32 scene)
        {
            // The place is stored even when no pet is found. A null pet simply leaves the rows
            // untouched.
            this._pet = PetInspector.instance.GetPetInfo(nPetNum, true);
            this._place = scene;
            if (this._pet == null)
            {
                return;
            }

            if (this._initialized)
            {
                this._displayContent();
            }
        }

        /// <summary>
        /// Clear pet skill desription
        /// </summary>
        public void Reset()
        {
            // Clears the text of rows 1 and 2 only. Row 0 keeps its text, and no row is hidden.
            for (Int32 nIndex = 1; nIndex < this._skills.Length; nIndex++)
            {
                this._skills[nIndex].transform.Find("Label").GetComponent<UILabel>().text = String.Empty;
            }
        }

        private void _displayContent()
        {
            this._onClickTab(0);
        }

        // category part
        private void _onClickTab(Int32 index)
        {
            // Hiding every row first means a pet with fewer skills does not leave the previous
            // pet's rows on screen.
            this._hideAllSkills();
            if (this._pet == null || String.IsNullOrEmpty(this._pet.friendId))
            {
                return;
            }
            this._displayWorldSkills();
        }

        // skill part
        private void _hideAllSkills()
        {
            for (Int32 nIndex = 0; nIndex < this._skills.Length; nIndex++)
            {
                this._skills[nIndex].Hide();
            }
        }

        private void _setOriginFontSize()
        {
            // Writes sample text into row 0 so its label fits once, then keeps that fitted size as
            // the baseline.
            if (_originFontSize == -1)
            {
                _skills[0].Init("test", false);
                _originFontSize = _skills[0].fontSize;
            }
        }

        private void _restoreFontSize()
        {
            for (Int32 nIndex = 0; nIndex < this._skills.Length; nIndex++)
            {
                this._skills[nIndex].fontSize = _originFontSize;
            }
        }

        /// <summary>
        /// if place is pet spin and pet level > 1 : show arrow
        /// </summary>
        private void _displayWorldSkills()
        {
            // Every row goes back to the baseline before filling, so sizes shrunk for an earlier
            // pet do not carry over.
            _restoreFontSize();

            Model.UserPet userPet = PetInspector.instance.GetUserPet(this._pet.friendId); // pet 사용중인지 체크
            // A pet the user does not own is treated as level 1, which never shows the arrow.
            if (userPet == null)
            {
                userPet = new Model.UserPet();
                userPet.friendId = this._pet.friendId;
                userPet.level = 1;
            }

            string format;
            Int32 nMinimumFontSize = _originFontSize;

            if (this._pet.petSkills != null)
            {
                // Row i shows skill i, so petSkills must have no more than three entries or the
                // row lookup throws.
                for (Int32 nIndex = 0; nIndex < this._pet.petSkills.Length; nIndex++)
                {
                    this._skills[nIndex].Hide();

                    if (this._pet.petSkills[nIndex] == null)
                    {
                        continue;
                    }

                    if (this._pet.petSkills[nIndex].description != null)
                    {
                        this._skills[nIndex].Show();
                        // The description is a localization key, and the skill point fills its {0}
                        // placeholder.
                        format = String.Format(I2.Loc.ScriptLocalization.Get(this._pet.petSkills[nIndex].description), PetInspector.instance.GetPetSkillPoint(this._pet.friendId, nIndex, false));
                        if (this._place == PET_SPIN && userPet.level > 1)
                        {
                            this._skills[nIndex].Init(format, true);
                        }
                        else
                        {
                            this._skills[nIndex].Init(format, false);
                        }
                        // Tracks the smallest fitted size. For example, with a baseline of 24 and
                        // rows fitted at 22 and 20, every row ends at 20.
                        if (nMinimumFontSize > this._skills[nIndex].fontSize)
                        {
                            nMinimumFontSize = this._skills[nIndex].fontSize;
                        }
                    }
                }
            }

            // Applied to all three rows, hidden ones included, so rows shown later start at the
            // same size.
            for (Int32 nIndex = 0; nIndex < this._skills.Length; nIndex++)
            {
                this._skills[nIndex].fontSize = nMinimumFontSize;
            }
        }

        /// <summary>
        /// if place is pet spin and pet level > 1 : show arrow
        /// </summary>
        private void _displayBattleSkills()
        {
            _restoreFontSize();

            Model.UserPet userPet = PetInspector.instance.GetUserPet(this._pet.friendId); // pet 사용중인지 체크
            if (userPet == null)
            {
                userPet = new Model.UserPet();
                userPet.friendId = this._pet.friendId;
                userPet.level = 1;
            }

            string format;
            Int32 nMinimumFontSize = _originFontSize;

            if (this._pet.matchSkills != null)
            {
                for (Int32 nIndex = 0; nIndex < this._pet.matchSkills.Length; nIndex++)
                {
                    this._skills[nIndex].Hide();

                    if (this._pet.matchSkills[nIndex] == null)
                    {
                        continue;
                    }

                    if (this._pet.matchSkills[nIndex].description != null)
                    {
                        this._skills[nIndex].Show();
                        format = String.Format(I2.Loc.ScriptLocalization.Get(this._pet.matchSkills[nIndex].description), PetInspector.instance.GetPetSkillPoint(this._pet.friendId, nIndex, true));
                        if (this._place == PET_SPIN && userPet.level > 1)
                        {
                            this._skills[nIndex].Init(format, true);
                        }
                        else
                        {
                            this._skills[nIndex].Init(format, false);
                        }
                        if (nMinimumFontSize > this._skills[nIndex].fontSize)
                        {
                            nMinimumFontSize = this._skills[nIndex].fontSize;
                        }
                    }
                }
                for (Int32 nIndex = 0; nIndex < this._skills.Length; nIndex++)
                {
                    this._skills[nIndex].fontSize = nMinimumFontSize;
                }
            }
        }
    }
}
