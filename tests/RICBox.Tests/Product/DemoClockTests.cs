/*
 * The tests drive a product plug-in whose driver is a Python package, through DemoClock, which
 * hands out the plug-in, its product view model, the device and the data fields by name. A value
 * set on one field travels to dependent fields, virtual memory, register diffs and violations.
 * ConnectToNewChip reaches the chip through the Emulator adapter. Events pass through the
 * aggregator at DemoClock.Events, where Subscriber records the last message of a type. Each test
 * disposes its DemoClock, since Dispose empties the product and the plug-in manager.
 */
using System.Numerics;
using System.Xml.Linq;
using JaldeVia.Core.Events;
using JaldeVia.Core.IO;
using JaldeVia.Core.Logging;
using JaldeVia.Core.Plugins;
using JaldeVia.Core.Python;
using NLog;
using NLog.Targets;
using Python.Runtime;
using RICBox.Core;
using RICBox.Core.Events;
using RICBox.Core.ViewModels;
using Xunit;

namespace RICBox.Tests.Product;

/// <summary>
/// The RICBox.Core jobs on the stand-in product, reached as the program reaches them: through the plug-in's product
/// view model (IPlugin.Get) and the device it hands out.
/// </summary>
[Collection("Python")]
public class DemoClockTests
{
    [Fact]
    public void Plugin_IsDiscoveredStartedInTheVenvAndStopped()
    {
        var clock = new DemoClock();

        Assert.True(clock.Info.IsProductPlugin);
        Assert.Equal("democlock", clock.Info.Manifest.PythonPackage);
        // The plug-in's Python environment is the one named by the RICBOX_PYENV variable, and the
        // package is installed there at version 1.1.0.
        Assert.Equal(System.Environment.GetEnvironmentVariable(RICBoxPython.RICBOX_PYENV), clock.Config.PyenvPath);
        Assert.True(((PyEnvironment)PyEnvironment.Current!).IsPackageInstalled("democlock", new Version(1, 1, 0)));
        Assert.Equal(11, clock.Product.DataFields.Count);
        Assert.Equal("democlock 1.1.0", ((DriverInfo)clock.Plugin.Get("DriverInfo")!).DriverVersion);
        // Plugin.Get answers by key with objects of different types, so each answer is cast to or
        // checked against the type its key yields.
        var overview = Assert.IsAssignableFrom<IList<OverviewItemVM>>(clock.Plugin.Get("ProductOverview"));
        Assert.Contains(overview, o => o.Category == "Output" && o.Items.Any(i => i.Name == "Frequency" && i.Value == "25 MHz"));
        Assert.Contains("Total: 2.45 mW", (string)clock.Plugin.Get("ProductPowerEstimateReport")!);
        Assert.StartsWith("https://", Assert.IsAssignableFrom<IDictionary<string, string>>(clock.Plugin.Get("ProductReference"))["DC100 datasheet"]);
        Assert.Contains("XtraSerializer", (string)clock.Plugin.Get("DiagramXml")!);

        // The Overview and Power tabs ask again on each refresh and get the current values.
        clock.Product.DataFieldMap["mode"].Value = "Low power";
        // Trace: with mode "Low power" and 20 MHz, the Output group lists the new values and the
        // power estimate falls from 2.45 mW to 1.70 mW.
        clock.Product.DataFieldMap["output_frequency"].Value = "20 MHz";
        overview = (IList<OverviewItemVM>)clock.Plugin.Get("ProductOverview")!;
        Assert.Equal(["Enabled: True", "Mode: Low power", "Frequency: 20 MHz"], overview.Single(o => o.Category == "Output").Items.Select(i => $"{i.Name}: {i.Value}"));
        Assert.Contains("Total: 1.70 mW", (string)clock.Plugin.Get("ProductPowerEstimateReport")!);

        clock.Dispose();

        // Disposing clears the product's data fields and the manager's plug-ins.
        Assert.Empty(clock.Product.DataFields);
        Assert.Empty(clock.Manager.Plugins);
    }

    [Fact]
    public void CreateProduct_OfAnUnknownPart_FailsWithThePythonTraceback()
    {
        var ex = Assert.Throws<PluginLoadException>(() => new DemoClock("DC999"));

        // The Python error is the innermost exception under PluginLoadException, and its traceback
        // names create_product.
        var python = Assert.IsType<PythonException>(ex.GetBaseException());
        Assert.Contains("no part DC999", python.Message);
        Assert.Contains("create_product", python.GetPythonStackTrace());
    }

