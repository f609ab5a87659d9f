namespace LorneTra.GeneralScope.Messenger
{
    /// <summary>
    /// A message of type T; covariant, so MessageHandler&lt;in T&gt; can take it.
    /// </summary>
    public interface MessageEventArgs<out T>
    {
    }
}
