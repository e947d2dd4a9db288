// Stand-in for the instrument, a device that cannot be had here: one frame of the simulated mainframe,
// behind the bus interface of its control unit. A channel sent no :SENS:CURR:PROT / :SENS:VOLT:PROT has the
// stand-in's power-on compliance: 0.1 A when forcing voltage, 20 V when forcing current.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Agilent.B1500.Instrumentation.Bus.ServiceInterface;

namespace TracerTest.Stubs
{
  /// <summary>
  /// A simulated frame. It keeps per channel (slot; 0 for the frame itself) the last value of every header it
  /// knows, runs a channel's programmed sweep into the load resistor when the channel is triggered (with
  /// :SENS:SAMP:STAT ON also recording the channel's level against time during the step), and answers *OPC?,
  /// :SYST:ERR?, :SYST:LFR?, :FETC:ARR:VOLT|CURR? (@n) and :FETC:ARR:SAMP:VOLT|CURR? (@n). A header it does not
  /// know is queued as an error.
  /// </summary>
  public class Frame : IBus
  {
    private static readonly Regex Known = new Regex(
      @"^(:SOUR:(FUNC:(MODE|SHAP|TRIG:CONT)|(VOLT|CURR):(MODE|IMM|TRIG|STAR|STOP|POIN|RANG(:AUTO(:LLIM)?)?)|SWE:(STA|SPAC)"
      + @"|PULS:(DEL|WIDT)|WAIT:(STAT|AUTO|OFFS)|TOUT:STAT|DIG:(EXT\d+:FUNC|DATA))"
      + @"|:SENS:((VOLT|CURR):(PROT|RANG(:AUTO|:UPP)?|NPLC(:AUTO)?|APER)|WAIT:(STAT|AUTO|OFFS)|TOUT:STAT|SAMP:(STAT|DEL|TIM|POIN))"
      + @"|:(ARM|TRIG):(TRAN|ACQ):(SOUR|COUN|DEL|TIM)|:OUTP(:STAT|:FILT:LPAS:STAT)?|:FORM:DATA)$");

    private readonly Mainframe mainframe;
    private readonly Queue<object> replies = new Queue<object>();
    private readonly Queue<string> errors = new Queue<string>();
    private readonly HashSet<int> waiting = new HashSet<int>();
    private readonly Dictionary<int, double[][]> data = new Dictionary<int, double[][]>();
    private readonly Dictionary<int, double[][]> records = new Dictionary<int, double[][]>();

    internal Frame(Mainframe mainframe)
    {
      this.mainframe = mainframe;
    }

    /// <summary>Every line received, in order.</summary>
    public List<string> Lines { get; } = new List<string>();

    /// <summary>Per slot (0: the frame), the last value per header, suffix dropped (":ARM:TRAN:SOUR").</summary>
    private Dictionary<int, Dictionary<string, string>> Settings { get; } = new Dictionary<int, Dictionary<string, string>>();

    public string Setting(int slot, string header, string fallback = null)
    {
      return Settings.TryGetValue(slot, out var x) && x.TryGetValue(header, out var value) ? value : fallback;
    }

    public void WriteLine(string line)
    {
      lock (mainframe)
      {
        Lines.Add(line);
        Match m = Regex.Match(line, @"^(:?[A-Z*]+)(\d*)(\S*)\s*(.*)$");
        int slot = int.TryParse(m.Groups[2].Value, out int n) ? n : 0;
        string header = m.Groups[1].Value + m.Groups[3].Value, argument = m.Groups[4].Value.Trim();
        int[] list = Regex.Matches(argument.StartsWith("(@") ? argument : "", @"\d+").Select(x => int.Parse(x.Value)).ToArray();
        switch (header)
        {
          case "*OPC?":
            if (waiting.Count == 0) replies.Enqueue("1");
            break;
          case ":SYST:LFR?":
            replies.Enqueue(mainframe.LineFrequency.ToString(CultureInfo.InvariantCulture));
            break;
          case ":SYST:ERR?":
            replies.Enqueue(errors.Count > 0 ? errors.Dequeue() : "0,\"No error\"");
            break;
          case ":INIT":
            foreach (int x in list.Length > 0 ? list : Settings.Keys.Where(x => x > 0).ToArray()) Start(x);
            break;
          case ":ABOR":
            waiting.Clear();
            break;
          case ":FETC:ARR:VOLT?":
          case ":FETC:ARR:CURR?":
          case ":FETC:ARR:SAMP:VOLT?":
          case ":FETC:ARR:SAMP:CURR?":
            var source = header.Contains("SAMP") ? records : data;
            replies.Enqueue(Block(list.Length > 0 && source.TryGetValue(list[0], out var d) ? d[header.Contains("VOLT") ? 0 : 1] : new double[0]));
            break;
          default:
            if (!Known.IsMatch(header))
            {
              errors.Enqueue("-113,\"Undefined header\"");
              break;
            }
            bool low = Number(0, ":SOUR:DIG:DATA", 0) % 2 == 0;
            if (!Settings.ContainsKey(slot)) Settings[slot] = new Dictionary<string, string>();
            Settings[slot][header] = argument;
            // A rising pin 1 set to DIO drives the trigger line.
            if (header == ":SOUR:DIG:DATA" && low && Number(0, header, 0) % 2 == 1 && Setting(0, ":SOUR:DIG:EXT1:FUNC") == "DIO") mainframe.FireDioLine();
            break;
        }
      }
    }

    public string ReadLine(int timeoutMs)
    {
      return Read<string>(timeoutMs);
    }

