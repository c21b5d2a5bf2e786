/// <summary>
/// Three subscription topics passed to ISubscriber.Subscribe, numbered 0 to 2.
/// </summary>
public enum SubscribeType {
    EQUIP_WORLD_PET,
    SELECT_SLOT,
    UPDATE_PET_LIST
}
