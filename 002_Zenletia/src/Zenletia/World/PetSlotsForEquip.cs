/*
 * Window that lets the user pick one of three pet slots for a pet to equip. Initialize stores the
 * pet id and builds the slots once, by cloning Slot_1 sideways. Each display fills every slot with
 * the user's equipped pet and sets the slots' purchased states from the user's flags. A slot click
 * records its index and closes the window. Close hides the layer and, when both a slot and a pet
 * id are set, announces the chosen slot index to SELECT_SLOT observers after the hide.
 */
using System;
using UnityEngine;
using Zenletia.Support;
using Zenletia.Common;
using ZenleTia.Extensions;

namespace Zenletia.World
{
    /// <summary>
    /// pet slot for using pet
    /// </summary>
    public class PetSlotsForEquip : WindowBase
    {
        private string _petUpToEquip;
        /// <summary>
        /// -1 means no slot was chosen. Closing with the button keeps it, so no selection is
        /// announced.
        /// </summary>
        private Int32 _nSelectedSlotIndex = -1;

        private bool _initialized = false;

        private GridItemPetSlot[] _arrSlots;
        private UIButtonMessage _btnClose;

        public override void Initialize(params object[] param)
        {
            base.Initialize(param);
            // The first parameter must be non-null; its string form is the id of the pet to equip.
            _petUpToEquip = param[0].ToString();

            this._init();
            this._show();
        }

        public void Close()
        {
            // No slot chosen or no pet id means a plain hide with no notification.
            if (-1 == _nSelectedSlotIndex || (null == _petUpToEquip || string.Empty == _petUpToEquip))
            {
                SceneManager.instance.HideLayer(null);
            }
            else
            {
                // The notification runs in the hide callback, so observers act only after this
                // layer is gone. Only the index string is sent.
                SceneManager.instance.HideLayer(()=>{
                    Model.Pet petInfo = PetInspector.instance.GetPetInfo(_petUpToEquip, true);
                    Observer.Call(SubscribeType.SELECT_SLOT, _nSelectedSlotIndex.ToString());
                });
            }
        }

        private void _show()
        {
            // Purchased states are refreshed on every show, not only on first build, so a slot
            // bought meanwhile appears unlocked.
            Show(null, true);
            this.gameObject.SetActive(true);
            this._updatePurchasedStates();
        }

        private void _hide()
        {
            this.gameObject.SetActive(false);
        }

        private void _init()
        {
            if (this._initialized)
            {
                return;
            }

            // The close button sends the "Close" message to this object, which runs Close.
            this._btnClose = this.transform.Find("BtnClose").GetComponent<UIButtonMessage>();
            this._btnClose.target = this.gameObject;
            this._btnClose.functionName = "Close";

            this._arrSlots = new GridItemPetSlot[3];
            for (Int32 nIndex = 0; nIndex < this._arrSlots.Length; nIndex++)
            {
                if (0 == nIndex)
                {
                    this._arrSlots[0] = this.transform.Find("Slot_1").gameObject.AddComponent<GridItemPetSlot>();
                }
                else
                {
                    this._arrSlots[nIndex] = (Instantiate(this._arrSlots[0].gameObject) as GameObject).GetComponent<GridItemPetSlot>();
                    this._arrSlots[nIndex].name = "Slot_" + (nIndex + 1);
                    this._arrSlots[nIndex].transform.parent = this._arrSlots[0].transform.parent;
                    this._arrSlots[nIndex].gameObject.layer = this._arrSlots[0].gameObject.layer;
                    this._arrSlots[nIndex].transform.localScale = this._arrSlots[0].transform.localScale;
                    // Each clone moves 206 units (202 + 4) per index along x: Slot_2 at +206 and
                    // Slot_3 at +412.
                    this._arrSlots[nIndex].transform.localPosition = new Vector3(this._arrSlots[0].transform.localPosition.x + (202f + 4f) * nIndex, this._arrSlots[0].transform.localPosition.y, this._arrSlots[0].transform.localPosition.z);
                }

                // Handlers are attached inside the one-time build, so each slot calls _onClickSlot
                // once per click.
                this._arrSlots[nIndex].OnMouseClick += new GridItemBase.DelegateCallBack(_onClickSlot);
                this._arrSlots[nIndex].init(nIndex);
            }

            this._displaySlots();
            this._initialized = true;
        }

        private void _displaySlots()
        {
            Model.User user = LineGameManager.instance.GetUser();
            for (Int32 nIndex = 0; nIndex < this._arrSlots.Length; nIndex++)
            {
                this._arrSlots[nIndex].Clear();
                // Every slot is cleared and then given the same equipped pet before redrawing.
                this._arrSlots[nIndex].SetData((object)user.GetEquipPet());
                this._arrSlots[nIndex].UpdateData();
            }
        }

        private void _onClickSlot(Int32 index)
        {
            _nSelectedSlotIndex = index;
            this.Close();
        }

        private void _updateSlots(Int32 nSlotIndex, Model.UserPet pet)
        {
            this._displaySlots();
        }

        private void _updatePurchasedStates()
        {
            // Slot 1 is always purchased (1). Slots 2 and 3 get 1 or 0 from the user's purchase
            // flags.
            this._arrSlots[0].purchasedState = 1;
            if (LineGameManager.instance.GetUser().secondPetSlotPurchased == true)
            {
                this._arrSlots[1].purchasedState = 1;
            }
            else
            {
                this._arrSlots[1].purchasedState = 0;
            }

            if (LineGameManager.instance.GetUser().thirdPetSlotPurchased == true)
            {
                this._arrSlots[2].purchasedState = 1;
            }
            else
            {
                this._arrSlots[2].purchasedState = 0;
            }
        }
    }
}
