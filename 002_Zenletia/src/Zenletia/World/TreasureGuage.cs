/*
 * Shows how many pieces of a treasure the user has collected toward its next level, and picks one
 * of four layouts from the owned record: not owned, level 10 or higher, level 1 to 9, or owned
 * below level 1. Awake caches the child widgets and hides every background and the max sign.
 * TreasureInfoPanel then drives the display only by assigning treasureID. That setter resets every
 * toggle and then turns on only the ones for the chosen layout, so nothing from the previous
 * treasure carries over.
 */
using System;
using Zenletia.Model;
using UnityEngine;

namespace Zenletia.World
{
	internal class TreasureGuage : MonoBehaviour
	{
		private UISprite			_sp_guage;
		private UISprite			_to;
		private UISprite			_from;
		private UILabel				_label_count;
		private UILabel				_label_nextLV;
		private UILabel				_label_currentLV;
        private GameObject          _sp_max;

        private GameObject          _bg_no_level;
        private GameObject          _bg_has_level;
        private GameObject          _bg_max_level;

		public void Awake()
		{
			// Each of these children must exist under this object by these names; if one is
			// missing, Find returns null and the chained call throws.
			_sp_guage				= this.transform.Find( "SpGuage"			).GetComponent< UISprite	>();

            _bg_no_level            = this.transform.Find("SprBg/NoLevel" ).gameObject;
            _bg_has_level           = this.transform.Find("SprBg/HasLevel"  ).gameObject;
            _bg_max_level           = this.transform.Find("SprBg/MaxLevel"  ).gameObject;

			_from					= this.transform.Find( "From"				).GetComponent< UISprite	>();
			_to						= this.transform.Find( "To"					).GetComponent< UISprite	>();
			_label_count			= this.transform.Find( "LabelCount"			).GetComponent< UILabel	>();
			_label_nextLV			= this.transform.Find( "LabelNextLV"		).GetComponent< UILabel	>();
			_label_currentLV		= this.transform.Find( "LabelCurrentLV"		).GetComponent< UILabel	>();
            _sp_max                 = this.transform.Find( "LabelMax"           ).gameObject;
            _sp_max.SetActive(false);

            this._bg_no_level.SetActive(false);
            this._bg_has_level.SetActive(false);
            this._bg_max_level.SetActive(false);
		}

		public string treasureID
		{
			set // itemID
			{
                UserTreasure userTreasure = TreasureInspector.instance.GetMyTreasure( value );

				// The bar is switched on first so the two layouts that set its width show it; the
				// not-owned and max layouts switch it off again below.
				_sp_guage.gameObject.SetActive(true);

                float rate				= 0.0f;

                if( userTreasure != null )
                {
                    // Fill rate is owned pieces over pieces needed for the next level, so 3 owned
                    // with 7 remaining gives 3 / 10 = 0.3.
                    rate                = Convert.ToSingle(userTreasure.piece) / (Convert.ToSingle(userTreasure.piece) + Convert.ToSingle(userTreasure.nextRemainPiece));
                }

                // Negative rates are held at zero, and a zero rate gives the minimum bar width of
                // 40.
                if( rate <= 0.0f ) 
                {
                    rate				= 0.0f;
                }

                _sp_max.SetActive(false);

                _bg_no_level.SetActive(false);
                _bg_has_level.SetActive(false);
                _bg_max_level.SetActive(false);

                if( userTreasure == null )
                {
                    // Without an owned record, the target count comes from the level 1 effect, so
                    // the label reads "0/5" when that effect needs 5 pieces.
                    TreasureEffect treasureEffect			= TreasureInspector.instance.GetTreasureEffect( value, 1 );

                    _from.transform.localPosition			= new Vector3( -140, 0, 0 );
					_from.gameObject.SetActive(true);
                    _to.gameObject.SetActive(true);

					_label_count.text		= "0/" + treasureEffect.piece;
					_label_currentLV.text	= "";
					_label_nextLV.text		= "";

                    _sp_guage.gameObject.SetActive(false);

                    _bg_no_level.SetActive(true);
				}
				else if( userTreasure.level >= 10 )
				{
                    // Level 10 or higher is treated as the cap: counts, level labels and bar are
                    // hidden, and only the max sign and max background remain.
                    _from.transform.localPosition			= new Vector3( -110, 0, 0 );
                    _from.gameObject.SetActive(false);
                    _to.gameObject.SetActive(false);

					_label_currentLV.text					= "";
					_label_nextLV.text						= "";
					_label_count.text						= "";

                    _sp_guage.gameObject.SetActive(false);

                    _sp_max.gameObject.SetActive(true);
                    _bg_max_level.SetActive(true);
				}
				else if( userTreasure.level >= 1 )
				{
                    _from.transform.localPosition			= new Vector3( -110, 0, 0 );
					_from.gameObject.SetActive(true);
                    _to.gameObject.SetActive(false);

					// Current and next level come straight from the record, such as "Lv.3" and
					// "Lv.4".
					_label_currentLV.text					= "Lv." + userTreasure.level;
					_label_nextLV.text						= "Lv." + userTreasure.nextLevel;
					_label_count.text						= userTreasure.piece + "/" + ( userTreasure.piece + userTreasure.nextRemainPiece );
                    // Width runs from 40 at an empty rate to 240 at a full one; the 0.3 rate above
                    // gives 40 + 60 = 100.
                    _sp_guage.width 						= Convert.ToInt32( 40 + 200 * rate );

                    _bg_has_level.SetActive(true);
				}
				else
				{
                    // An owned record at level 0 or below keeps the not-owned layout but shows the
                    // real piece count and the bar.
                    _from.transform.localPosition			= new Vector3( -140, 0, 0 );
					_from.gameObject.SetActive(true);
                    _to.gameObject.SetActive(true);

					_label_currentLV.text					= "";
					_label_nextLV.text						= "";
					_label_count.text						= userTreasure.piece + "/" + ( userTreasure.piece + userTreasure.nextRemainPiece );
                    _sp_guage.width 						= Convert.ToInt32( 40 + 200 * rate );

                    _bg_no_level.SetActive(true);
				}
			}
		}
	}
}