    public byte[] ReadBlock(int timeoutMs)
    {
      return Read<byte[]>(timeoutMs);
    }

    public void Clear()
    {
      lock (mainframe) replies.Clear();
    }

    internal void ReceiveDioLine()
    {
      if (Setting(0, ":SOUR:DIG:EXT2:FUNC") != "TINP") return;
      foreach (int x in waiting) Run(x);
      waiting.Clear();
    }

    // Nothing queued cannot arrive later: the frame answers as it receives.
    private T Read<T>(int timeoutMs) where T : class
    {
      lock (mainframe)
      {
        if (replies.Count == 0 || !(replies.Peek() is T)) throw new Agilent.B1500.Instrumentation.Bus.ServiceInterface.TimeoutException("No reply within " + timeoutMs + " ms.");
        return (T)replies.Dequeue();
      }
    }

    private double Number(int slot, string header, double fallback)
    {
      return double.TryParse(Setting(slot, header), NumberStyles.Float, CultureInfo.InvariantCulture, out double x) ? x : fallback;
    }

    // A channel armed from the DIO pin 2 (EXT2) waits for the line; armed otherwise (AINT, TIM) it runs at once.
    private void Start(int slot)
    {
      if (Setting(slot, ":ARM:TRAN:SOUR") == "EXT2" || Setting(slot, ":ARM:ACQ:SOUR") == "EXT2") waiting.Add(slot);
      else Run(slot);
    }

    // One point per trigger, and the record of the level every :SENS:SAMP:TIM from :SENS:SAMP:DEL after the trigger.
    private void Run(int slot)
    {
      string node = Setting(slot, ":SOUR:FUNC:MODE", "VOLT") == "VOLT" ? ":SOUR:VOLT" : ":SOUR:CURR";
      int count = Math.Max(0, (int)Number(slot, ":TRIG:TRAN:COUN", 1));
      data[slot] = Load(slot, Enumerable.Range(0, count).Select(k => Level(slot, node, k)).ToArray());
      if (Setting(slot, ":SENS:SAMP:STAT") != "ON") return;
      double delay = Number(slot, ":SENS:SAMP:DEL", 0), interval = Number(slot, ":SENS:SAMP:TIM", 0);
      records[slot] = Load(slot, Enumerable.Range(0, Math.Max(0, (int)Number(slot, ":SENS:SAMP:POIN", 1))).Select(j => Waveform(slot, node, count, delay + j * interval)).ToArray());
    }

    // The forced levels into the load, the other quantity clipped at the protection: { voltages, currents }.
    private double[][] Load(int slot, double[] levels)
    {
      bool voltage = Setting(slot, ":SOUR:FUNC:MODE", "VOLT") == "VOLT";
      double r = mainframe.LoadResistance;
      double limit = Number(slot, voltage ? ":SENS:CURR:PROT" : ":SENS:VOLT:PROT", voltage ? 0.1 : 20);
      int count = levels.Length;
      double[][] vi = { new double[count], new double[count] };
      for (int k = 0; k < count; k++)
      {
        double level = levels[k];
        double other = voltage ? level / r : level * r;
        double clipped = Math.Max(-limit, Math.Min(limit, other));
        double forced = clipped == other ? level : voltage ? clipped * r : clipped / r;
        vi[0][k] = voltage ? forced : clipped;
        vi[1][k] = voltage ? clipped : forced;
      }
      return vi;
    }

    // The level t s after the trigger: point k holds for a period (:TRIG:TRAN:TIM) from k periods on; a pulse
    // (:SOUR:FUNC:SHAP PULS) is at the point's level from :SOUR:PULS:DEL for :SOUR:PULS:WIDT, else at its base (IMM),
    // as is every channel after its last point.
    private double Waveform(int slot, string node, int count, double t)
    {
      double period = Number(slot, ":TRIG:TRAN:TIM", 0), delay = Number(slot, ":SOUR:PULS:DEL", 0);
      int k = period > 0 ? (int)Math.Floor(t / period) : 0;
      double phase = t - k * period;
      bool peak = Setting(slot, ":SOUR:FUNC:SHAP", "DC") != "PULS" || (phase >= delay && phase < delay + Number(slot, ":SOUR:PULS:WIDT", 0));
      return k < count && peak ? Level(slot, node, k) : Number(slot, node + ":IMM", 0);
    }

    private double Level(int slot, string node, int k)
    {
      if (Setting(slot, node + ":MODE", "FIX") != "SWE") return Number(slot, node + ":TRIG", Number(slot, node + ":IMM", 0));
      int n = Math.Max(1, (int)Number(slot, node + ":POIN", 1));
      int j = k % (Setting(slot, ":SOUR:SWE:STA", "SING") == "DOUB" ? 2 * n : n);
      double start = Number(slot, node + ":STAR", 0), stop = Number(slot, node + ":STOP", 0);
      double t = n == 1 ? 0 : (j < n ? j : 2 * n - 1 - j) / (double)(n - 1);
      return Setting(slot, ":SOUR:SWE:SPAC", "LIN") == "LOG" ? start * Math.Pow(stop / start, t) : start + (stop - start) * t;
    }

    private static byte[] Block(double[] values)
    {
      byte[] body = new byte[8 * values.Length];
      for (int k = 0; k < values.Length; k++) BinaryPrimitives.WriteDoubleBigEndian(body.AsSpan(8 * k), values[k]);
      string length = body.Length.ToString(CultureInfo.InvariantCulture);
      return Encoding.ASCII.GetBytes("#" + length.Length + length).Concat(body).ToArray();
    }
  }
}
