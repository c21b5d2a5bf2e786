/// <summary>
/// On timeout every block is cleared; the next phase is handed to ConworldController.
/// </summary>
public class IngameClearConditionConworld : IngameClearConditionBase
{
	protected override void TimeOut()
	{
		ClearAllBlocks();
	}
	protected override void ProceedNextPhase()
	{
		SingletonGameobject<ConworldController>.instance.NextPhase();
	}
}
