/*
 * Builds the star shop window. Initialize starts the product request and a coroutine that waits
 * until both the products and the pet metadata are present. The coroutine then lays the products
 * out three per floor, with at least nine cells, each cell a StarShopItem. After layout it sets
 * sorting for the top bar, shows the star balance and starts two looping coroutines: one blinks
 * two lights and the other cycles friend animations. A failed request hides the layer, and
 * purchases in any cell call back into UpdateStarCount.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Common;
using Zenletia.Support;
using Zenletia.Model;


namespace Zenletia.World
{
    public class StarShopLayer : WindowBase
    {
        #region Private Variable
        private UIPanel panel;
        private UIGrid grid;
        private UIPanel spineTop;
        private SpriteRenderer starSprite;
        private GameObject floorObj;
        private GameObject lightFirst;
        private GameObject lightSecond;
        private UILabel starCount;

        private readonly int cellCount = 3;
        private readonly int productMinCount = 9;

        private List<GameObject> floorList = new List<GameObject>();
        private List<StarShopItem> itemList = new List<StarShopItem>();
        /// <summary>
        /// Filled by the request callback and null until isInit is set, so everything that reads it
        /// waits on that flag.
        /// </summary>
        List<StarProduct> products;
        private bool isInit = false;
        #endregion

        public override void Initialize(params object[] param)
        {
            base.Initialize(param);

            CallStarShopInfo();
            StartCoroutine(Show());
        }

        protected override void GetRefObject()
        {
            panel = transform.Find("List/Panel").GetComponent<UIPanel>();
            grid = transform.Find("List/Panel/Grid").GetComponent<UIGrid>();
            floorObj = transform.Find("List/Panel/Grid/Floor").gameObject;
            spineTop = transform.Find("Top/SpineTop").GetComponent<UIPanel>();
            starSprite = transform.Find("Top/SpineTop/Star").GetComponent<SpriteRenderer>();
            lightFirst = spineTop.transform.Find("Light0").gameObject;
            lightSecond = spineTop.transform.Find("Light1").gameObject;
            starCount = spineTop.transform.Find("StarCountBg/Count").GetComponent<UILabel>();
        }

        #region Private Method
        private void CallStarShopInfo()
        {
            ApiRequest.StarShop().Call((Result result) =>
            {
                this.products = result.starShop;
                isInit = true;
            },
            (ApiErrorType errorType) =>
            {
                Zentazo.Logger.Log(errorType.ToString());
                OnClose();
            });
        }

        private IEnumerator Show()
        {
            // Polls every 0.1 s until the product list arrives and pet metadata is loaded. If the
            // request fails, the window is closed instead.
            while (isInit == false || PetInspector.instance.petMetas == null)
            {
                yield return new WaitForSeconds(0.1f);
            }

            // The cell count rounds up to whole floors. 10 products give 4 floors, or 12 cells
            // with the last 2 empty; 5 products are raised to 9, which gives 3 floors and 4 empty
            // cells.
            int productCount = Math.Max(products.Count, this.productMinCount);

            int floorCount = productCount / cellCount;
            if (productCount % cellCount > 0)
            {
                ++floorCount;
            }

            floorList.Clear();
            itemList.Clear();
            for (int i = 0; i < floorCount; ++i)
            {
                GameObject floor = (GameObject)UnityEngine.Object.Instantiate(floorObj);
                floor.name = "Floor" + i;
                floor.transform.parent = floorObj.transform.parent;
                floor.transform.localScale = Vector3.one;
                floorList.Add(floor);

                // ItemList
                for (int j = 0; j < cellCount; ++j)
                {
                    // Each floor clone holds children named 0, 1 and 2. The cell at floor i, slot
                    // j takes product i*3+j, so itemList follows the product order.
                    StarShopItem item = floor.transform.Find(j.ToString()).gameObject.AddComponent<StarShopItem>();

                    // DataSetting
                    if (i * cellCount + j < products.Count)
                    {
                        item.Init(products[i * cellCount + j], this.GetComponent<UIPanel>());
                        item.onBuyCallback = UpdateStarCount;
                    }
                    else
                    {
                        item.Empty();
                    }

                    itemList.Add(item);
                }
            }

            // The template floor is moved out of the grid before Destroy, which only takes effect
            // at frame end, so grid.Reposition lays out only the clones.
            floorObj.transform.parent = floorObj.transform.parent.parent;
            GameObject.Destroy(floorObj);            grid.Reposition();
            // Raises the list panel 10 depth above this window's own panel.
            panel.depth = this.GetComponent<UIPanel>().depth + 10;

            WindowBase winbase = this.GetComponentInParent<WindowBase>();
            if (winbase)
            {
                spineTop.sortingLayerName = winbase.SortingLayerName;
                // The star sprite sits 5 orders above the top bar so it draws over it.
                spineTop.sortingOrder = winbase.SortingOrderMax + 50;
                starSprite.sortingLayerName = winbase.SortingLayerName;
                starSprite.sortingOrder = winbase.SortingOrderMax + 55;
            }
           
            UpdateStarCount();

            StartCoroutine(PlayLightAnim());
            StartCoroutine(PlayFriendAnim());


            // Passes the base Show a callback that activates the star sprite.
            Show(() => 
            {
                starSprite.gameObject.SetActive(true);
            });
        }

        public void UpdateStarCount()
        {
            starCount.text = LineGameManager.instance.GetUser().star.ToString();
        }

        IEnumerator PlayLightAnim()
        {
            while(true)
            {
                // Flips the first light and sets the second to its opposite, so exactly one of the
                // two is on at each 0.15 s step.
                lightFirst.SetActive(!lightFirst.activeSelf);
                lightSecond.SetActive(!lightFirst.activeSelf);
                yield return new WaitForSeconds(0.15f);
            }
        }

        IEnumerator PlayFriendAnim()
        {
            // The active check runs only between passes. Within a pass, each friend product
            // animates its cell and then waits 3 s; itemList is indexed by product index, which
            // matches because both lists were filled in the same order. The yield at the end keeps
            // a pass with no friends from looping without yielding.
            while (this.gameObject.activeSelf)
            {
                for (int i = 0; i < products.Count; ++i)
                {
                    bool isFriend = products[i].friendId != "NONE";

                    if (isFriend)
                    {
                        this.itemList[i].PlayAnim();
                        yield return new WaitForSeconds(3.0f);
                    }
                }

                yield return null;
            }
        }
        #endregion

        #region Callback
        private void OnClose()
        {
            SceneManager.instance.HideLayer();
        }
        #endregion
        public override bool Closeable
        {
            get
            {
                return true;
            }
        }

        public override void CloseByButton()
        {
            OnClose();
        }
    }
}
