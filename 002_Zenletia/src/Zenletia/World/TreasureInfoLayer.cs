/*
 * Shows the detail window for one treasure. Initialize reads an optional id, level and show-level
 * flag from its parameters, and Show looks the treasure up and fills the icon, grade, name, story
 * and level. A treasure whose type is not REWARD gets a magic panel with the skill for the current
 * level. A REWARD treasure gets a ten-slot list of TreasureRewardInfo cells, which is scrolled
 * toward the current level.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Zenletia.Support;
using Zenletia.Common;
using Zenletia.Model;

namespace Zenletia.World
{
    public class TreasureInfoLayer : WindowBase
    {
        #region Private Variable
        private UITexture texture;            // 보물아이템 이미지
        private UISprite grade;                // 보물등급
        private UILabel level;                // 보물아이템 레벨
        private UILabel name;                 // 보물아이템 이름
        private UILabel story;                // 보물아이템 스토리 내용

        private GameObject typeMagicObj;
        private GameObject typeRewardObj;

        private GameObject infoMagicObj;    // 보물아이템 마법 이펙트 정보 오브젝트 컨테이너
        private GameObject infoRewardObj;    // 보물아이템 보상 정보 오브젝트 컨테이너

        private GameObject levelObj;
        private GameObject limited;            // 보물 한정 오브젝트

        #region Magic 보물 Info에 관련된 private 변수
        private UISprite magicSkillIcon;    // 보물아이템 마법 이펙트 아이콘
        private UILabel magicSkillDesc;        // 보물아이템 마법 이펙트 설명
        #endregion

        #region Reward 보물 Info에 관련된 private 변수
        private UIScrollView rewardScrollView;
        private UIGrid rewardGrid;
        private GameObject rewardInfoObj;

        private TreasureRewardInfo[] rewardInfoList;
        private int rewardCurrentIndex;
        #endregion

        private string treasureId;
        private int treasureLevel;
        private bool isShowLevel = true;
        #endregion

        public override void Initialize(params object[] param)
        {
            base.Initialize(param);

            // The parameters are positional and each is optional: index 0 is the treasure id,
            // index 1 the level (1 when absent or not an int), and index 2 whether the level badge
            // shows (true from the field when absent).
            if (param != null && param.Length > 0 && param[0] is string)
            { // 아이템 id
                treasureId = (string)param[0];
            }

            if (param != null && param.Length > 1 && param[1] is int) // 아이템 level
            {
                treasureLevel = (int)param[1];
            }
            else
            {
                treasureLevel = 1;
            }

            if (param != null && param.Length > 2 && param[2] is bool)
            {
                isShowLevel = (bool)param[2];
            }

            Show();
        }

        protected override void GetRefObject()
        {
            #region Top
            texture = transform.Find("Icon/Texture").GetComponent<UITexture>();
            grade = transform.Find("Icon/Grade").GetComponent<UISprite>();
            level = transform.Find("Icon/LevelObj/Level").GetComponent<UILabel>();
            name = transform.Find("Info/Name").GetComponent<UILabel>();
            story = transform.Find("Story/Desc").GetComponent<UILabel>();
            #endregion

            #region Bottom
            typeMagicObj = transform.Find("Icon/Type/Magic").gameObject;
            typeRewardObj = transform.Find("Icon/Type/Reward").gameObject;

            infoMagicObj = transform.Find("Info/MagicInfo").gameObject;
            infoRewardObj = transform.Find("Info/RewardInfo").gameObject;
            levelObj = transform.Find("Icon/LevelObj").gameObject;
            limited = transform.Find("Info/Limited").gameObject;

            magicSkillIcon = transform.Find("Info/MagicInfo/Icon").GetComponent<UISprite>();
            magicSkillDesc = transform.Find("Info/MagicInfo/Desc").GetComponent<UILabel>();

            rewardScrollView = transform.Find("Info/RewardInfo/ListPanel").GetComponent<UIScrollView>();
            rewardGrid = transform.Find("Info/RewardInfo/ListPanel/Grid").GetComponent<UIGrid>();
            rewardInfoObj = transform.Find("Info/RewardInfo/ListPanel/Grid/Slot").gameObject;
            #endregion
        }

        #region Private Method
        private void Show()
        {
            // An unknown id returns before any widget is filled and before the window is shown.
            Treasure treasure = TreasureInspector.instance.GetTreasureByID(treasureId);
            if (treasure == null)
            {
                return;
            }

            texture.mainTexture = TreasureInspector.instance.GetTextureLarge(treasure.id);
            grade.spriteName = TreasureInspector.instance.GetGradeSpriteName(treasure.grade, true);
            grade.MakePixelPerfect();

            name.text = TreasureInspector.instance.GetTreasureNameString(treasure.id);
            story.text = TreasureInspector.instance.GetTreasureStoryForInfoLayer(treasure.id);
            level.text = treasureLevel.ToString();
            levelObj.SetActive(isShowLevel);

            // Every type other than REWARD counts as magic; each type object and info object is
            // paired with its opposite, so only one of each pair is active.
            bool isMagic = treasure.type != TreasureType.REWARD;
            typeMagicObj.SetActive(isMagic);
            typeRewardObj.SetActive(!isMagic);

            infoMagicObj.SetActive(isMagic);
            infoRewardObj.SetActive(!isMagic);

            limited.SetActive(treasure.limited);

            // 일반보물인 경우
            if (isMagic == true)
            {
                // The effect is looked up for the current level, so the icon follows the level,
                // while the description comes from the treasure id alone.
                TreasureEffect skill = TreasureInspector.instance.GetTreasureEffect(treasure.id, treasureLevel);
                magicSkillIcon.spriteName = TreasureInspector.instance.GetTreasureSkillIconName(skill.skillType);
                magicSkillDesc.text = TreasureInspector.instance.GetTreasureSkillString(treasure.id);
            }
            else
            {
                InitRewardList();
            }

            Show(null, true);
        }

        private void InitRewardList()
        {
            // The list is fixed at ten slots, which matches the 0 to 9 index clamp in MoveList.
            this.rewardInfoList = new TreasureRewardInfo[10];

            #region Ranking List 뷰 설정
            for (int i = 0; i < this.rewardInfoList.Length; i++)
            {
                // Each slot is a copy of the template with a drag component bound to the scroll
                // view, so dragging a slot scrolls the list; each slot is named by its index.
                TreasureRewardInfo script = NGUITools.AddChild(this.rewardGrid.gameObject, this.rewardInfoObj).AddComponent<TreasureRewardInfo>();
                script.gameObject.AddComponent<UIDragScrollView>().scrollView = this.rewardScrollView;
                script.gameObject.name = i.ToString();
                this.rewardInfoList[i] = script;
            }
            #endregion

            Treasure treasure = TreasureInspector.instance.GetTreasureByID(treasureId);
            List<TreasureEffect> rewards = treasure.effects;
            // Reads effects 0 through 9 by index, so the treasure's effects list must hold at
            // least ten entries; each slot compares its effect level with treasureLevel.
            for (int i = 0; i < rewardInfoList.Length; ++i)
            {
                rewardInfoList[i].Init(rewards[i], treasureLevel);
            }

            // The template is moved out of the grid before Destroy, which only takes effect at
            // frame end, so it is not laid out as a slot.
            this.rewardInfoObj.transform.parent = this.rewardInfoObj.transform.parent.parent;
            GameObject.Destroy(this.rewardInfoObj);

            // Level 1 maps to index 0.
            MoveList((treasureLevel - 1));
        }

        private void MoveList(int index)
        {
            if (index < 0)
            {
                index = 0;
            }
            else if (index > 9)
            {
                index = 9;
            }

            this.rewardCurrentIndex = index;

            // The offset is one cell width for each index plus one, capped at -810. With a cell
            // width of 90, level 3 gives index 2 and -270, while level 10 gives -900, which is
            // clamped to -810.
            float pos = -this.rewardGrid.cellWidth * (index + 1);
            if (pos < -810)
            {
                pos = -810;
            }

            // MoveRelative shifts the list by this offset from wherever it currently sits; the
            // drag-finished handler is replaced afterward.
            this.rewardScrollView.MoveRelative(new Vector3(pos, 0, 0));
            this.rewardScrollView.onDragFinished = OnCustomDragFinished;
        }
        #endregion

        #region CallBack Method
        private void OnCustomDragFinished()
        {
        }

        private void OnPrevPage()
        {
        }

        private void OnNextPage()
        {
        }

        /// <summary>
        /// CloseByButton routes here, and Closeable reports true.
        /// </summary>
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
