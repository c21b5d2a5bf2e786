/*
 * Draws one stage gate on the world map as open, cleared, closed or not drawn. Init sets the
 * gate's open type and number, and UpdateInfo then sets the sprite's visibility and, through Pong,
 * the ripple and scale pulse. SetGrade later shows the grade stars and picks the sprite tier.
 * InitOpenEffect is a coroutine that plays the spine unlock animation and keeps the effect in
 * stageOpenObj until DestoryOpenEffect removes it. ShowStage stores the chosen stage in SharedData
 * and opens the StageInfo layer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Support;

#pragma warning disable 0618 

namespace Zenletia.World
{
	public class StageGate: MonoBehaviour
	{
		public UILabel gateNum;
		[HideInInspector] public GameObject stageMaster;
		public GameObject stageNpc;
		public GameObject specialGift;
		public GameObject friendProfiles;
		public GameObject grades;
		public GameObject myProfile;
		public GameObject startArrow;
		[HideInInspector] public GameObject attachedObject = null;

		public int stageNum { get ; set ; }
		const string pongTwiceMethodName = "PongTwice";

		public UISprite stageGateSprite;
		public UISpriteAnimation stageGateTwinkle;
		public UIPanel stageCover;
		public UILabel stageCoverNum;

		/// <summary>
		/// Indexed by grade: 0 is the plain gate body used while a stage is open, and 1 to 3 are
		/// the bronze, silver and gold icons that SetGrade chooses.
		/// </summary>
		public string[] gateSpriteNames = { "world_stage_position_body", "stage_icon_bronze", "stage_icon_silver", "stage_icon_gold" };

		STAGE_OPEN_TYPE openType;
		GameObject rippleAnimaiton = null;
		GameObject stageOpenObj;

		public void Init( Stage stage )
		{
			stageNum = stage.num;
			gameObject.transform.localPosition = stage.position.GetPosition ();

			// Example: with activeStage 7, stages 1 to 6 are cleared and stage 8 onward is closed.
			// Stage 7 is open, unless the user is on the last stage of the world, in which case it
			// counts as cleared.
			int activeStage = LineGameManager.instance.GetUser ().activeStage;
			if( stage.num < activeStage )
			{
				openType = STAGE_OPEN_TYPE.CLEARED;
			}
			else if( stage.num == activeStage  &&  LineGameManager.instance.GetUser().lastStageInWorld == true )
			{
				openType = STAGE_OPEN_TYPE.CLEARED;
			}
			else if( stage.num == activeStage )
			{
				openType = STAGE_OPEN_TYPE.OPEN;
			}
			else
			{
				openType = STAGE_OPEN_TYPE.CLOSED;
			}
			// Removes any unlock effect left by an earlier InitOpenEffect before the gate is
			// redrawn.
			DestoryOpenEffect ();

			UpdateInfo ();
		}

		public void Init( STAGE_OPEN_TYPE openType, int stageNum )
		{
			this.openType = openType;
			this.stageNum = stageNum;
			UpdateInfo ();
		}

		public void UpdateInfo()
		{
			gateNum.text = stageCoverNum.text = stageNum.ToString();
			gateNum.gameObject.SetActive( true );

			switch( openType )
			{
			case STAGE_OPEN_TYPE.OPEN:
				stageGateSprite.gameObject.SetActive( true );
				stageGateSprite.enabled = true;
				break;

			case STAGE_OPEN_TYPE.CLEARED:
				stageGateSprite.gameObject.SetActive( true );
				stageGateSprite.enabled = true;
				break;

			case STAGE_OPEN_TYPE.CLOSED:
				stageGateSprite.gameObject.SetActive( true );
				stageGateSprite.enabled = false;
				break;

			// NOT_DRAW hides the whole gate object, but the code below still runs, and Pong(false)
			// stops the pulse.
			case STAGE_OPEN_TYPE.NOT_DRAW:
				gameObject.SetActive( false );
				break;
			}

			// Only an open gate gets the plain body sprite and the ripple pulse. Other states keep
			// whatever sprite SetGrade last set.
			if( openType == STAGE_OPEN_TYPE.OPEN )
			{
				stageGateSprite.spriteName = gateSpriteNames[0];
				stageGateSprite.MakePixelPerfect();
				Pong(true);
			}
			else
			{
				Pong(false);
			}
		}

		public void SetGateNum( int num )
		{
			if( gateNum != null )
			{
				gateNum.text = num.ToString();
			}

			if( null != stageCoverNum )
			{
				stageCoverNum.text = num.ToString();
			}
		}

		void ShowFriendList()
		{
			friendProfiles.GetComponent<FriendProfileItem>().ShowFriendList();
		}

		public void HideFriendList()
		{
			friendProfiles.GetComponent<FriendProfileItem>().HideFriendList();
		}

		public void SetGrade( int clearCount )
		{
			// Example: a count of 5 clamps to 3, which shows all three stars and, for a cleared
			// gate, the gold icon. A count of 2 gives two stars and silver.
			clearCount = Mathf.Clamp( clearCount, 0, 3 );

			for (int i = 1; i <= 3; i++)
			{
				grades.transform.FindChild( "child/" + i.ToString() ).gameObject.SetActive( i <= clearCount );
			}

			var child = grades.transform.Find( "child" );
			child.GetComponent<UIGrid>().Reposition();
			child.GetComponent<CenterAlign>().Recenter();

			// An open stage shows the plain body sprite whatever its count. Closed and not-drawn
			// gates keep their sprite unchanged.
			if( openType == STAGE_OPEN_TYPE.OPEN )
			{
				clearCount = 0;
			}
				
			switch( openType )
			{
			case STAGE_OPEN_TYPE.OPEN:
			case STAGE_OPEN_TYPE.CLEARED:
				stageGateSprite.spriteName = gateSpriteNames[ clearCount ];
				stageGateSprite.MakePixelPerfect();
				break;
			}
		}

		public void HideGateNum()
		{
			gateNum.gameObject.SetActive( false );
		}

		public void ShowGateNum()
		{
			gateNum.gameObject.SetActive( true );
			UpdateInfo();
		}

		void ShowStage()
		{
			if( openType == STAGE_OPEN_TYPE.CLEARED  ||  openType == STAGE_OPEN_TYPE.OPEN )
			{
				// In quest worlds the local gate number is offset, so gate 3 with questWorldMapNum
				// 40 stores stage 43.
				if( ZenleTiaUtils.IsQuestWorld() == true )
				{
					SharedData.instance.stage = stageNum + SharedData.instance.questWorldMapNum;
				}
				else
				{
					SharedData.instance.stage = stageNum;
				}

				SceneManager.instance.ShowLayer( "StageInfo_Layer", SceneManager.HidePrevLayerType.ONE, null );
			}
		}

		public STAGE_OPEN_TYPE GetOpenType()
		{
			return this.openType;
		}

		/// <summary>
		/// With isIn, the sprite is hidden for 0.3 s under the entry animation. Otherwise the cover
		/// shows from 0.2 s to 0.6 s, and once the spine track ends the twinkle plays for 0.5 s.
		/// </summary>
		public IEnumerator InitOpenEffect( bool isIn )
		{			
			gameObject.SetActive( true );

			var prefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>( AssetBundleManager.ASSET_BUNDLES.WORLD_UI, "StageOpenEffect" );

			if (isIn)
			{
				stageGateSprite.enabled = false;
				stageOpenObj = NGUITools.AddChild( stageGateSprite.gameObject, prefab );
				stageOpenObj.transform.localPosition = new Vector3 (0f, 0f, 0f);

				var effect02 = stageOpenObj.transform.Find ("SpineEffect02").GetComponent<Spine.Unity.SkeletonAnimation> ();
				effect02.state.SetAnimation (0, "animation", false);

				yield return new WaitForSeconds( 0.3f );

				stageGateSprite.enabled = true;
			}
			else
			{
				yield return new WaitForSeconds( 0.1f );

				stageOpenObj = NGUITools.AddChild( stageGateSprite.gameObject, prefab );
				stageOpenObj.transform.localPosition = new Vector3 (0f, 0f, 0f);

				var effect01 = stageOpenObj.transform.Find ("SpineEffect01").GetComponent<Spine.Unity.SkeletonAnimation> ();
				var tracker = effect01.state.SetAnimation (0, "animation2", false);

				yield return new WaitForSeconds( 0.2f );

				stageCover.gameObject.SetActive( true );

				yield return new WaitForSeconds( 0.4f );

				stageCover.gameObject.SetActive( false );

				yield return new Spine.Unity.WaitForSpineAnimationComplete (tracker);
				stageGateTwinkle.gameObject.SetActive( true );
				yield return new WaitForSeconds( 0.5f );
				stageGateTwinkle.gameObject.SetActive( false );
			}

			yield return null;
		}

		void HideStageCover()
		{
			stageCover.gameObject.SetActive( false );
		}

		public void DestoryOpenEffect()
		{
			if (stageOpenObj != null)
			{
				NGUITools.Destroy (stageOpenObj);
				stageOpenObj = null;
			}
		}

		void Pong( bool visible )
		{
			// The ripple child is created on the first visible call and only toggled after that.
			// The TweenScale on the sprite gives the pulsing scale.
			if (visible && rippleAnimaiton == null) {
				var prefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject> (AssetBundleManager.ASSET_BUNDLES.WORLD_UI, "StagePongPong");

				rippleAnimaiton = NGUITools.AddChild (stageGateSprite.gameObject, prefab);
				rippleAnimaiton.transform.localPosition = new Vector3 (0f, 0f, 0f);
			}

			if (rippleAnimaiton) {
				rippleAnimaiton.SetActive (visible);
			}

			stageGateSprite.gameObject.GetComponent<TweenScale> ().enabled = visible;
		}
	}
}
