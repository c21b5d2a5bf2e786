using System.Collections.Generic;

namespace Zenletia.Model
{
    public class PlayMap
    {
        public int stageNum;
        public int time;
        public int difficulty;
        public int[] timeGrade;
        public bool lastStageInWorld;
        public int phaseCount;
        public List<PlayMapPhase> phases;

        /// <summary>
        /// Sum over all phases; null phases and a null list count as zero. E.g. phases of 10 and 14
        /// give 24.
        /// </summary>
        public int TotalMatchRemovableBlocks
        {
            get
            {
                int total = 0;

                if (phases != null)
                {
                    foreach (PlayMapPhase phase in phases)
                    {
                        total += phase != null ? phase.matchRemovableBlocks : 0;
                    }
                }
                
                return total;
            }
        }

        // 유니크월드 스테이지 상세 분류
        public StageDetailType stageDetailType;

		//보스스테이지
		public BossStageInfo bossStageInfo;

        public MoleStageInfo bonusStageInfo;

        // 스폰서 스테이지
        public CoinStageInfo coinStageInfo;

		/// <summary>
		/// Defaults to 3 when the map data leaves it unset.
		/// </summary>
		public int missionMonsterEnergy = 3;
	}

    public class PlayMapPhase
    {
        public int molePopup;
        public int pairs;
        public bool beginner;
        public bool npc;
        public int[] blocks;
        public int[][] map;

        //특정 단계부터 폭탄블럭 생성 유무
        public int blackBombTime;
        public int redBombTime;
        public int purpleBombTime;
        public int matchRemovableBlocks;

        // 보드 플레이시 실시간으로 계산되는 historyBoard의 pairs수를 따로 분리해서 관리하는 용도
        // 폭탄으로 인한 pairs계산을 하는 것이 꺼검해서 따로 보드가 있는 Phase별로 증가 시켜주는 값을 분리해서 관리함
        public int calculatedPairs;
    }
}
