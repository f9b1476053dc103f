namespace ESAnywhere.Core.Device
{
    /// <summary>
    /// The device the app runs on, as the platform describes it.
    /// </summary>
    public interface IDevice
    {
        IDisplay Display { get; }

        string Name { get; }
    }

    /// <summary>
    /// The screen: its size in pixels and the pixels per layout unit.
    /// </summary>
    public interface IDisplay
    {
        int Width { get; }

        int Height { get; }

        double Scale { get; }
    }

    /// <summary>
    /// The screen's width (OriginX) and height (OriginY) in the units the pages lay out with.
    /// </summary>
    public class DeviceSpecificProperties
    {
        public DeviceSpecificProperties(IDisplay display)
        {
            OriginX = display.Width / display.Scale;
            OriginY = display.Height / display.Scale;
        }

        public double OriginX { get; }

        public double OriginY { get; }
    }
}
