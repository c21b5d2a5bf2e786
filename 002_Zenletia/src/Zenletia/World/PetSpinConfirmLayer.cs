/*
 * Confirmation window shown before a pet summon. Initialize moves it to a fixed position and reads
 * the product id and a caller flag. Show picks normal, premium or event content by product id and
 * opens the window. Ok passes the same two values on to PetSpinLayer, hiding two previous layers
 * in the Ingame scene and all of them elsewhere. Cancel hides only this layer.
 */
using System;
using UnityEngine;
using Zenletia.Support;

namespace Zenletia.World
{
    public class PetSpinConfirmLayer : WindowBase
    {
        private GameObject _content;
        private GameObject _normalGrade;
        private GameObject _premiumGrade;
        private UILabel _title;
        private GameObject _eventContent;
        private string _productID;
        private bool _isCalledStageReadyLayer;
        private Int32 _normalSummonPrice;
        private Int32 _premiumSummonPrice;      


        /// <summary>
        /// param[0] must be a string and param[1] a bool, or the casts throw.
        /// </summary>
        public override void Initialize(params object[] param)
        {
            base.Initialize(param);
            // Places the window 380 units above the parent's origin, whatever its prefab position.
            this.gameObject.transform.localPosition = new Vector3(0.0f, 380.0f, 0.0f);
            this._productID = (string)param[0];
            this._isCalledStageReadyLayer = (bool)param[1];
            Show();
        }

        /// <summary>
        /// Resolves children by fixed paths, so Content, its Title and Description nodes, and
        /// EventContent must all exist.
        /// </summary>
        protected override void GetRefObject()
        {
            Transform layerTransform = this.transform;
            this._content = layerTransform.Find("Content").gameObject;
            this._normalGrade = layerTransform.Find("Content/Description/Normal").gameObject;
            this._premiumGrade = layerTransform.Find("Content/Description/Premium").gameObject;
            this._title = layerTransform.Find("Content/Title").GetComponent<UILabel>();
            this._eventContent = layerTransform.Find("EventContent").gameObject;
        }

        protected override void SetActiveStatus()
        {
           
        }

        /// <summary>
        /// Two listed ids show premium text and two show normal text. Any other id, null included,
        /// falls to the event content.
        /// </summary>
        private void Show()
        {
            if (_productID == "TP001" || _productID == "TP004")
            {
                ShowPremiumInfo();
            }
            else if (_productID == "TP002" || _productID == "TP003")
            {
                ShowNormalInfo();
            }
            else
            {
                ShowSuperPremiumInfo();
            }
            Show(null, true);
        }

        private void ShowNormalInfo()
        {
            this._content.SetActive(true);
            this._eventContent.SetActive(false);
            this._title.text = I2.Loc.ScriptLocalization.Get("Text.Pet.Normal.Summon.Confirm");
            this._normalGrade.SetActive(true);
            this._premiumGrade.SetActive(false);
        }

        private void ShowPremiumInfo()
        {
            this._content.SetActive(true);
            this._eventContent.SetActive(false);
            this._title.text = I2.Loc.ScriptLocalization.Get("Text.Pet.Premium.Summon.Confirm");
            this._normalGrade.SetActive(false);
            this._premiumGrade.SetActive(true);
        }

        /// <summary>
        /// The title is left unset here because the whole Content node holding it is hidden.
        /// </summary>
        private void ShowSuperPremiumInfo()
        {
            this._content.SetActive(false);
            this._eventContent.SetActive(true);
        }

        private void Cancel()
        {
            SceneManager.instance.HideLayer(null);
        }

        private void Ok()
        {
            // Compares the currently loaded scene's name to choose how many earlier layers
            // PetSpinLayer hides.
            if (Application.loadedLevelName == "Ingame")
            {
                SceneManager.instance.ShowLayer("PetSpinLayer", SceneManager.HidePrevLayerType.TWO, new object[] { _productID, _isCalledStageReadyLayer });
            }
            else
            {
                SceneManager.instance.ShowLayer("PetSpinLayer", SceneManager.HidePrevLayerType.ALL, new object[] { _productID, _isCalledStageReadyLayer });
            }
        }
    }
}
