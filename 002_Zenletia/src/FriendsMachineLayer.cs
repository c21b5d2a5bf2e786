/*
 * Runs a friend-summon machine screen. Initialize reads a product ID and sets premium mode, and
 * Show builds the reward window before starting ReadyAnimation. That coroutine collects scene
 * objects, freezes the Spine animation, starts the LED and face-reel effects in Update, sends the
 * spin request and schedules OnPressTable after 20 seconds. Pressing the table unfreezes Spine,
 * which loops between its looping_start and looping_end events until a good API result sets
 * readyToShow. The reward window then shows, and closing it closes this layer; a bad parameter or
 * any API error also closes the layer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using Zenletia.Support;
using Zenletia.Model;

public class FriendsMachineLayer : WindowBase
{
   /// <summary>
   /// Chooses the API request in GetApiRequest and, for TP001 or TP004, turns on premium mode.
   /// </summary>
   string friendsProductID;

   /// <summary>
   /// Premium picks the "premium" Spine animation, the premium background and the premiumSpin
   /// argument sent to the server.
   /// </summary>
   bool premium;
   List<UserPet> resultPets;
   ParticleSystem particle;

   bool animating;
   /// <summary>
   /// Set when StartAnimation begins; OnPressTable starts that coroutine only while this is false.
   /// </summary>
   bool animating_face;
   /// <summary>
   /// Picks which of the two side LEDs is lit; it flips on each toggle.
   /// </summary>
   bool sideled_index;
   /// <summary>
   /// Absolute Time.time of the next LED step; starting at 0 makes the first Update step at once.
   /// </summary>
   float sideled_timer;
   float topled_timer;


   /// <summary>
   /// Initialize expects parameters[0] to be the product ID string.
   /// </summary>
   public static WindowBase ShowLayer(params object[] parameters)
   {
      return SceneManager.instance.ShowLayer("FriendsMachineLayer", SceneManager.HidePrevLayerType.ONE, parameters);
   }

   void Update()
   {
      if (animating)
      {
         // At most one toggle per frame, so with the 0.1 s duration the LEDs alternate about ten
         // times a second unless frames run longer.
         if (animating_side && Time.time >= sideled_timer)
         {
            sideLeds[0].SetActive(sideled_index);
            sideLeds[1].SetActive(!sideled_index);
            sideled_index = !sideled_index;

            sideled_timer = Time.time + sideled_duration;
         }

         // Shifts the top LED sprites one place toward index 0, with the first sprite wrapping to
         // the end: A,B,C becomes B,C,A, every 0.2 s.
         if (Time.time >= topled_timer)
         {
            Sprite newSprite = topLeds[0].sprite;
            for (int i = 0; i < topLeds.Length; i++)
            {
               if (i != topLeds.Length - 1)
               {
                  topLeds[i].sprite = topLeds[i + 1].sprite;
               }
               else
               {
                  topLeds[i].sprite = newSprite;
               }
            }

            topled_timer = Time.time + (topled_duration * 1f);
         }
         // Renderer 0 moves toward y = -400 at 600 units per second, and the same delta is applied
         // to both renderers so they stay 200 apart; at 60 fps each step is 10 units.
         Vector3 dest = Vector3.MoveTowards(friendFaceRenderer[0].transform.localPosition, face_sprite_destination, face_sprite_speed * Time.deltaTime);
         float delta_y = dest.y - friendFaceRenderer[0].transform.localPosition.y;

         for (int i = 0; i < friendFaceRenderer.Length; i++)
         {
            Vector3 pos = friendFaceRenderer[i].transform.localPosition;
            pos.y += delta_y;
            // A renderer at -400 jumps up 400 to the top and takes the next face sprite, so two
            // renderers give an endless downward reel.
            if (pos.y <= -400)
            {
               pos.y += 400;

               friendFaceRenderer[i].sprite = friendFaceSprites[face_sprite_index];

               // Cycles through the five faces as 1,2,3,4,0,1…
               face_sprite_index = (face_sprite_index + 1) % friendFaceSprites.Length;
            }
            friendFaceRenderer[i].transform.localPosition = pos;
         }
      }
   }

   /// <summary>
   /// Started by the looping_end event once the result is ready; it waits 0.6 s, then shows the
   /// reward window and hooks its close callback.
   /// </summary>
   IEnumerator ShowResultPet()
   {
      yield return new WaitForSeconds(0.6f);
      
      if(rewardWindow)
      {
         rewardWindow.Show();
         rewardWindow.onCloseFunc = OnCloseRewardWindow;
      }

      yield return null;
   }

   RewardWindow rewardWindow;
   /// <summary>
   /// Notifies any OnActivatedFromBack listener before closing this layer.
   /// </summary>
   bool OnCloseRewardWindow()
   {
      if(OnActivatedFromBack != null)
      {
         OnActivatedFromBack();
      }
      Close();
      return false;
   }

   public override void Initialize(params object[] param)
   {
      base.Initialize(param);

      // Without a string product ID the layer closes and returns early, so Show never runs.
      if (param.Length > 0 && param[0] is string)
      {
         friendsProductID = param[0] as string;
         premium = friendsProductID == "TP001" || friendsProductID == "TP004";
      }
      else
      {
         Close();
         return;
      }
      Show();
   }
   protected override void GetRefObject()
   {
      base.GetRefObject();
   }

   /// <summary>
   /// The reward window is created now but stays hidden until ShowResultPet. It is sorted five
   /// above this layer's maximum order and depth so it draws on top. If the prefab is missing,
   /// rewardWindow stays null, and every later use of it checks for that.
   /// </summary>
   void Show()
   {
      AlwaysOnMonoBehaviour<SoundManager>.instance.StopBGM();
      AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("bgm_friends_1_1", true);

      GameObject prefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.WORLD_REWARD, "RewardWindow");
      if (prefab)
      {
         GameObject reward_window = NGUITools.AddChild(SceneManager.instance.layerParent, prefab);
         if (reward_window)
         {
            rewardWindow = reward_window.GetComponent<RewardWindow>();
            rewardWindow.Initialize();
            PopupManager.SetSortingLayer(rewardWindow, base.SortingLayerName, base.SortingOrderMax + 5, base.DepthMax + 5);
         }
      }

      Show(() =>
      {
         StartCoroutine(ReadyAnimation());
      }, false);
   }

   SkeletonAnimation spine;
   SkeletonAnimation spine2;
   bool animating_side = true;
   float spineLoopStartTime;

	//사이드 led 관련
   float sideled_duration = 0.1f;
   GameObject[] sideLeds;

	//상단 led 관련
   float topled_duration = 0.2f;
   GameObject topLed;
	SpriteRenderer[] topLeds;

   GameObject friendSpinner;
	Sprite[] friendFaceSprites;
	SpriteRenderer[] friendFaceRenderer;
	/// <summary>
	/// Starts at 1, so the first swapped-in face is the second sprite.
	/// </summary>
	int face_sprite_index = 1;
   float face_sprite_speed = 600;
   /// <summary>
   /// Equals the wrap threshold in Update, so renderer 0 never stops before it wraps.
   /// </summary>
   Vector3 face_sprite_destination = new Vector3(0,-400,0);

   IEnumerator ReadyAnimation()
   {
      spine = transform.FindChild("spine").GetComponent<SkeletonAnimation>();
      spine2 = transform.FindChild("touch/spine2").GetComponent<SkeletonAnimation>();
      particle = transform.FindChild("particle_scratch").GetComponent<ParticleSystem>();
      friendSpinner = transform.FindChild("spine/face_spinner").gameObject;
      
      // Loads the sprite bundle first so the GetSprite lookups below can find the summon faces.
      UnitySpriteColleciton.LoadSprites(AssetBundleManager.ASSET_BUNDLES.WORLD_PET, "sprite");
      
      friendFaceSprites = new Sprite[]{
         UnitySpriteColleciton.GetSprite("summon_roll_apeach"),
         UnitySpriteColleciton.GetSprite("summon_roll_jay-g"),
         UnitySpriteColleciton.GetSprite("summon_roll_neo"),
         UnitySpriteColleciton.GetSprite("summon_roll_prodo"),
         UnitySpriteColleciton.GetSprite("summon_roll_tube")
      };

      friendFaceRenderer = new SpriteRenderer[]{
         transform.FindChild("spine/face_spinner/a").GetComponent<SpriteRenderer>(),
         transform.FindChild("spine/face_spinner/b").GetComponent<SpriteRenderer>()
      };

      friendFaceRenderer[0].transform.localPosition = Vector3.zero;
      // 200 is half the 400 wrap span, so the two faces stay evenly spaced on the reel.
      friendFaceRenderer[1].transform.localPosition = new Vector3(0, -200, 0);

      transform.FindChild("spine/face_spinner/bg_normal").gameObject.SetActive(!premium);
      transform.FindChild("spine/face_spinner/bg_premium").gameObject.SetActive(premium);

      sideLeds = new GameObject[]
      {
         transform.FindChild("spine/led_side/1").gameObject,
         transform.FindChild("spine/led_side/2").gameObject
      };

      topLed = transform.FindChild("spine/led_top").gameObject;
      // Sized by child count and filled in hierarchy order, which sets the order of the rotation
      // in Update.
      topLeds = new SpriteRenderer[topLed.transform.childCount];

      {
         int acc = 0;
         foreach (Transform t in topLed.transform)
         {
            topLeds[acc++] = t.GetComponent<SpriteRenderer>();
         }
      }

      // Waits a frame at a time until the Spine state exists, because the subscription and
      // SetAnimation below use it.
      while (spine.state == null)
      {
         yield return null;
      }

      spine.state.Event += Spine_state_Event;
      TrackEntry tracker = spine.state.SetAnimation(0, (premium ? "premium" : "normal"), false);
      // Time scale 0 freezes the non-looping animation at its start until StartAnimation sets it
      // back to 1.
      tracker.TimeScale = 0f;

      animating = true;
      animating_face=false;
      animating_side = true;

      // The request runs while the player is still being asked to touch; its reply sets
      // readyToShow.
      CallAPI();
      // Presses the table automatically after 20 seconds if the player has not.
      Invoke("OnPressTable", 20);
   }

   bool tablePressed;
   void OnPressTable()
   {
      if(tablePressed)
      {
         return;
      }
      // The flag makes repeated calls do nothing, and CancelInvoke drops the pending timed call
      // when the player pressed first.
      tablePressed = true;

      CancelInvoke("OnPressTable");

      AlwaysOnMonoBehaviour<SoundManager>.instance.StopSound("bgm_friends_1_1");

      AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("bgm_friends_1_2");
      AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_gacha_drum");
      AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_padlock_clear");
      
      if (!animating_face)
         StartCoroutine(StartAnimation());
   }

   /// <summary>
   /// Plays the touch effect and opens the doors, then after 0.5 s resumes the frozen main track
   /// from where it stopped.
   /// </summary>
   IEnumerator StartAnimation()
   {
      spine2.state.SetAnimation(0, "effect", false);
      transform.FindChild("touch/touch").GetComponent<TweenAlpha>().PlayForward();
      transform.FindChild("touch/arrow").GetComponent<TweenAlpha>().PlayForward();
      transform.FindChild("touch/door_left").GetComponent<TweenPosition>().PlayForward();
      transform.FindChild("touch/door_right").GetComponent<TweenPosition>().PlayForward();

      animating_face = true;

      AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_gacha_scratch");

      yield return new WaitForSeconds(0.5f);

      spine.state.GetCurrent(0).TimeScale = 1f;

      AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_gacha_scratch");
   }

   /// <summary>
   /// Each time looping_end fires before the result is ready, the track rewinds to the recorded
   /// looping_start time, so the animation repeats that stretch. For example, with looping_start at
   /// 2.0 s, time jumps back to 2.0 until readyToShow is set.
   /// </summary>
   void Spine_state_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
   {
      switch (e.Data.Name)
      {
         case "looping_start":
            spineLoopStartTime = e.Time;
            break;

         case "niddle_start":
            particle.Play();
            break;

         case "looping_end":
            if (readyToShow)
            {
               StartCoroutine(ShowResultPet());
            }
            else
            {
               state.GetCurrent(trackIndex).Time = spineLoopStartTime;
            }
            break;

         case "zoomin":
            // Plays every UITweener on the main spine object forward.
            UITweener[] tw = spine.GetComponents<UITweener>();
            foreach (UITweener t in tw)
            {
               t.Play(true);
            }
            break;
      }
   }

   void CallAPI()
   {
      ApiRequest req = GetApiRequest(GetArgumentTable());
      req.Call(onCompleteApiRequest, onErrorApiRequest);
   }

   System.Collections.Hashtable GetArgumentTable()
   {
      Hashtable arg = new System.Collections.Hashtable();
      arg.Add("premiumSpin", premium);

      return arg;
   }

   /// <summary>
   /// TP001 and TP002 spin, TP003 and TP004 retry, and TP005 calls the super spin without
   /// arguments.
   /// </summary>
   ApiRequest GetApiRequest(System.Collections.Hashtable arg)
   {
      switch (friendsProductID)
      {
         case "TP001":
         case "TP002":
            return ApiRequest.PetSpin(arg);
         case "TP003":
         case "TP004":
            return ApiRequest.PetSpinRetry(arg);
         case "TP005":
            return ApiRequest.PetSpinSuper();
      }
      return null;
   }

   bool readyToShow;
   /// <summary>
   /// Needs at least one pet whose friendId is not empty; only the first pet goes to the reward
   /// window. Anything else is handled as a general error, which closes the layer.
   /// </summary>
   void onCompleteApiRequest(Result result)
   {
      this.resultPets = result.newFriends;

      LineGameManager.instance.SetUser(result.user);

      if (resultPets != null && resultPets.Count > 0 && !string.IsNullOrEmpty(resultPets[0].friendId))
      {
         readyToShow = true;

         if(rewardWindow)
         {
            rewardWindow.InitializeWindow(RewardWindow.RewardFrom.PetShop, friendsProductID, resultPets[0].friendId);
         }
      }
      else
      {
         onErrorApiRequest(ApiErrorType.GENERAL_ERROR);
      }
   }

   /// <summary>
   /// Every error type ends in Close.
   /// </summary>
   void onErrorApiRequest(ApiErrorType type)
   {
      switch (type)
      {
         case (ApiErrorType.PET_ALREADY_MAX_LEVEL) :
         case (ApiErrorType.ALL_PETS_COLLECTED) :
            break;
      }
      Close();
   }

   /// <summary>
   /// Destroys the reward window, clears the scene's play-animation flag, starts the bgm_friends_2
   /// music and hides this layer.
   /// </summary>
   void Close()
   {
      if(rewardWindow)
      {
         Object.Destroy(rewardWindow.gameObject);
      }
      SceneManager.instance.onPlayAnim = false;
      AlwaysOnMonoBehaviour<SoundManager>.instance.PlayBGM("bgm_friends_2", true);
      SceneManager.instance.HideLayer();
   }
}