    [Fact]
    public void Connect_WithoutAnAttachedDevice_IsFalse_ThroughTheEmulator_AndAgainWithTheSameSettings()
    {
        using var clock = new DemoClock();
        // Messages is reached through the type and shared between instances, so earlier messages
        // are cleared first.
        DemoClock.Messages.Clear();

        Assert.False(clock.Product.Connect());
        Assert.Equal(["No devices found."], DemoClock.Messages);

        // The driver's log records reach NLog's Python logger with their level.
        var log = new MemoryTarget { Layout = "${level} ${message}" };
        // Only the Python logger is routed to the memory target, and the configuration is reset in
        // finally because NLog's configuration is global.
        LogManager.Setup().LoadConfiguration(c => c.ForLogger(Configure.PythonLoggerName).WriteTo(log));
        try
        {
            Assert.True(clock.ConnectToNewChip());
        }
        finally
        {
            LogManager.Configuration = null;
        }
        // The driver's record arrives with its level, "Info" here.
        Assert.Contains(log.Logs, l => l.StartsWith("Info connected to DC100 at 0x"));
        clock.Product.Disconnect();
        Assert.False(clock.Product.IsConnected);
        // After Disconnect, Connect without arguments succeeds again with the settings of the last
        // connection.
        Assert.True(clock.Product.Connect());
    }

    [Fact]
    public void Probe_FindsTheConnectedChip_AndConnectsToIt()
    {
        using var clock = new DemoClock();
        clock.ConnectToNewChip();
        clock.Product.Disconnect();

        // Probe lists every attached device; MaxBy on the address picks one when several I2C
        // devices answer.
        var found = clock.Product.Probe().OfType<AttachedI2cDevice>().MaxBy(d => d.Address)!;

        Assert.Equal(("Emulator", Protocol.I2C, "DC100"), (found.AdapterName, found.Protocol, found.Product));
        Assert.True(clock.Product.Connect(found));
        clock.Product.Disconnect();
        Assert.True(clock.Product.ConnectWithCustomConnectionSettings());
    }

    [Fact]
    public void ChangedField_GivesDiffs_WriteAllClearsThem_ReadAllTakesTheDevice()
    {
        using var clock = new DemoClock();
        clock.ConnectToNewChip();
        Assert.Empty(clock.Product.GetCurrentDiffs());

        // Trace: the device still holds the divider's reset value 4, so setting 16 gives one Diff
        // at register offset 1 with 16 in virtual memory and 4 on the device, a BitSetDiff for the
        // field, and HasDiff on it.
        clock["divider"].SetAndLock(new BigInteger(16));

        // GetCurrentDiffs may hold other entries, so only those of type Diff are considered.
        var diff = Assert.IsType<Diff>(Assert.Single(clock.Product.GetCurrentDiffs(), d => d is Diff));
        Assert.Equal((1, 16, 4), (diff.Offset, diff.VmValue[0], diff.DutValue[0]));
        Assert.Contains(new BitSetDiff("divider", 16, 4), clock.Device.Diffs.GetDiffs());
        Assert.True(((IBitSetLiveVM)clock.Product.DataFieldMap["divider"]).HasDiff);

        // WriteAll copies virtual memory to the device, after which no diffs remain and the
        // device's diff tracker reports Synchronized.
        clock.Product.WriteAll();
        Assert.Empty(clock.Product.GetCurrentDiffs());
        Assert.True(clock.Device.Diffs.Synchronized);

        // Export write all: the same writes (register offset, then values), as text or, for AARDVARK, as XML.
        using var dir = new TemporaryDirectory();
        Assert.True(clock.Product.CanExportWriteAll);
        clock.Product.ExportWriteAll(Path.Combine(dir.Directory, "writeall.txt"));
        // Each line's first two fields are cut off, keeping the offset and data bytes: offset 0
        // holds 3, offset 1 the divider 0x10 = 16, and offset 3 the two trim bytes of 0x800, low
        // byte first.
        Assert.Equal(["00 03", "01 10", "03 00 08"], File.ReadAllLines(Path.Combine(dir.Directory, "writeall.txt")).Select(l => l.Split(" ", 3)[2]));
        // Changing export_writeall_format switches the export to XML with one i2c_write element
        // per write.
        clock.Product.DataFieldMap["export_writeall_format"].Value = "AARDVARK";
        clock.Product.ExportWriteAll(Path.Combine(dir.Directory, "writeall.xml"));
        Assert.Equal(["00 03", "01 10", "03 00 08"], XDocument.Load(Path.Combine(dir.Directory, "writeall.xml")).Root!.Elements("i2c_write").Select(e => e.Value));

        clock.Device.VirtualMemory.WriteAtOffset(1, [5]);
        // ReadAll takes the device's values back: the 5 written only to virtual memory is replaced
        // by the 16 the device got from WriteAll, and pll_status reads "Locked".
        clock.Product.ReadAll();
        Assert.Equal(new BigInteger(16), clock["divider"].ValueAsType);
        Assert.Equal("Locked", clock["pll_status"].Value);
    }

