/*
 * Holds the PlayMap for the current stage and serves its per-phase data: grids, pair targets, boss
 * placement, mission block counts and stage-type flags. LoadMapData must run first. It resets
 * cached values and selects phase 0, and IncreasePhase then steps through the phases, wrapping at
 * phaseCount. The current phase is cached in currentPhaseData, and some results are computed
 * lazily and cached here or on the phase object itself.
 */
using Zentazo;
using Zenletia.Model;
using System.Collections.Generic;
using ZenleTia.Support.Controller;
using UnityEngine;

namespace Zenletia.Support
{
    public class MapData : AlwaysOnMonoBehaviour<MapData>
    {
        protected override void OnInitializeSingleton()
        {
        }

        private PlayMap mapData;
        private int[, ,] matrix;
        private int currentPhase;
        /// <summary>
        /// Counts IncreasePhase calls since the last load and, unlike currentPhase, never wraps.
        /// </summary>
        private int countPhase;
        private PlayMapPhase currentPhaseData;
        /// <summary>
        /// Set by CalculateBossSpace and reset to 0 on each phase change.
        /// </summary>
        private int bossPositionStart;
        private bool _hasStarPouch = false;
        /// <summary>
        /// Cache for TotalMatchablePairs, where zero means not yet computed.
        /// </summary>
        private int _totalMatchablePairs = 0;

        /// <summary>
        /// 스테이지 타입 별 특수 블록을 추가하는 곳
        /// </summary>
        public void LoadMapData(PlayMap playmap)
        {
            // Resets per-stage state, including _totalMatchablePairs, and starts at phase 0.
            this.ResetLocalValues();

            mapData = playmap;
            currentPhase = 0;
            countPhase = 0;

            // At phase 0 this is null when phaseCount is 0 or the phases list is empty, and the
            // getters below then return their fallback values.
            currentPhaseData = GetCurrentPhaseData();

            switch (mapData.stageDetailType)
            {
                case StageDetailType.MISSION_BLOCK:
                case StageDetailType.MISSION_MONSTER:
                    break;
            }
        }

        private void ResetLocalValues()
        {
            HasStarPouch = false;
            // Zeroing the cache makes TotalMatchablePairs recount for the new map instead of
            // returning the previous stage's total.
            _totalMatchablePairs = 0;
        }

        public CoinStageInfo CoinStageInfo
        {
            get
            {
                // Null before any map has been loaded.
                if (mapData != null)
                {
                    return mapData.coinStageInfo;
                }
                else
                {
                    return null;
                }
            }
        }

        private PlayMap CorrectionMapData(PlayMap playmap)
        {
            return playmap;
        }

        /// <summary>
        /// 스테이지는 12x13을 던져줘야 만들어짐
        /// 현재 단위 맵에 대한 데이터를 던져줌
        /// </summary>
        public int[, ,] GetMap()
        {
            if(currentPhaseData == null)
            {
                return null;
            }

            // A new array is allocated on each call, so arrays returned earlier are not changed by
            // later calls; the first dimension always has size 1.
            matrix = new int[1, Constant.NUM_ROW, Constant.NUM_COL];

            // phase 단위 맵에 대한  정보. 
            for (var z = 0; z < 1; ++z)
            {
                for (var y = 0; y < Constant.NUM_ROW; ++y)
                {
                    for (var x = 0; x < Constant.NUM_COL; ++x)
                    {
                        // Source rows are indexed [y][x], so each phase map needs at least NUM_ROW
                        // rows of NUM_COL entries.
                        matrix[z, y, x] = currentPhaseData.map[y][x];
                    }
                }
            }

            return matrix;
        }

        public int TotalPhaseCount
        {
            get
            {
                return mapData.phaseCount;
            }
        }

        public PlayMapPhase GetCurrentPhaseData()
        {
            // Both limits apply; e.g. phaseCount 3 with only 2 listed phases gives null at
            // currentPhase 2.
            if (currentPhase >= mapData.phaseCount 
                || currentPhase >= mapData.phases.Count)
            {
                return null;
            }

            return mapData.phases[currentPhase];
        }

        public bool RemainPhases
        {
            get
            {
                // Boss and coin stages always report further phases; other stage types need a
                // non-null next phase within both phaseCount and the list length.
                return mapData.stageDetailType == StageDetailType.BOSS ||
                    mapData.stageDetailType == StageDetailType.COIN ||
                    (currentPhase + 1 < mapData.phaseCount && 
                    currentPhase + 1 < mapData.phases.Count && 
                    mapData.phases[currentPhase + 1] != null);
            }
        }
        public int CurrentPhase
        {
            get
            {
                return currentPhase;
            }
        }
        public int AmountPhases
        {
            get
            {
                return countPhase;
            }
        }

        public void IncreasePhase()
        {
            // Wraps to 0 after the last phase; e.g. phaseCount 3 goes 0, 1, 2, 0.
            currentPhase = (currentPhase + 1) % mapData.phaseCount;
            currentPhaseData = GetCurrentPhaseData();
            // The boss position has to be recalculated for the new phase through
            // CalculateBossSpace.
            bossPositionStart = 0;
            countPhase++;
        }

