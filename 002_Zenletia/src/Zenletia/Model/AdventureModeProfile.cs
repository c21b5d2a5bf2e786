namespace Zenletia.Model
{
    /// <summary>
    /// アドベンチャーモードのプロファイル.
    /// </summary>
    public class AdventureModeProfile
    {
        /// <summary>
        /// Gets or sets the index of the active stage.
        /// </summary>
        /// <value>The index of the active stage.</value>
        public int activeStage { get; set; }

        /// <summary>
        /// 達成星数.
        /// </summary>
        public int star { get; set; }
    }
}
