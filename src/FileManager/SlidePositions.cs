using System;

namespace FileManager
{
    /// <summary>
    /// Slide positions on the stage, as stored in ContainerConfig.Position
    /// </summary>
    public enum SlidePositions
    {
        id_SlideDimpleUVCalibration
    }
}