    [Fact]
    public void SaveAndLoadSettings_RoundTrip_AndTheHeaderOpens()
    {
        using var dir = new TemporaryDirectory();
        var file = Path.Combine(dir.Directory, "clock.rbs");
        using var clock = new DemoClock();
        clock.ConnectToNewChip();
        clock["trim"].SetAndLock(new BigInteger(0x900));
        // Setting trim to 0x900 makes the product dirty, and saving clears that.
        Assert.True(clock.Product.IsDirty);

        clock.Product.SaveSettings(file);

        Assert.False(clock.Product.IsDirty);
        Assert.True(clock.Product.CanCreateAddendum);
        clock.Product.CreateAddendum(Path.Combine(dir.Directory, "addendum.txt"));
        var addendum = File.ReadAllLines(Path.Combine(dir.Directory, "addendum.txt"));
        // The addendum gives trim in decimal (0x900 = 2304) and as a register line in hex at
        // offset 0x03.
        Assert.Equal(("DemoClock DC100 rev A addendum", true, true), (addendum[0], addendum.Contains("Trim: 2304"), addendum.Contains("TRIM (0x03) = 0x900")));
        var header = SettingsFile.Open(file).Header;
        // The header's version is the package version seen in the first test.
        Assert.Equal(("DemoClock", "DC100", "A", new Version(1, 1, 0)), (header.ProductFamily, header.PartNumber, header.HardwareRevision, header.Version));

        using var other = new DemoClock();
        // The subscriber is created before LoadSettings so that it records the ConfigChanged
        // published while loading.
        var configChanged = new Subscriber<ConfigChanged>();
        other.Product.LoadSettings(file);
        Assert.Equal(new BigInteger(0x900), other["trim"].ValueAsType);
        Assert.NotNull(configChanged.Received);
        Assert.True(other.Product.Connect());
    }

    [Fact]
    public void Product_StaysDirty_WhenOneFieldTurnsCleanAndAnotherIsDirty()
    {
        using var clock = new DemoClock();
        clock["trim"].SetAndLock(new BigInteger(0x900));
        clock["divider"].SetAndLock(new BigInteger(16));

        // divider is set back to its reset value 4, but trim is still changed, so the product
        // stays dirty.
        clock["divider"].SetAndLock(new BigInteger(4));

        Assert.True(clock.Product.IsDirty);
    }

    [Fact]
    public void DataField_SetsLocksAndUnlocks_WithOptionsAndTypedValues()
    {
        using var clock = new DemoClock();
        var mode = clock["mode"];
        var lockChanges = 0;
        mode.LockChanged += (_, _) => lockChanges++;

        Assert.Equal(["Off", "Normal", "Low power", "Bypass"], mode.Options.Select(o => o.Display));
        // Setting Value to an option's display text picks that option: "Bypass" is the fourth, so
        // ValueAsType is 3, and the field becomes locked.
        clock.Product.DataFieldMap["mode"].Value = "Bypass";
        Assert.Equal((new BigInteger(3), "Bypass", true), ((BigInteger)mode.ValueAsType!, mode.ValueAsTypeDisplay, mode.IsLocked));
        mode.Unlock();
        // Setting the value locked the field and Unlock unlocked it, so LockChanged fired twice.
        Assert.Equal((false, 2), (mode.IsLocked, lockChanges));

        var frequency = clock["output_frequency"];
        Assert.Equal((DataFieldValueType.Frequency, "1 MHz", "50 MHz"), (frequency.DataType, frequency.MinValueDisplay, frequency.MaxValueDisplay));
        frequency.SetAndLock("20 MHz");
        // Setting 20 MHz changes divider from 4 to 5; together with the 25 MHz shown for divider 4
        // in the first test, both pairs multiply to 100 MHz.
        Assert.Equal(("20 MHz", new BigInteger(5), true), (frequency.Value, (BigInteger)clock["divider"].ValueAsType!, frequency.IsDirty));
        Assert.Equal(true, clock["output_enabled"].ValueAsType);

        // pll_status is read-only, and the driver's refusal arrives as a PythonException.
        Assert.Contains("read-only", Assert.Throws<PythonException>(() => clock["pll_status"].SetAndLock("Locked")).Message);
    }

