/*
 * Attaches the WindowBase component that corresponds to a layer name to a given GameObject and
 * returns it. If the object already carries any WindowBase, that component is returned unchanged.
 * Otherwise, a switch on the exact name picks the component type to add, and the object is renamed
 * to the layer name. Names not in the switch add nothing and yield null. Several names share one
 * component type, so the object's name is what keeps those layers apart.
 */
using System.Collections.Generic;
using Zenletia.World;
using UnityEngine;
using Zenletia.Game;

namespace Zenletia.Support
{
    public class LayerManagerFactory
    {
        private static Dictionary<string, int> alc;

        /// <summary>
        /// targetObject must not be null, because GetComponent is called on it first. The result is
        /// either the existing WindowBase, a freshly added one, or null for an unrecognised name.
        /// </summary>
        public static WindowBase GenerateLayerManager(string layerName, GameObject targetObject)
        {
            // Any WindowBase subclass counts, and it is not checked against layerName. Calling
            // this with "PauseLayer" on an object that already has a ShopLayer returns the
            // ShopLayer and leaves the object's name as it was.
            if (null != targetObject.GetComponent<WindowBase>())
            {
                return targetObject.GetComponent<WindowBase>();
            }

            WindowBase result = null;

            // Matching is exact and case-sensitive, so "shoplayer" falls through to the default
            // branch.
            switch (layerName)
            {
                case "ShopLayer":
                    result = targetObject.AddComponent<Zenletia.World.ShopLayer>();
                    break;
                case "ShopTipLayer":
                    result = targetObject.AddComponent<Zenletia.World.ShopTipLayer>();
                    break;
                case "DailyMissionLayer":
                    result = targetObject.AddComponent<Zenletia.World.DailyMissionLayer>();
                    break;
                case "PetHowToUpgradeLayer":
                    result = targetObject.AddComponent<Zenletia.World.PetHowToUpgradeLayer>();
                    break;
                case "PetShopLayer":
                    result = targetObject.AddComponent<Zenletia.World.PetShopLayer>();
                    break;
                case "LineFriendLayer":
                    result = targetObject.AddComponent<Zenletia.World.LineFriendLayer>();
                    break;
                case "PetSelectorLayer":
                    result = targetObject.AddComponent<Zenletia.World.PetSelectorLayer>();
                    break;
                case "PetEquipForBattleLayer":
                    // This layer name maps to a component type whose name differs from it. Lookups
                    // by type must use PetSlotsForEquip, not the layer name.
                    result = targetObject.AddComponent<Zenletia.World.PetSlotsForEquip>();
                    break;
                case "LimitedShopLayer":
                    result = targetObject.AddComponent<Zenletia.World.LimitedShopLayer>();
                    break;
                case "WorldMapProfileLayer":
                    result = targetObject.AddComponent<Zenletia.World.WorldMapProfileLayer>();
                    break;
                case "TreasureMainLayer":
                    result = targetObject.AddComponent<Zenletia.World.TreasureMainLayer>();
                    break;
                case "TreasureScrollLayer":
                    result = targetObject.AddComponent<Zenletia.World.TreasureScrollLayer>();
                    break;
                case "TreasureInventoryLayer":
                    result = targetObject.AddComponent<Zenletia.World.TreasureInventoryLayer>();
                    break;
                case "PetInfoLayer":
                    result = targetObject.AddComponent<Zenletia.World.PetInfoLayer>();
                    break;
                case "PostLayer":
                    result = targetObject.AddComponent<Zenletia.World.PostLayer>();
                    break;
                case "PetSpinLayer":
                    result = targetObject.AddComponent<Zenletia.World.PetSpinLayer>();
                    break;
                case "PetSpinResultLayer":
                    result = targetObject.AddComponent<Zenletia.World.PetSpinResultLayer>();
                    break;
                case "CommonRewardLayer":
                    result = targetObject.AddComponent<Zenletia.World.CommonRewardLayer>();
                    break;
                case "CommonRewardFullLayer":
                    // Unqualified type names here and below resolve through the using directives
                    // and the enclosing namespace. Adding a same-named type to another imported
                    // namespace would make these references ambiguous.
                    result = targetObject.AddComponent<CommonRewardFullLayer>();
                    break;
                // Two layer names share one component type. The rename below still stores the name
                // that was passed in, so the two uses stay distinguishable by GameObject name.
                case "StageInfo_Layer":
                case "BossStageInfoLayer":
                    result = targetObject.AddComponent<Zenletia.World.StageInfoLayer>();
                    break;
                case "MoleGameInfoLayer":
                    result = targetObject.AddComponent<Zenletia.World.MoleGameInfoLayer>();
                    break;
                // Same sharing as above: both fail layers get a ResultFailLayer component and
                // differ only in the object's name.
                case "ResultFailLayer":
                case "BossFailLayer":
                    result = targetObject.AddComponent<Zenletia.Game.ResultFailLayer>();
                    break;
                case "ResultClearLayer":
                    result = targetObject.AddComponent<Zenletia.Game.ResultClearLayer>();
                    break;
                case "PauseLayer":
                    result = targetObject.AddComponent<Zenletia.Game.PauseLayer>();
                    break;
                case "TutorialSelectionLayer":
                    result = targetObject.AddComponent<TutorialSelectionLayer>();
                    break;
                case "SimpleTutorialLayer":
                    result = targetObject.AddComponent<SimpleTutorialLayer>();
                    break;
                case "WelcomeLayer":
                    result = targetObject.AddComponent<WelcomeLayer>();
                    break;
                case "CommonTextPopupLayer":
                    result = targetObject.AddComponent<CommonTextPopupLayer>();
                    break;
                case "FriendsMachineLayer":
                    result = targetObject.AddComponent<FriendsMachineLayer>();
                    break;
                case "SettingLayer":
                    result = targetObject.AddComponent<Zenletia.World.SettingLayer>();
                    break;
                case "StarShopLayer":
                    result = targetObject.AddComponent<Zenletia.World.StarShopLayer>();
                    break;
                case "StarShopFailLayer":
                    result = targetObject.AddComponent<Zenletia.World.StarShopFailLayer>();
                    break;
                case "FriendsMaxLayer":
                    result = targetObject.AddComponent<FriendsMaxLayer>();
                    break;
                case "TreasureInfoLayer":
                    result = targetObject.AddComponent<Zenletia.World.TreasureInfoLayer>();
                    break;
                case "ConWorldMainLayer":
                    result = targetObject.AddComponent<ConWorldMainLayer>();
                    break;
                // An unknown name leaves result null: nothing is added and the object is not
                // renamed.
                default:
                    break;
            }

            // Only a freshly added component leads to a rename. The early return above skips this
            // step entirely.
            if (null != result)
            {
                // The object takes the requested name rather than the component's type name. For
                // example, "BossFailLayer" names the object BossFailLayer even though its
                // component is ResultFailLayer.
                result.gameObject.name = layerName;
            }

            return result;
        }


    }
}
