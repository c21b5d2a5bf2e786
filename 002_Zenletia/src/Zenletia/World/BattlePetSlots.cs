/*
 * Drives the three battle pet slot buttons. The first Show fetches slot prices through the API,
 * polls until they arrive, and then runs Show again. That second run builds the slots once by
 * cloning Slot_1 and refreshes pet data, sale badges and purchase states. Clicking a slot the user
 * hasn't bought asks to purchase it, and the third slot requires the second. Any other click opens
 * PetSelectorLayer. A finished purchase updates the sale badges and plays the open effect on the
 * selected slot. Observer messages can also select a slot or refresh the pet list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Support;
using Zenletia.Model;
using Zenletia.Common;

namespace Zenletia.World
{
    public class BattlePetSlots : MonoBehaviour, ISubscriber
    {
        public void Subscribe(SubscribeType type, string value)
        {
            switch (type)
            {
                case SubscribeType.SELECT_SLOT:
                    {
                        // The value must be a decimal integer string; Convert.ToInt32 throws on
                        // other text.
                        _nSelectedSlot = System.Convert.ToInt32(value);
                    }
                    break;

                // Pet data is refreshed first, then the sale badges, which need _productSlots;
                // _arrSlots is only built after the prices arrive.
                case SubscribeType.UPDATE_PET_LIST:
                    _updateSlots();
                    _updateSaleStates();
                    break;

                default:
                    break;
            }
        }

        public void OnDestroy()
        {
            Observer.Remove(this);

            StopCoroutine("_threadGetSlotPrice");
        }

        public void Show()
        {
            gameObject.SetActive(true);

            // Without prices, slot setup is deferred: the coroutine calls Show again once
            // _productSlots is set.
            if (_productSlots == null)
            {
                StartCoroutine(_threadGetSlotPrice());
                return;
            }

            _init();
            int i;
            for (i = 0; i < _arrSlots.Length; i++)
            {
                _arrSlots[i].gameObject.SetActive(true);
            }

            _updateSlots();
            _updateSaleStates();
            _updatePurchasedStates();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            // Before the first full Show, no slots exist, so only the root is deactivated.
            if (_arrSlots == null) return;

            int i;
            for (i = 0; i < _arrSlots.Length; i++)
            {
                _arrSlots[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Sends the price request, waits in 0.1 s steps until its success callback sets
        /// _productSlots, then reruns Show down its full path.
        /// </summary>
        IEnumerator _threadGetSlotPrice()
        {
            _getPetSlotPrice();
            while (_productSlots == null)
            {
                yield return new WaitForSeconds(0.1f);
            }

            Show();
        }

        void _init()
        {
            // Slots are created and the observer is registered only on the first call.
            if (_initialized == true) return;

            Observer.Add(this);

            _arrSlots = new GridItemPetSlot[3];

            Vector3 firstPosition = Vector3.zero;
            for (int i = 0; i < _arrSlots.Length; i++)
            {
                if (i == 0)
                {
                    // Slot 0 is the Slot_1 object already in the scene, and slots 1 and 2 are
                    // clones of it with the same parent, layer and scale.
                    _arrSlots[0] = transform.Find("Slot_1").gameObject.AddComponent<GridItemPetSlot>();
                    firstPosition = _arrSlots[0].transform.localPosition;
                }
                else
                {
                    _arrSlots[i] = (GameObject.Instantiate(_arrSlots[0].gameObject) as GameObject).GetComponent<GridItemPetSlot>();
                    _arrSlots[i].name = "Slot_" + (i + 1);
                    _arrSlots[i].transform.parent = _arrSlots[0].transform.parent;
                    _arrSlots[i].gameObject.layer = _arrSlots[0].gameObject.layer;
                    _arrSlots[i].transform.localScale = _arrSlots[0].transform.localScale;
                }

                _arrSlots[i].init(i);
                _arrSlots[i].OnMouseClick += _onClickSlot;

                // Slots are spaced 206 units apart on x from the first slot, with y set to 0. For
                // example, a first x of -206 gives -206, 0 and 206.
                _arrSlots[i].transform.localPosition = new Vector3(firstPosition.x + (206 * i), 0, firstPosition.z);
            }

            _initialized = true;
        }

        /// <summary>
        /// Each slot is cleared and given the same equipped pet before it updates itself.
        /// </summary>
        void _updateSlots()
        {
            if (_arrSlots == null) return;

            for (int i = 0; i < _arrSlots.Length; i++)
            {
                _arrSlots[i].Clear();
                _arrSlots[i].SetData(LineGameManager.instance.GetUser().GetEquipPet());
                _arrSlots[i].UpdateData();
            }
        }

        void _updateSaleStates()
        {
            if (_arrSlots == null) return;

            // Indexed by slot; slot 0 always counts as purchased.
            _purchasedStates = new bool[3];
            _purchasedStates[0] = true;
            _purchasedStates[1] = LineGameManager.instance.GetUser().secondPetSlotPurchased;
            _purchasedStates[2] = LineGameManager.instance.GetUser().thirdPetSlotPurchased;

            _arrSlots[0].saleState = false;
            _arrSlots[1].saleState = false;
            _arrSlots[2].saleState = false;

            // Product 0 prices the second slot and product 1 the third. A badge shows only while
            // that slot is unbought and its sale price differs from its original price, for
            // example 100 against 80.
            if (_productSlots[0] != null
            && _productSlots[0].originalPrice != _productSlots[0].salePrice
            && !_purchasedStates[1])
            {
                _arrSlots[1].saleState = true;
            }

            if (_productSlots[1] != null
            && _productSlots[1].originalPrice != _productSlots[1].salePrice
            && !_purchasedStates[2])
            {
                _arrSlots[2].saleState = true;
            }
        }

        /// <summary>
        /// The slot is stored before branching, so the purchase callback knows which slot to open.
        /// </summary>
        void _onClickSlot(int index)
        {
            _nSelectedSlot = index;

            if (_nSelectedSlot == 1 && !LineGameManager.instance.GetUser().secondPetSlotPurchased)
            {
                _askPurchaseSlot(1);
            }
            else if (_nSelectedSlot == 2 && !LineGameManager.instance.GetUser().thirdPetSlotPurchased)
            {
                // The third slot can only be bought after the second; otherwise a popup explains
                // this.
                if (LineGameManager.instance.GetUser().secondPetSlotPurchased)
                {
                    _askPurchaseSlot(2);
                }
                else
                {
                    string popupMessage = I2.Loc.ScriptLocalization.Get("Text.Dialogue.MustBuy2ndPetSlot");
                    SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, popupMessage, UIWidget.Pivot.Center);
                }
            }
            else
            {
                // Purchased slots, including slot 0, open the pet selector.
                SceneManager.instance.ShowLayer("PetSelectorLayer", SceneManager.HidePrevLayerType.NONE);
            }
        }

        void _getPetSlotPrice()
        {
            ApiRequest.PetSlot().Call(
                (result) =>
                {
                    // Setting this field is what ends the polling in _threadGetSlotPrice.
                    _productSlots = result.products;
                },
                (errorType) =>
                {
                    Zentazo.Logger.Log(errorType.ToString());
                }
                );
        }

        void _askPurchaseSlot(int nSlotIndex)
        {
            // Slot 1 maps to product 0 and slot 2 to product 1.
            Product product = _productSlots[nSlotIndex - 1];

            string message = null;
            // The message shows the original price when there is no sale, and the sale price
            // otherwise.
            if (product.originalPrice == product.salePrice)
            {
                message = string.Format(I2.Loc.ScriptLocalization.Get("Text.Shop.Buy.PetSlot"), product.originalPrice);
            }
            else  // 세일상품
            {
                message = string.Format(I2.Loc.ScriptLocalization.Get("Text.Shop.Buy.PetSlot"), product.salePrice);
            }

            CoinManager.instance.BuyProduct("PetSlotPurchaseLayer", product, message, _onCompletePurchaseSlot);
        }

        /// <summary>
        /// Re-evaluates the badges and plays the open effect on the slot chosen by the last click.
        /// </summary>
        void _onCompletePurchaseSlot(List<PurchaseResult> results)
        {
            _updateSaleStates();
            _displayOpenSlotEffect(_nSelectedSlot);
        }

        void _displayOpenSlotEffect(int nSlotIndex)
        {
            _arrSlots[nSlotIndex].DisplayOpenSlotEffect();
        }

        void _onSelectBattlePet(string nPetCode)
        {
            bool bWasWorldeSlotPet = PetInspector.instance.IsBattleSlotPet(nPetCode);

            if (bWasWorldeSlotPet == false)
            {
                SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, I2.Loc.ScriptLocalization.Get("Text.Dialogue.SwitchedWitWorldPet"), UIWidget.Pivot.Center, () =>
                {
                    _changeBattlePet(nPetCode);
                });
            }
            else
            {
                _changeBattlePet(nPetCode);
            }
        }

        void _changeBattlePet(string nPetCode)
        {
            Pet pet = PetInspector.instance.GetPetInfo(nPetCode, true);
            System.Collections.Hashtable hash = new System.Collections.Hashtable();
            hash.Add("slot", _nSelectedSlot + 1);
            hash.Add("friendId", pet.friendId);
            ApiRequest.PetChange(hash).Call(
                (result) =>
                {
                    Observer.Call(SubscribeType.UPDATE_PET_LIST, null);
                },
                (errorType) =>
                {
                    Zentazo.Logger.Log("error");
                }
            );
        }

        /// <summary>
        /// 1 marks a purchased slot and -1 an unpurchased one; slot 0 is always 1.
        /// </summary>
        void _updatePurchasedStates()
        {
            _arrSlots[0].purchasedState = 1;

            if (LineGameManager.instance.GetUser().secondPetSlotPurchased)
            {
                _arrSlots[1].purchasedState = 1;
            }
            else
            {
                _arrSlots[1].purchasedState = -1;
            }


            if (LineGameManager.instance.GetUser().thirdPetSlotPurchased)
            {
                _arrSlots[2].purchasedState = 1;
            }
            else
            {
                _arrSlots[2].purchasedState = -1;
            }
        }

        bool _initialized = false;

        /// <summary>
        /// -1 until a slot is clicked or a SELECT_SLOT message arrives.
        /// </summary>
        int _nSelectedSlot = -1;

        GridItemPetSlot[] _arrSlots;

        /// <summary>
        /// Null until the price request succeeds; it gates the full path of Show.
        /// </summary>
        List<Product> _productSlots;
        bool[] _purchasedStates;
    }

}
