/*
 * Shows a treasure's story text in a panel. Each time its visibility is set, the panel jumps 20
 * units above its resting position and eases back down over half a second. TreasureInfoPanel sets
 * treasureID to load the text and toggles visible.
 */
using UnityEngine;
using Zenletia.Model;

namespace Zenletia.World
{
    internal class TreasureStoryWindow : MonoBehaviour
    {
        UILabel _label_content;
        UIButton _btn_close;

        Vector2 _originPos;

        public void Awake()
        {
            this._label_content     = this.transform.Find("LabelContent").GetComponent< UILabel >();
            this._btn_close		    = this.transform.Find("BtnClose"   ).gameObject.AddComponent< UIButton >();
            // NGUI's EventDelegate binds the close button to a method named Hide on this
            // component.
            this._btn_close.onClick.Add(new EventDelegate(this, "Hide"));

            // The resting position is captured once, so every show slides back to the same spot.
            _originPos              = this.transform.localPosition;

            //개발자 전용 테스트용 스트링 입력
            this._label_content.text = "_btn_close.onClick.Add_btn_close.onClick.Add_btn_close.onClick.Add_btn_close.onClick.Add_btn_close.onClick.Add_btn_close.onClick.Add_btn_close.onClick.Add";
        }

        public void OnDestroy()
        {
            
        }

        public bool visible
        {
            get
            {
                return this.gameObject.activeSelf;
            }

            set
            {
                this.gameObject.SetActive( value );
                // This offset and the tween below run when hiding as well as when showing.
                this.transform.localPosition = new Vector2(_originPos.x, _originPos.y + 20);

                TweenPosition tween  = TweenPosition.Begin(this.gameObject, 0.5f, _originPos);
                tween.method = UITweener.Method.EaseOut;
            }
        }

        public string treasureID
        {
            set
            {
                // Replaces the text set in Awake with the story for the given id.
                this._label_content.text = TreasureInspector.instance.GetTreasureStoryString(value);
            }
        }
    }
}
