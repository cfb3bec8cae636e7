namespace Fentetia.Pcee.Common.Controls
{
    /// <summary>
    /// Enum to keep track of in which mode we are running the visualizer
    /// </summary>    
    public enum SpectrumVisualizerMode
    {
        /// <summary>
        /// Indicates the Compacted mode of the visualizer
        /// </summary> 
        Compacted = 0,
        /// <summary>
        /// Indicates the Normal mode of the visualizer
        /// </summary> 
        Normal,
    }
}
