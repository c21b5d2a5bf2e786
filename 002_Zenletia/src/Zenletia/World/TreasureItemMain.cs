/*
 * Shows a horizontally scrolling strip of large treasure images, one per treasure in the chosen
 * tab. Alongside it are the current treasure's name, skill text, grade stars, lock chain and
 * status marks. Init builds one copy of the ItemOrigin template per treasure, 320 units apart, and
 * SetTreasureId fills the labels for one id. Pressing and releasing an image compares scroll
 * positions to choose between snapping back and moving one page. _movePage reports the new page
 * through OnMovePage before the MovePage coroutine eases the scroll view there. movePage does the
 * same scroll without the report, for a caller that has already changed its own page.
 */
using System;
using System.Collections;
using Zenletia.Common;
using Zenletia.Model;
using UnityEngine;

namespace Zenletia.World
{
	internal class TreasureItemMain : MonoBehaviour
	{
		public delegate void __OnMovePage( int nPage );
		/// <summary>
		/// Set by the owning panel; called with the target page before the scroll animation starts.
		/// </summary>
		public __OnMovePage OnMovePage;

		private string							_sItemCode;
        private UIPanel                         _chain;
        private UISprite						_texture_grade;
		private UILabel							_label_name;
		private UILabel							_label_cond;
		private UILabel							_label_desc;
		private UISprite						_sp_new;

		private UIScrollView					_scrollview;
		/// <summary>
		/// Indexed like treasureList and filled by InitTreasureItems, so dimTreasure and PlayEffect
		/// need Init to have run first.
		/// </summary>
		private UITexture[]						_arr_textures;
		/// <summary>
		/// Scroll view x recorded on press and compared on release to tell a drag from a tap.
		/// </summary>
		private float							_prevGridPosX;
		/// <summary>
		/// Page the strip shows or is moving to; the next and previous moves keep it within 0 to
		/// the total minus 1.
		/// </summary>
		private int							    _currentPage;

		#region	datas
		private System.Collections.Generic.List<Zenletia.Model.Treasure>	treasureList;
		private int												_totalPage;
        #endregion



        private GameObject limited;
        private GameObject maxLevel;
        private GameObject unlocked;
        private GameObject unlockParticle;
        private GameObject maxLevelParticle;
        private GameObject maxLevelParticleSpine;

		public void Awake()
		{
			_label_desc			= this.transform.Find( "LabelDesc"				).GetComponent< UILabel	>();
			_label_name			= this.transform.Find( "LabelName"				).GetComponent< UILabel	>();
			_label_cond			= this.transform.Find( "LabelCond"				).GetComponent< UILabel	>();
			_texture_grade		= this.transform.Find( "Grade"					).GetComponent< UISprite	>();
            // The lock chain is a UIPanel so Init can move it into the parent window's sorting
            // layer.
            _chain				= this.transform.Find( "Lock"					).GetComponent< UIPanel		>();
            _sp_new				= this.transform.Find( "SpNew"					).GetComponent< UISprite	>();

			_scrollview			= this.transform.Find( "ScrollView"				).GetComponent< UIScrollView	>();

            this.limited = this.transform.Find("Limited").gameObject;
            this.maxLevel = this.transform.FindChild("MaxLevel").gameObject;
            this.unlocked = this.transform.FindChild("Unlock").gameObject;
            this.unlockParticle = unlocked.transform.FindChild("Particle").gameObject;
            this.maxLevelParticle = maxLevel.transform.FindChild("particle6").gameObject;
            this.maxLevelParticleSpine = maxLevel.transform.FindChild("spine_maxlevel").gameObject;

            this._chain.gameObject.SetActive(false);
            this._sp_new.gameObject.SetActive(false);
            maxLevel.SetActive(false);
            unlocked.SetActive(false);

		}

		public void OnDestroy()
		{
			TreasureInspector.ResetNewTreasure();
			this._sp_new.gameObject.SetActive(false);
			StopCoroutine("_threadNewAnimation");
		}

