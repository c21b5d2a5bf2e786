/*
 * Builds the list of normal block shapes for a stage. GetNormalBlockShapeList asks the map data
 * which block groups to use, taking all eight when it gives none, and works out how many distinct
 * shapes the stage's pairs need. It then takes one unused shape per group in turn, starting from a
 * random group and a random index, and shuffles the result. Each shape's sprite name is the group
 * prefix plus a two-digit number starting at 01.
 */
using System.Collections.Generic;
using Zenletia.Support;
using ZenleTia.Extensions;
using UnityEngine;

namespace Zenletia.Game
{
    public class BlockGroupData
    {
        public class BlockGroup
        {
            public int seq;
            public BlockColorType type;
            public int count;
            public string prefix;
        }

        public enum BlockColorType
        {
            Unknown = 0,

            Brown,
            DarkBrown,
            Red,
            Pink,
            Yellow,
            Blue,
            Green,
            Purple
        }

        public class BlockShapeData
        {
            public BlockColorType type;
            public int index;
            public string spriteName;

            public override string ToString() {
                return string.Format("({0}/{1})", type.ToString(), index);
            }
        }

        // 블럭 모양 데이터 리스트
        static List<BlockGroup> list = new List<BlockGroup>() {
            new BlockGroup{ seq=0, type=BlockColorType.Brown, prefix="brown_", count=10 },
            new BlockGroup{ seq=1, type=BlockColorType.DarkBrown, prefix="darkbrown_", count=10 },
            new BlockGroup{ seq=2, type=BlockColorType.Red, prefix="red_", count=10 },
            new BlockGroup{ seq=3, type=BlockColorType.Pink, prefix="pink_", count=10 },
            new BlockGroup{ seq=4, type=BlockColorType.Yellow, prefix="yellow_", count=10 },
            new BlockGroup{ seq=5, type=BlockColorType.Blue, prefix="blue_", count=10 },
            new BlockGroup{ seq=6, type=BlockColorType.Green, prefix="green_", count=10 },
            new BlockGroup{ seq=7, type=BlockColorType.Purple, prefix="purple_", count=10 },
         };

        /// <summary>
        /// 사용할 볼릭 그룹 리스트로 블럭 목록 가져오기
        /// </summary>
        static List<BlockGroup> GetBlockGroupData(List<int> groupSeqNo) {
            if( groupSeqNo == null ) {
                return null;
            }

            // FindAll keeps table order and ignores unknown or repeated numbers, so {5, 5, 9}
            // yields only the Blue group.
            return list.FindAll( g => groupSeqNo.Contains( g.seq ) );
        }

        /// <summary>
        /// 노말블럭 리스트 가져오기
        /// </summary>
        public static List<BlockShapeData> GetNormalBlockShapeList() {
            int[] groupSeqNos = MapData.instance.GetUseBlockGroup();

            if( groupSeqNos == null || groupSeqNos.Length == 0 ) {
                groupSeqNos = new int[] {0, 1, 2, 3, 4, 5, 6, 7};
            }

            List<BlockGroup> useBlockGroupList = GetBlockGroupData(new List<int>(groupSeqNos));

            List<BlockShapeData> totalBlockList = new List<BlockShapeData>();
            List<BlockShapeData> resultBlockList = new List<BlockShapeData>();

            // At least one shape is always requested. The easy item cuts the count to 60% rounded
            // up, but not below 5 and never above the original: 20 pairs give 12, and 4 pairs stay
            // 4.
            int needBlockCount = Mathf.Max(1, MapData.instance.GetPairs());
            if (SharedData.instance.gameStart_EasyItemEquipped)
            {
                needBlockCount = Mathf.Min(needBlockCount, Mathf.Max(5, Mathf.CeilToInt(needBlockCount * 0.6f)));
            }

            // UnityEngine.Random.Range with ints excludes the upper bound, so this is 0..Count-1;
            // for an empty group list it is 0.
            int offsetGroup = Random.Range(0, useBlockGroupList.Count);
            while( needBlockCount > 0 ) {
                bool groupGetBlock = false;

                for( int i = 0; i < useBlockGroupList.Count && needBlockCount > 0; i++ ) {
                    BlockGroup blockGroup = useBlockGroupList[(offsetGroup+i) % useBlockGroupList.Count];

                    int offsetBlock = Random.Range(0, blockGroup.count);
                    for( int j = 0; j < blockGroup.count; j++ ) {
                        // Scanning cyclically from a random start picks the first index not yet
                        // taken for this colour; for example, count 10 with offset 7 tries 7, 8,
                        // 9, 0, 1 and so on.
                        int blockIndex = (j + offsetBlock) % blockGroup.count;

                        if( resultBlockList.Find( a => a.type == blockGroup.type && a.index == blockIndex ) == null ) {
                            resultBlockList.Add(new BlockShapeData {
                                type = blockGroup.type,
                                index = blockIndex,
                                spriteName = $"{ blockGroup.prefix }{ ( blockIndex + 1 ):D2}"
                            });

                            groupGetBlock = true;
                            needBlockCount--;

                            break;
                        }
                    }
                }

                // A full pass in which no group could add a shape means every chosen group is used
                // up at 10 shapes each, so the loop stops short of the requested count.
                if( !groupGetBlock ) {
                    break;
                }
            }

            // With no usable groups the list would be empty, so a single fixed purple shape is
            // added.
            if( resultBlockList.Count <= 0 ) {
                resultBlockList.Add( new BlockShapeData {
                    type = BlockColorType.Purple,
                    index = 1,
                    spriteName = "purple_01"
                } );
            }

            resultBlockList.Shuffle();
            return resultBlockList;
        }
    }
}
