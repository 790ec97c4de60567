/*
 * Every reading the program records or shows. The first twelve are the readings a screen item can
 * show; the rest name the same readings as the system page charts them.
 */
namespace StackedGraphics
{
    public enum DataRecordType
    {
        None,
        TemperatureCPU,
        TemperatureGPU,
        UsageRateCPU,
        UsageRateGPU,
        PowerCPU,
        FanSpeed,
        ColockCPU,
        ColockGPU,
        UsageRateRAM,
        NetworkUp,
        NetworkDown,
        TempCPU,
        ClockCPU,
        UsageCPU,
        TempGraph,
        ClockGraph,
        UsageGraph,
        AllRam,
        UploadNetwork,
        DownloadNetwork
    }
}
