// ReSharper disable once CheckNamespace
namespace DarkTonic.MasterAudio {
	/// <summary>
	/// Callback for a delayed audio action that is passed one untyped parameter and returns a bool.
	/// </summary>
	public delegate bool DelayedHandler(object param);
}
