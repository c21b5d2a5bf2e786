/*
 * Defines a window type whose constructor, Start and Update add nothing to WindowBase.
 */
using Zenletia.Model;
using Zenletia.Support;
using I2.Loc;

namespace Zenletia.World
{
    public class GiftShopLayer : WindowBase
    {
        public GiftShopLayer()
        {
        }

        void Start()
        {

        }

        void Update()
        {

        }
    }
}