		public bool dimTreasure
		{
			set
			{
				// Half alpha is applied to every image, not only the current one.
				if( value )
				{
					for( int i = 0; i < _arr_textures.Length; ++i )
						_arr_textures[i].alpha = 0.5f;
				}
				else
				{
					for( int i = 0; i < _arr_textures.Length; ++i )
						_arr_textures[i].alpha = 1.0f;
				}
			}
		}

		public void Init( TreasureTabType tabType )
		{
			InitTreasureItems( tabType );

            // 상위 윈도우가 있다면 Panel 에 대해 SortingLayer 적용
            Support.WindowBase windowBase = base.GetComponentInParent<Support.WindowBase>();
            if( windowBase != null )
            {
                this._chain.sortingLayerName = windowBase.SortingLayerName;
                this._chain.sortingOrder = windowBase.SortingOrderMax + 40;
            }
        }

		public void SetTreasureId( string treasureId )
		{
            // Starts undimmed; it is dimmed again below if the treasure is not unlocked.
            dimTreasure				                = false;
			_sItemCode				                = treasureId;
			Treasure treasure                       = TreasureInspector.instance.GetTreasureByID(treasureId);


            this._label_name.text                   = TreasureInspector.instance.GetTreasureNameString(treasureId, false);
			this._label_desc.text                   = TreasureInspector.instance.GetTreasureSkillString(treasureId);
			// The sprite name is built from the grade, so grade 3 gives "star_b_03".
			this._texture_grade.spriteName	        = "star_b_0" + treasure.grade;
			this._texture_grade.MakePixelPerfect();
			_sp_new.gameObject.SetActive(TreasureInspector.IsNewTreasureExists && TreasureInspector.NewTreasureID == treasureId);
            this.limited.SetActive(treasure.limited);

            UserTreasure myTreasure = TreasureInspector.instance.GetMyTreasure(treasureId);

            // A level above 0 counts as unlocked: chain hidden, full alpha and a bright
            // description. Otherwise the chain shows, the images are dimmed and the description is
            // muted and partly transparent.
            if (myTreasure != null && myTreasure.level > 0)
            {
                this._chain.gameObject.SetActive(false);
                dimTreasure = false;
                _label_desc.color = new Color(215.0f / 255.0f, 1, 76.0f / 255.0f, 1);
            }
            else
            {
                this._chain.gameObject.SetActive(true);
                dimTreasure = true;
                _label_desc.color = new Color(216.0f / 255.0f, 206.0f / 255.0f, 206.0f / 255.0f, 150.0f / 255.0f);
            }
            // The max mark shows when level equals nextLevel, and the unlock mark only while an
            // unlocked treasure is still below nextLevel, so the two never show together.
            maxLevel.SetActive(myTreasure != null && myTreasure.level == myTreasure.nextLevel);
            unlocked.SetActive(myTreasure != null && myTreasure.level > 0 && myTreasure.level < myTreasure.nextLevel);
            // 트리거 정보 교체
            this._label_cond.gameObject.SetActive(true);
            if (myTreasure != null && myTreasure.level == 10)
            {
                this._label_cond.gameObject.SetActive(false);
            }
            else if (treasure != null && treasure.unlockStage > 0 && treasure.unlockStage >= Support.LineGameManager.instance.GetUser().activeStage)
            {
                this._label_cond.text = TreasureInspector.instance.GetTreasureRequireStageString(treasureId);
            }
            else
            {
                this._label_cond.gameObject.SetActive(false);
            }

			// Runs last, so its id check decides the final state of the new sign.
			_updateSpriteSign();
		}

        public void HideUI( bool visible )
		{
            this._label_desc.gameObject.SetActive(visible);
            this._label_name.gameObject.SetActive(visible);
            this._texture_grade.gameObject.SetActive(visible);
            this.unlockParticle.SetActive(visible);
            this.maxLevelParticle.SetActive(visible);
            this.maxLevelParticleSpine.SetActive(visible);
            Treasure treasure = TreasureInspector.instance.GetTreasureByID(_sItemCode);
            // The limited mark comes back only when showing and the treasure is limited.
            this.limited.SetActive(visible && treasure != null && treasure.limited);
		}

