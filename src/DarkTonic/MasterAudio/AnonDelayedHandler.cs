// ReSharper disable once CheckNamespace
namespace DarkTonic.MasterAudio {
    /// <summary>
    /// Callback for a delayed audio action that takes no argument and returns nothing.
    /// </summary>
    public delegate void AnonDelayedHandler();
}
