// ReSharper disable once CheckNamespace
namespace DarkTonic.MasterAudio {
    /// <summary>
    /// Explicit values keep the order OFF, PAINTOVER, MASKED fixed wherever the numbers are stored.
    /// </summary>
    public enum LIGHTSHOWMASK {
        OFF = 0,
        PAINTOVER = 1,
        MASKED = 2
    }
}