        public void ShowEffect( bool visible )
        {
            StartCoroutine( this.PlayEffect(visible) );
        }

		private IEnumerator PlayEffect( bool visible )
		{
			// Showing grows the current image from scale 0 to 1, and hiding shrinks it from 1 to
			// 0.
			float	journeyBegin	= visible == true ? 0.0f : 1.0f;
			float	journeyEnd		= visible == true ? 1.0f : 0.0f;
			float	speed			= 0.1f;
			GameObject gameObject	= this._arr_textures[this._currentPage].gameObject;
			TweenScale tweenScale	= null;

			if( gameObject != null )
			{
				tweenScale			= gameObject.GetComponent< TweenScale >();

				if(tweenScale!=null)
				{
					// The idle ping-pong scale tween is paused so it does not fight the manual
					// scaling.
					tweenScale.enabled=false;
				}
			}

			gameObject.transform.localScale			= new Vector3( journeyBegin, journeyBegin, 1.0f );

			while( visible == true 
                   ? ( gameObject.transform.localScale.x < journeyEnd ) 
			       : (gameObject.transform.localScale.x > journeyEnd ) )
			{
				// The lock chain is scaled in step with the image. The step grows by 0.05 every
				// 0.02 seconds, so showing goes 0.1, 0.25, 0.45, 0.7 and then about 1.0.
				this._chain.transform.localScale	= gameObject.transform.localScale = new Vector3( gameObject.transform.localScale.x + ( visible == true ? speed : -speed ), gameObject.transform.localScale.y + ( visible == true ? speed : -speed ), 1.0f );

				yield return new WaitForSeconds( 0.02f );
				speed	+= 0.05f;
			}

			if( tweenScale != null )
				tweenScale.enabled=visible;

			yield return null;
		}

		#region Private Method
		private int _getPageNum( string sItemCode )
		{
			// Returns the last index whose id matches, or -1; both page moves ignore -1.
			int pageNum = -1;

			for( int i = 0; i < treasureList.Count; ++i )
			{
				if( treasureList[i].id == sItemCode )
				{
					pageNum = i;
				}
			}

			return pageNum;
		}

        /// <summary>
        /// 보물아이템 이미지들을 생성및 설정하는 함수.
        /// </summary>
        /// <param name="tabType"></param>
		private void InitTreasureItems( TreasureTabType tabType )
		{
            treasureList = tabType == TreasureTabType.Magic ?
                TreasureInspector.instance.magicTreasureList : 
                TreasureInspector.instance.rewardTreasureList;

			// The page count and the image array both follow the list length.
			_arr_textures						= new UITexture[treasureList.Count];
			_totalPage							= treasureList.Count;

			UITexture texture					= _scrollview.transform.Find( "Container/ItemOrigin" ).GetComponent< UITexture >();
			String	sTreasureID					= "";
			UITexture	newTexture;

			for( int i = 0; i < treasureList.Count; ++i )
			{
				sTreasureID						= treasureList[i].id;

				// Each clone sits under the template's parent and is placed 320 units right of the
				// previous one, which matches the -320 per page used by MovePage.
				newTexture						= GameObject.Instantiate( texture ) as UITexture;

				newTexture.gameObject.AddComponent< GridItemBase >();
				newTexture.gameObject.GetComponent< GridItemBase >().OnMouseDown	= _onPressItem;
				newTexture.gameObject.GetComponent< GridItemBase >().OnMouseRelease	= _onReleaseItem;

				newTexture.gameObject.layer			= texture.gameObject.layer;
				newTexture.transform.parent			= texture.transform.parent;
				// The clone is named by its list index.
				newTexture.name						= i.ToString();
				newTexture.MakePixelPerfect();
				newTexture.mainTexture				= TreasureInspector.instance.GetTextureLarge( sTreasureID );
				newTexture.transform.localPosition	= new Vector2( 320 * i, 0 );

				newTexture.gameObject.SetActive(true);

				// image
				_arr_textures[i]				    = newTexture;

                UserTreasure userTreasure = TreasureInspector.instance.GetMyTreasure(sTreasureID);

                if (userTreasure != null && userTreasure.level > 0)
                {
                    // Owned treasures pulse between normal size and 1.08 over 0.65 seconds each
                    // way.
                    TweenScale tweenScale = TweenScale.Begin(newTexture.gameObject, 0.65f, new Vector3(1.08f, 1.08f, 1));
                    tweenScale.style = UITweener.Style.PingPong;
                }
            }

            //들어있는 이미지는 원본이미지(복사가됨)
            GameObject.Destroy(texture);
        }

