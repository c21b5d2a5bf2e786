/// <summary>
/// Receives a subscription of one SubscribeType, together with a string value.
/// </summary>
public interface ISubscriber {

    void Subscribe(SubscribeType type, string value);
}