        public void ResetPhase()
        {
            // Set to -1 so that the next IncreasePhase lands on phase 0, since (-1 + 1) %
            // phaseCount is 0; currentPhaseData keeps the previous phase until then.
            currentPhase = -1;
        }

        public int GetPairs()
        {
            if(currentPhaseData == null)
            {
                // With no current phase the pair target falls back to 1.
                return 1;
            }

            // CalculateShapeBlocks always stores at least 1, so the count is computed once per
            // phase object and cached on it.
            if (currentPhaseData.calculatedPairs <= 0)
            {
                CalculateShapeBlocks();
            }

            return currentPhaseData.calculatedPairs;
        }

        private void CalculateShapeBlocks()
        {
            int shapeBlocks = 0;
            for (int y = 0; y < Constant.NUM_ROW; ++y)
            {
                for (int x = 0; x < Constant.NUM_COL; ++x)
                {
                    if (currentPhaseData.map[y][x] == 0) { continue; }

                    BlockType type = BlockRange.GetBlockTypeByNo(currentPhaseData.map[y][x]);

                    // Only Normal, Blink and Question blocks count toward the pair target.
                    if (type == BlockType.Normal || type == BlockType.Blink || type == BlockType.Question)
                    {
                        shapeBlocks++;
                    }
                }
            }

            // Shape blocks are halved into pairs, divided by the phase's pairs value and rounded
            // up, never below 1; e.g. 30 blocks with pairs 4 give 15 / 4 = 3.75, so 4.
            currentPhaseData.calculatedPairs = Mathf.Max(1, Mathf.CeilToInt((shapeBlocks * 0.5f) / currentPhaseData.pairs));
        }

        /// <summary>
        /// Finds the leftmost run of columns that hold only empty or obstacle cells, where the boss
        /// can be placed, and both stores its start in bossPositionStart and returns it.
        /// </summary>
        public int CalculateBossSpace(int space = 4)
        {
            int noBlockStart = -1;
            int noBlockCount = 0;

            for (int x = 0; x < Constant.NUM_COL; ++x)
            {
                bool isWideLinePosition = true;

                // A column qualifies only if every row, starting with row 0, is empty or an
                // obstacle, and any other block rejects it.
                if (currentPhaseData.map[0][x] == 0 || BlockRange.GetBlockTypeByNo(currentPhaseData.map[0][x]) == BlockType.Obstacle)
                {
                    for (int y = 1; y < Constant.NUM_ROW; ++y)
                    {
                        if (currentPhaseData.map[y][x] != 0 && BlockRange.GetBlockTypeByNo(currentPhaseData.map[y][x]) != BlockType.Obstacle)
                        {
                            isWideLinePosition = false;
                            break;
                        }
                    }
                }
                else
                {
                    isWideLinePosition = false;
                }

                if (isWideLinePosition == true)
                {
                    if (noBlockStart < 0)
                    {
                        noBlockStart = x;
                        noBlockCount = 1;
                    }
                    else if (++noBlockCount >= space)
                    {
                        // E.g. with space 4 and columns 2 to 5 qualifying, the count reaches 4 at
                        // column 5 and the result is 2.
                        bossPositionStart = noBlockStart;
                        return bossPositionStart;
                    }

                    continue;
                }

                // A column that does not qualify breaks the run, so the next qualifying column
                // starts a new one.
                noBlockStart = -1;
            }

            // Falls back to column 4 when no long enough run exists.
            bossPositionStart = 4;
            return bossPositionStart;
        }

        public int BossPositionStart
        {
            get { return bossPositionStart; }
        }

