/*
 * A hammer prompt window. Initialize reads a hammer count from the first parameter, looks up the
 * HAMMER in-play product and shows the "use" panel. Each action first hides the layer and acts in
 * the hide callback. BuyItem purchases the product, credits the goods to the board and resumes
 * with a hammer. UseItem resumes with a hammer directly. GiveUp and Close end the game.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenletia.Support;
using Zenletia.Model;

namespace Zenletia.Game
{
    public class NoMatchLayer : WindowBase
    {
        public GameObject gameManager;

        public GameObject buy;
        public GameObject use;

        public UILabel buyAmount;
        public UILabel buyPrice;
        public UILabel buyDiamond;
        public UILabel useAmount;

        private int hammerItemCount;

        private Product inplayProduct = new Product();

        public override void Initialize(params object[] param)
        {
            // Both panels start hidden; ShowInfo then turns on only "use".
            buy.SetActive(false);
            use.SetActive(false);

            base.Initialize(param);

            //NoMatchLayer의 기본 위치 조정
            transform.localPosition = new Vector3(0,300,0);

            // List.Find gives null when no HAMMER product exists, and that replaces the default
            // Product created in the field initializer.
            inplayProduct = AlwaysOnMonoBehaviour<SharedData>.instance.inplayProducts.Find(p => p.productGroup == ProductGroup.HAMMER);

            // The first parameter must be a boxed int, or the cast throws InvalidCastException.
            hammerItemCount = (int)param[0];
            ShowInfo();
            Show(null, true);
        }

        void ShowInfo()
        {
            use.SetActive(true);
        }

        void BuyItem()
        {
            SceneManager.instance.HideLayer(() => {
                CoinManager.instance.BuyProduct(inplayProduct, null,
                    (List<PurchaseResult> r) => {
                        // A null result skips crediting items, but the board still resumes below.
                        if (r != null)
                        {
                            foreach (PurchaseResult p in r)
                            {
                                // Entries with goodsType 0 are ignored. Every other goods type
                                // reaches AddItem through the switch's only branch, the default.
                                if (p.goodsType != 0)
                                {
                                    switch (p.goodsType)
                                    {
                                        default:
                                            SingletonGameobject<BoardController>.instance.AddItem(p.goodsType, p.amount);
                                            break;
                                    }
                                }
                            }
                        }
                        SingletonGameobject<BoardController>.instance.Resume(GoodsType.HAMMER_ITEM);
                    }
                    ,()=> {
                        // The second callback passed to BuyProduct ends the game instead of
                        // resuming.
                        SingletonGameobject<BoardController>.instance.GameOver();
                    }
                    , null
                );
            });
        }

        void UseItem()
        {
            SceneManager.instance.HideLayer(() => {
				SingletonGameobject<BoardController>.instance.Resume(GoodsType.HAMMER_ITEM);
            });
        }

        void GiveUp()
        {
            SceneManager.instance.HideLayer(() => {
				SingletonGameobject<BoardController>.instance.GameOver();
            });
        }
        
        void Close()
        {
            SceneManager.instance.HideLayer(() => {
				SingletonGameobject<BoardController>.instance.GameOver();
            });
        }
    }
}