    [Fact]
    public void BitSet_HasItsRegisterPlace_AndIsActiveGoesBothWays()
    {
        using var clock = new DemoClock();
        var divider = (IBitSetLive)clock["divider"];
        var changes = 0;
        divider.IsActiveChanged += (_, _) => changes++;

        // divider occupies bits 7:0 of the one-byte register DIV at offset 1, with reset value 4
        // and bit offset 0.
        Assert.Equal((new BigInteger(4), "DIV[7:0]", 0, "DIV", 1, 1), (divider.Reset, divider.Location, divider.Offset, divider.RegisterCanonicalName, divider.RegisterOffset, divider.RegisterLength));
        clock["mode"].SetAndLock("Bypass");
        // Mode Bypass makes divider inactive and raises IsActiveChanged; setting IsActive back to
        // true raises it again.
        Assert.Equal((false, 1), (divider.IsActive, changes));
        divider.IsActive = true;
        Assert.Equal((true, 2), (divider.IsActive, changes));
    }

    [Fact]
    public void RegisterMap_MatchesFindsAndJoinsRegisterValues()
    {
        using var clock = new DemoClock();
        var map = clock.Device.RegisterMap;

        // Match ignores case and searches register and field names, giving the register DIV and
        // the field divider.
        Assert.Equal(["DIV", "divider"], map.Match("div"));
        // Offset 4 finds trim because TRIM spans offsets 3 and 4 (Length 2, Size 16 bits); offset
        // 9 matches nothing.
        Assert.Equal(["trim"], map.FindAtOffset(4));
        Assert.Empty(map.FindAtOffset(9));
        Assert.Null(map.FindRegister("nope"));
        using var trim = map.FindRegister("TRIM")!;
        Assert.Equal((3, 2, 16), (trim.Offset, trim.Length, trim.Size));
        // Register values are joined low byte first, so [0x34, 0x12] gives 0x1234.
        Assert.Equal(new BigInteger(0x1234), trim.ValueFromRegisterValues([0x34, 0x12]));
        Assert.Equal(["trim"], clock.Product.GetBitSetsAtRegisterMapOffset(3).Select(f => f.CanonicalName));
    }

    [Fact]
    public void Programmer_ReadsAndWritesTheDevice_AndCopiesToVirtualMemory()
    {
        using var clock = new DemoClock();
        clock.ConnectToNewChip();
        var programmer = clock.Device.Programmer;

        programmer.Write(0x123, "TRIM");
        Assert.Equal([new BigInteger(0x23), new BigInteger(0x01)], programmer.Read(3, 2));
        // Write changes only the device: Read(3, 2) returns 0x23 and 0x01, low byte first, while
        // the field keeps 0x800 until ReadRegisterAndCopyToVirtual copies the register into
        // virtual memory.
        Assert.Equal(new BigInteger(0x800), clock["trim"].ValueAsType);
        Assert.Equal(new BigInteger(0x123), programmer.ReadRegisterAndCopyToVirtual("TRIM"));
        Assert.Equal(new BigInteger(0x123), clock["trim"].ValueAsType);

        clock.Device.VirtualMemory.WriteAtOffset(1, [7]);
        clock.Product.WriteRegister(1);
        // The 7 pushed by WriteRegister is then overwritten on the device by 9 at offset 1, which
        // both reads return.
        programmer.Write(9, 1);
        Assert.Equal(new BigInteger(9), clock.Product.ReadRegister(1));
        Assert.Equal([new BigInteger(9)], programmer.ReadOffsetAndCopyToVirtual(1, 1));
    }

