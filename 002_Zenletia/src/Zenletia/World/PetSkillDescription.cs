/*
 * Drives one skill description row. Awake caches a required Label and an optional icon and arrow.
 * Init shows the row only for non-null text and switches the arrow on or off. fontSize exposes the
 * label's fitted size, so a parent can level rows to a common size. Reset clears the text and
 * hides the icon and arrow without changing whether the row itself is active.
 */
using System;
using UnityEngine;
using ZenleTia.Extensions;

namespace Zenletia.World
{
    /// <summary>
    /// Pet skill description class
    /// </summary>
    public class PetSkillDescription : MonoBehaviour
    {
        private UISprite _spIcon;
        private UILabel _label;
        private GameObject _arrow;

        /// <summary>
        /// SpIcon and Arrow may be absent, and later calls check for null. Label must exist, or
        /// this line throws.
        /// </summary>
        public void Awake()
        {
            if (null != this.transform.Find("SpIcon"))
            {
                this._spIcon = this.transform.Find("SpIcon").GetComponent<UISprite>();
            }

            this._label = this.transform.Find("Label").GetComponent<UILabel>();

            if (null != this.transform.Find("Arrow"))
            {
                this._arrow = this.transform.Find("Arrow").gameObject;
            }
        }

        /// <summary>
        /// Init this skill desription using parameter
        /// </summary>
        public void Init(string sDescription, bool bShowArrow)
        {
            // Null text hides the whole row but is still written to the label. An empty string
            // counts as text and keeps the row visible.
            if (null == sDescription)
            {
                this.Hide();
            }
            else
            {
                this.Show();
            }
            this._label.text = sDescription;

            if (null != this._arrow)
            {
                // The flag matters only when an Arrow child exists; without one it is ignored.
                if (true == bShowArrow)
                {
                    this._arrow.SetActive(true);
                }
                else
                {
                    this._arrow.SetActive(false);
                }
            }
        }

        /// <summary>
        /// The getter reads finalFontSize, the size the label actually ended up using. The setter
        /// writes the requested fontSize, so reading right after a write can return a smaller
        /// value.
        /// </summary>
        public Int32 fontSize
        {
            get
            {
                return Convert.ToInt32(this._label.finalFontSize);
            }
            set
            {
                this._label.fontSize = value;
            }
        }

        public void Show()
        {
            this.gameObject.SetActive(true);
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Hide icon and arrow and clear text
        /// </summary>
        public void Reset()
        {
            if (null != this._spIcon)
            {
                this._spIcon.gameObject.SetActive(false);
            }
            this._label.text = String.Empty;
            if (null != this._arrow)
            {
                this._arrow.gameObject.SetActive(false);
            }
        }
    }
}
