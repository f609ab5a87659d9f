/*
 * Declares a messenger that raises typed messages and registers or removes per-type handlers bound
 * to a target, which may run asynchronously.
 */
namespace LorneTra.GeneralScope.Messenger
{
    public interface IMessenger
    {
        void RaiseMessage<T>(MessageEventArgs<T> message);

        void RegisterListener<T>(object target, MessageHandler<T> handler, bool isAsync);

        void UnregisterListener<T>(MessageHandler<T> handler);
    }

    public delegate void MessageHandler<in T>(object sender, MessageEventArgs<T> args);
}