    [Fact]
    public void VirtualMemory_ReadsWrites_AndRaisesChanged()
    {
        using var clock = new DemoClock();
        var memory = clock.Device.VirtualMemory;
        var published = new Subscriber<VirtualMemoryChanged>();

        memory.WriteAtOffset(1, [8]);

        // Trace: writing 8 at offset 1 publishes one VirtualMemoryChanged with that offset and
        // data. Read(5) then returns all five registers: 1 | 1 << 1 = 3 at offset 0, the new 8 at
        // offset 1, 0 at offset 2, and trim 0x800 as 0 and 8. The divider field follows memory to
        // 8.
        Assert.Equal(1, published.Received!.Offset);
        Assert.Equal([8ul], published.Received.Data);
        Assert.Equal(new ulong[] { 1 | 1 << 1, 8, 0, 0, 8 }, memory.Read(5));
        Assert.Equal((5, 0), (memory.GetRegisterCount(), memory.GetRegisterOffset()));
        Assert.Equal(new BigInteger(8), clock["divider"].ValueAsType);
    }

    [Fact]
    public void Violations_FollowOutOfRangeValues()
    {
        using var clock = new DemoClock();

        clock["divider"].SetAndLock(new BigInteger(0));

        // Divider 0 puts a violation on divider and on output_frequency; the names are sorted
        // because their order is not asserted, and divider 4 clears both.
        Assert.Equal(["divider", "output_frequency"], clock.Product.Violations.Select(v => v.DataField.CanonicalName).Order());
        var violation = Assert.Single(clock["output_frequency"].Violations);
        Assert.Equal((ViolationType.Critical, false), (violation.Type, violation.IsWarning));
        Assert.True(clock.Product.DataFieldMap["divider"].HasViolations);

        clock["divider"].SetAndLock(new BigInteger(4));
        Assert.Empty(clock.Product.Violations);
    }

    [Fact]
    public void ViolationCollectorVM_ShowsTheViolationsItsCollectorAlreadyHolds()
    {
        using var clock = new DemoClock();
        clock["divider"].SetAndLock(new BigInteger(0));

        // The view model is created after the violations exist, still lists them, and then follows
        // the collector as they clear.
        var violations = new ViolationCollectorVM(clock.Device.Violations, clock.Product.DataFieldMap);

        Assert.Equal(["divider", "output_frequency"], violations.Violations.Select(v => v.DataField.CanonicalName).Order());
        clock["divider"].SetAndLock(new BigInteger(4));
        Assert.Empty(violations.Violations);
        violations.Cleanup();
    }

    [Fact]
    public void StatusMonitor_PollsItsFieldsFromTheDevice()
    {
        using var clock = new DemoClock();
        clock.ConnectToNewChip();
        var monitor = clock.Product.StatusMonitor;
        StatusFrame? frame = null;
        monitor.NewFrame += (_, f) => frame = f;

        // The monitor starts with pll_locked; AddField appends divider, and PollNow reads both
        // from the device and raises NewFrame with name and value text under the key "".
        monitor.AddField("divider");
        monitor.PollNow();

        Assert.Equal(["pll_locked", "divider"], monitor.Fields);
        Assert.Equal(new[] { ("pll_locked", "1"), ("divider", "4") }, frame!.Frames[""]);
        monitor.RemoveField("divider");
        Assert.Equal(["pll_locked"], monitor.Fields);
    }

    [Fact]
    public void StatusMonitor_Stops_AfterAFailedPoll()
    {
        using var clock = new DemoClock();
        var monitor = clock.Product.StatusMonitor;
        var log = new MemoryTarget { Layout = "${message}" };
        LogManager.Setup().LoadConfiguration(c => c.ForLogger(typeof(StatusMonitor).FullName).WriteTo(log));
        try
        {
            // Not connected: the first poll fails and polling ends.
            monitor.Start(1);
            // SpinUntil waits up to 5 s for the failure record from the polling.
            Assert.True(SpinWait.SpinUntil(() => log.Logs.Count > 0, 5000));
        }
        finally
        {
            LogManager.Configuration = null;
        }

        monitor.Stop();
        Assert.False(monitor.IsRunning);
    }

