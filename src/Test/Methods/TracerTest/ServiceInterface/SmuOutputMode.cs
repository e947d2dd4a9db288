namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// What a channel forces and how: the sweep modes, the bias modes and the measurement variants.
  /// </summary>
  public enum SmuOutputMode
  {
    Voltage,
    Current,
    VPulse,
    IPulse,
    VoltageStepping,
    CurrentStepping,
    VoltagePulsing,
    CurrentPulsing,
    CompliantVoltage,
    CompliantCurrent,
    VoltageMonitorCurrent,
    CurrentMonitorVoltage
  }
}