        public Dictionary<int, int> CalculateMissionBlocks(bool total = true)
        {
            Dictionary<int, int> missionBlocks = new Dictionary<int, int>();

            if (mapData != null && mapData.phases != null)
            {
                // With total the count starts at the current phase, otherwise at the next one, and
                // it runs to the end of the phases list without the phaseCount limit.
                for (int k = total ? currentPhase : currentPhase + 1; k < mapData.phases.Count; ++k)
                {
                    PlayMapPhase p = mapData.phases[k];

                    if (p != null && p.map != null)
                    {
                        for (int x = 0; x < Constant.NUM_ROW; ++x)
                        {
                            for (int y = 0; y < Constant.NUM_COL; ++y)
                            {
                                int b = p.map[x][y];

                                if (b == 0)
                                {
                                    continue;
                                }

                                BlockType t = BlockRange.GetBlockTypeByNo(b);

                                // Keys are raw block numbers, so each distinct Monster or Mission
                                // block is tallied separately; e.g. a block number seen twice in
                                // one phase and three times in the next maps to 5.
                                if (t == BlockType.Monster || t == BlockType.Mission)
                                {
                                    if (missionBlocks.ContainsKey(b))
                                    {
                                        missionBlocks[b]++;
                                    }
                                    else
                                    {
                                        missionBlocks.Add(b, 1);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return missionBlocks;
        }

        public int GetTime()
        {
            return mapData.time;
        }

        public int[] GetTimeGrade()
        {
            return mapData.timeGrade;
        }

        public int[] GetUseBlockGroup()
        {
            // This looks the phase up again instead of using the cached currentPhaseData.
            PlayMapPhase current = GetCurrentPhaseData();
            
            if(current == null)
            {
                return null;
            }

            return current.blocks;
        }

        public int GetDifficulty()
        {
            // The map's difficulty is raised by SharedData's difficultyRemovableBlocks.
            return mapData.difficulty + SharedData.instance.difficultyRemovableBlocks;
        }

        public bool GetObstacle()
        {
            if(currentPhaseData == null)
            {
                return false;
            }

            // Only the top-left cell decides whether the phase counts as having obstacles.
            int obstacle = currentPhaseData.map[0][0];

            if (BlockRange.GetBlockTypeByNo(obstacle) == BlockType.Obstacle)
            {
                return true;
            }

            return false;
        }

        public bool GetIsBeginner()
        {
            if(currentPhaseData == null)
            {
                return false;
            }

            return currentPhaseData.beginner;
        }

        public bool GetIsNpc()
        {
            if(currentPhaseData == null)
            {
                return false;
            }

            return currentPhaseData.npc;
        }

        public void SetNpc(bool v)
        {
            if (currentPhaseData == null)
            {
                return;
            }

            // Writes to the phase object inside the loaded PlayMap, so the change lasts as long as
            // that map is in use.
            currentPhaseData.npc = v;
        }

        public int GetRemovableBlocks()
        {
            if(currentPhaseData == null)
            {
                return 0;
            }

            return currentPhaseData.matchRemovableBlocks;
        }

        public bool GetIsLastStageInWorld()
        {
            return mapData.lastStageInWorld;
        }

        public int MissionMonsterEnergy
        {
            // Defaults to 3 when no map is loaded.
            get { return mapData == null ? 3 : mapData.missionMonsterEnergy; }
        }

        public int MolePopupCount
        {
            get
            {
                PlayMapPhase pmp = GetCurrentPhaseData();

                // Never below 2; e.g. molePopup 5 gives 5, while 0 or a missing phase gives 2.
                return Mathf.Max(pmp != null ? pmp.molePopup : 2, 2);
            }
        }

        public bool HasStarPouch
        {
            get { return _hasStarPouch; }
            set { _hasStarPouch = value; }
        }

        public StageDetailType StageDetailType
        {
            get { return mapData.stageDetailType; }
        }
        public bool IsBossStage
        {
            // Needs boss stage info as well as the BOSS type; IsMoleStage likewise needs
            // bonusStageInfo on a BONUS stage.
            get { return mapData.stageDetailType == StageDetailType.BOSS && mapData.bossStageInfo != null; }
        }
        public BossStageInfo BossStageInfo
        {
            get { return mapData.bossStageInfo; }
        }

        public bool IsMissionStage
        {
            get { return mapData.stageDetailType == StageDetailType.MISSION_BLOCK || mapData.stageDetailType == StageDetailType.MISSION_MONSTER; }
        }

        public bool IsMoleStage
        {
            get { return mapData.stageDetailType == StageDetailType.BONUS && mapData.bonusStageInfo != null; }
        }

        public MoleStageInfo MoleStageInfo
        {
            get { return mapData != null ? mapData.bonusStageInfo : null; }
        }


        public int TotalMatchablePairs
        {
            get
            {
                // A total of 0 is not cached, so a map with no matchable blocks is recounted on
                // every read.
                if (_totalMatchablePairs <= 0)
                {
                    CalculateTotalMatchablePairs();
                }

                return _totalMatchablePairs;
            }
        }

        #region Private Functions

        private void CalculateTotalMatchablePairs()
        {
            int totalMatchableBlocks = 0;

            // The loop stops at whichever is smaller, phaseCount or phases.Count.
            for (var p = 0; p < mapData.phaseCount && p < mapData.phases.Count; ++p)
            {
                PlayMapPhase phase = mapData.phases[p];

                if(phase != null)
                {
                    for (int y = 0; y < Constant.NUM_ROW; ++y)
                    {
                        for (int x = 0; x < Constant.NUM_COL; ++x)
                        {
                            BlockType type = BlockRange.GetBlockTypeByNo(phase.map[y][x]);

                            // NOTE: 현재 매치류 블럭 기준입니다. 특수 스테이지에서는 다를 수 있습니다. (stageDetailType=COIN 등)
                            switch (type)
                            {
                                // Nine block types count as matchable here, a wider set than the
                                // three that CalculateShapeBlocks uses.
                                case BlockType.Normal:
                                case BlockType.Number:
                                case BlockType.Question:
                                case BlockType.Key:
                                case BlockType.Blink:
                                case BlockType.Octopus:
                                case BlockType.Destiny:
                                case BlockType.Mission:
                                case BlockType.Monster:
                                    totalMatchableBlocks++;
                                    break;
                            }
                        }
                    }
                }
            }

            // Blocks are paired and an odd one is dropped; e.g. 25 matchable blocks give 12 pairs.
            _totalMatchablePairs = Mathf.FloorToInt(totalMatchableBlocks / 2f);
        }

        #endregion
    }
}