    [Fact]
    public void Configs_AreCreatedNamedAndDeleted()
    {
        using var clock = new DemoClock();
        var configs = clock.Product.Configs;

        var config = configs.CreateConfig();
        config.Name = "Fast";

        // CreateConfig adds a second config without making it current, so "Config 1" stays
        // current.
        Assert.Equal((2, "Fast", "Config 1"), (configs.Count, config.Name, configs.Current.Name));

        // Set current goes through the current_config field (the cards follow its ValueAsType); each config keeps its own values.
        var currentConfig = clock.Product.DataFieldMap["current_config"];
        var changes = new List<string?>();
        currentConfig.PropertyChanged += (_, e) => changes.Add(e.PropertyName);
        // A config's id selects it through current_config; "1" is the id of "Config 1", and
        // switching raises PropertyChanged for ValueAsType.
        currentConfig.SetAndLock(config.Id);
        Assert.Equal(("Fast", config.Id), (configs.Current.Name, currentConfig.ValueAsType.ToString()));
        Assert.Contains(nameof(IDataFieldLiveVM.ValueAsType), changes);
        clock["divider"].SetAndLock(new BigInteger(10));
        currentConfig.SetAndLock("1");
        Assert.Equal(("Config 1", new BigInteger(4)), (configs.Current.Name, clock["divider"].ValueAsType));
        currentConfig.SetAndLock(config.Id);
        // Trace: divider is set to 10 in Fast, Config 1 still shows its 4, and switching back to
        // Fast restores 10.
        Assert.Equal(new BigInteger(10), clock["divider"].ValueAsType);

        currentConfig.SetAndLock("1");
        // Config 1 is made current again before Fast is deleted; DeleteConfig returns false for an
        // unknown id.
        Assert.True(configs.DeleteConfig(config.Id));
        Assert.False(configs.DeleteConfig("nope"));
        Assert.Equal(["Config 1"], configs.Select(c => c.Name));
        Assert.Equal("Config 1", configs.Current.Name);
    }

    [Fact]
    public void ConfigurationView_IsATreeOfGroupsAndSubgroups()
    {
        using var clock = new DemoClock();

        var view = clock.Product.CurrentConfigurationView!;

        Assert.Equal(["Output", "Status"], view.Groups.Select(g => g.Name));
        // Output lists its own fields in order plus one subgroup, "Clock divider", which holds
        // divider and trim; Status follows as the second group.
        Assert.Equal(["output_enabled", "mode", "output_frequency"], view.Groups[0].DataFields);
        var subGroup = Assert.Single(view.Groups[0].SubGroups);
        Assert.Equal("Clock divider", subGroup.Name);
        Assert.Equal(["divider", "trim"], subGroup.DataFields);
    }

    [Fact]
    public void UiMediator_RequestsAnswersStateAndInvokesFunctions()
    {
        using var clock = new DemoClock();
        var requests = new Subscriber<UiMediatorRequest>();
        UiState? state = null;

        clock["output_enable"].SetAndLock(new BigInteger(0));
        DemoClock.Events.Publish(new UiStateRequest { Name = "output_frequency", Callback = s => state = s });

        // With output_enable at 0, a state request for output_frequency publishes a Disable
        // request for it, and the callback gets IsEnabled false.
        Assert.Equal((UiMediator.RequestKind.Disable, "output_frequency"), (requests.Received!.Kind, requests.Received.Name));
        Assert.Equal(false, state!.IsEnabled);

        DemoClock.Events.Publish(new UiInvokeFunctionRequest { Name = "restore_defaults" });
        // restore_defaults may finish after Publish returns, so the test waits up to 5 s for
        // output_enable to be 1 again.
        Assert.True(SpinWait.SpinUntil(() => clock["output_enable"].ValueAsType is BigInteger { IsOne: true }, 5000));
    }

    [Fact]
    public void Cli_MatchesReadsAndWritesFields()
    {
        using var clock = new DemoClock();
        var cli = clock.Product.CliInterpreter;

        var table = cli.Interpret("match div").Split('\n');
        Assert.Equal(["NAME", "divider"], new[] { table[0], table[2] }.Select(l => l.Split(' ')[0]));
        Assert.Equal("", cli.Interpret("match div --locked"));
        // "write mode 2" picks option 2 and answers with its display text; mode is then locked, so
        // "match --locked" later returns a table.
        Assert.Equal("Low power", cli.Interpret("write mode 2"));
        Assert.Equal("Low power", cli.Interpret("read mode"));
        Assert.StartsWith("NAME", cli.Interpret("match --locked"));
        // An unknown field gives text starting with "error", not an exception.
        Assert.StartsWith("error", cli.Interpret("read nope"));
    }

    /// <summary>Takes the last message of a type that the event aggregator delivers.</summary>
    private class Subscriber<T> : IHandleEvent<T>
    {
        /// <summary>
        /// Subscribes itself when constructed; each test reads Received after the action, which
        /// keeps the subscriber referenced while the message is published.
        /// </summary>
        public Subscriber() => DemoClock.Events.Subscribe(this);

        public T? Received { get; private set; }

        public void Handle(T message) => Received = message;
    }
}
