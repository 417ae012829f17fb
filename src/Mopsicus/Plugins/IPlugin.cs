using NiceJson;

/// <summary>
/// Interface for plugin
/// </summary>
namespace Mopsicus.Plugins {

    /// <summary>
    /// Base plugin
    /// </summary>
    public interface IPlugin {

        /// <summary>
        /// Plugin name
        /// </summary>
        string Name { get; }

        /// <summary>
        /// On data event
        /// </summary>
        /// <param name="data">Data JSON</param>
        void OnData(JsonObject data);

        /// <summary>
        /// On data event error
        /// </summary>
        /// <param name="data">Data JSON</param>
        void OnError(JsonObject data);
    }
}