		private void _onPressItem( int nIndex )
		{
			StopCoroutine("MovePage");
			// A press records where the strip was.
			_prevGridPosX		= _scrollview.transform.localPosition.x;
		}

		private bool _isDragged( float posX )
		{
			float currentGridPosX = _scrollview.transform.localPosition.x;
			// More than 60 units of scroll movement since the press counts as a drag.
			if( 60 < Math.Abs( currentGridPosX - _prevGridPosX ) )
				return true;
			else
				return false;
		}

		private void _onReleaseItem( int nIndex )
		{
			// 드래그했는가?
			float currentGridPosX = _scrollview.transform.localPosition.x;
			bool isDrag = _isDragged( currentGridPosX );
			// A drag that moved the strip right (x grew) brings in the previous page, and one that
			// moved it left brings in the next; a release without a drag snaps back to the current
			// page.
			if( isDrag )
			{
				// 그랬다면 다음 인덱스로 넘겨라
				if( _prevGridPosX < currentGridPosX )			_movePrevPage();
				else if( _prevGridPosX > currentGridPosX )		_moveNextPage();
			}
			else
			{
				_movePage( _currentPage );
			}
		}

		private void _moveNextPage()
		{
			// Increments, then clamps: with 5 pages on page 4 it stays at 4, and _movePage still
			// runs and scrolls back to page 4.
			if( _totalPage-1 < ++_currentPage )
				_currentPage = _totalPage-1;

			_movePage( _currentPage );
		}

		private void _movePrevPage()
		{
			// Same clamp at the low end, so page 0 stays at 0.
			if( 0 > --_currentPage )
				_currentPage = 0;

			_movePage( _currentPage );
		}

		public void movePage( int nPage )
		{
			// Public entry used by TreasureInfoPanel; it skips OnMovePage because the panel has
			// already set its own page.
			if( -1 == nPage )
				return;

			_currentPage		= nPage;

			StopCoroutine("MovePage");
			StartCoroutine( MovePage( nPage ) );
		}

		private void _movePage( int nPage )
		{
			if( -1 == nPage )
				return;

			// Reported before scrolling, so the panel updates its labels and gauge while the strip
			// moves.
			if( null != OnMovePage )
				OnMovePage( nPage );

			_currentPage		= nPage;

			StopCoroutine("MovePage");
			StartCoroutine( MovePage(nPage) );
		}

        private IEnumerator MovePage( int nPage )
        {
			// Waits one frame before reading the position.
			yield return null;

			float targetX		= -320 * nPage;
			float uptoGoX		= _scrollview.transform.localPosition.x;
			int count			= 5;

			while((--count) > 0)
			{
                // Covers a third of the remaining distance each frame for four frames, then snaps.
                // From 0 to page 1 (target -320), that is about -107, -178, -225, -257 and then
                // -320.
                uptoGoX			+= ( targetX - uptoGoX ) / 3;
                // MoveRelative takes an offset, so the target is turned into a difference from the
                // current x.
                _scrollview.MoveRelative(new Vector3(uptoGoX - _scrollview.transform.localPosition.x, 0, 0));
				yield return null;
			}
            _scrollview.MoveRelative(new Vector3(targetX - _scrollview.transform.localPosition.x, 0, 0));
			yield return null;
        }

		private void _updateSpriteSign()
		{
			_sp_new.gameObject.SetActive(false);

			if( TreasureInspector.NewTreasureID == _sItemCode )
			{
				_sp_new.gameObject.SetActive(true);
			}
		}

        #endregion
    }
}
