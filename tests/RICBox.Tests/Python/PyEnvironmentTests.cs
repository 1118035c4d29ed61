/*
 * Exercises the shared Python environment supplied by the fixture: running code in its default
 * scope, creating and switching virtual environments, installing wheels and plugin tarballs,
 * carrying Python errors into .NET, converting BigInteger values, and delivering Python events to
 * .NET handlers. Every test works on the one process-wide environment (the same object as
 * PyEnvironment.Current), so state set by one call stays visible to later calls and later tests. A
 * test that switches to another venv has to switch back to the fixture's venv afterwards.
 */
using System.Numerics;
using System.Runtime.InteropServices;
using JaldeVia.Core.IO;
using JaldeVia.Core.Python;
using Python.Runtime;
using Xunit;

namespace RICBox.Tests.Python;

/// <summary>
/// The collection name groups these tests with the others that share PythonFixture, so they share
/// one interpreter and do not run in parallel with each other.
/// </summary>
[Collection("Python")]
public class PyEnvironmentTests(PythonFixture python)
{
    private PyEnvironment Env => python.Env;

    [Fact]
    public void InitializedInTheVenv_RunsCodeInTheDefaultScope()
    {
        Assert.Same(Env, PyEnvironment.Current);
        // sys.prefix equal to the fixture's venv path shows that the interpreter was started
        // inside that venv.
        Assert.Equal(python.PyenvPath, Env.Invoke(s => s!.Eval<string>("__import__('sys').prefix")));

        // A global set by Exec in one Invoke is read back by Eval in a later Invoke, so the
        // default scope keeps its variables between calls.
        Env.Invoke(s => s!.Exec("answer = 6 * 7"));
        Assert.Equal(42, Env.Invoke(s => s!.Eval<int>("answer")));
    }

    [Fact]
    public void CreateRICBoxVirtualEnvironment_MakesTheVenvPluginManagerNamesAndRunsInIt()
    {
        using var dir = new TemporaryDirectory();
        // The new temporary directory is empty, and initializing a virtual environment from it is
        // expected to throw InvalidOperationException.
        Assert.Throws<InvalidOperationException>(() => Env.InitializeVirtualEnvironment(dir.Directory));
        try
        {
            Env.VirtualEnvironmentsPath = dir.Directory;
            Env.CreateRICBoxVirtualEnvironment("Test");

            // The expected venv keeps the file name of the default pyenv path for "Test" on this
            // architecture, but lives under the temporary VirtualEnvironmentsPath.
            var venv = Path.Combine(dir.Directory, Path.GetFileName(RICBoxPython.GetDefaultPyenvPath("Test", RuntimeInformation.ProcessArchitecture)));
            Assert.Equal(venv, Env.Invoke(s => s!.Eval<string>("__import__('sys').prefix")));
            Assert.True(Env.IsPackageInstalled("pip", new Version(21, 2, 4)));
        }
        finally
        {
            // Runs in finally so that later tests find the fixture's venv again, even when an
            // assertion above fails.
            Env.InitializeRICBoxDevelopmentEnvironment(python.PyenvPath);
        }
    }

    [Fact]
    public void InstallWheel_InstallsThePackage()
    {
        using var dir = new TemporaryDirectory();
        // A random patch number gives each run a version that has not been installed before, so
        // the assertions see this install and not an earlier one.
        var build = Random.Shared.Next(1, 1_000_000);
        var wheel = PythonFixture.BuildWheel(dir.Directory, "ricbox_test_wheel", $"1.0.{build}", $"BUILD = {build}\n");

        Env.InstallWheel(wheel);

        // Version 1.0.build is reported as installed and 1.0.(build+1) is not, for example 1.0.517
        // but not 1.0.518.
        Assert.True(Env.IsPackageInstalled("ricbox_test_wheel", new Version(1, 0, build)));
        Assert.False(Env.IsPackageInstalled("ricbox_test_wheel", new Version(1, 0, build + 1)));
        // invalidate_caches() returns None, so the `or` goes on to import the module; clearing the
        // import caches first lets the import find the package that was just installed.
        Assert.Equal(build, Env.Invoke(s => s!.Eval<int>("__import__('importlib').invalidate_caches() or __import__('ricbox_test_wheel').BUILD")));
    }

    [Fact]
    public void InstallRICBoxPlugin_InstallsTheWheelFromThePluginTarball()
    {
        using var dir = new TemporaryDirectory();
        using var build = new TemporaryDirectory();
        var version = $"1.0.{Random.Shared.Next(1, 1_000_000)}";
        var wheel = PythonFixture.BuildWheel(build.Directory, "ricbox_test_plugin", version, "");
        // The tarball is named id-version-platform.tar.gz and holds only the wheel;
        // InstallRICBoxPlugin gets just the folder and the id.
        PythonFixture.BuildTarGz(Path.Combine(dir.Directory, $"ricbox_test_plugin-{version}-{(global::JaldeVia.Core.Util.Runtime.PythonPlatformString)}.tar.gz"), wheel);

        Env.InstallRICBoxPlugin(dir.Directory, "ricbox_test_plugin");

        Assert.True(Env.IsPackageInstalled("ricbox_test_plugin", new Version(version)));
    }

    [Fact]
    public void PythonError_ReachesDotNetWithItsTraceback()
    {
        // The script defines fail() and calls it, so the traceback has a frame "in fail" that the
        // assertion can find.
        var ex = Assert.Throws<PythonException>(() => Env.Invoke(s => s!.Exec("def fail():\n    raise ValueError('boom')\nfail()")));

        Assert.Contains("boom", ex.Message);
        Assert.Contains("in fail", ex.GetPythonStackTrace());
    }

    [Fact]
    public void BigIntegerCodec_ConvertsBothWays()
    {
        // The values sit on both sides of the one-byte signed limits (127/128 and -128/-129) and
        // well past 64 bits (2^100), which covers sign handling and multi-byte encoding.
        BigInteger[] values = [0, 1, -1, 127, 128, -128, -129, BigInteger.Pow(2, 100), -BigInteger.Pow(2, 100) - 1];
        // Builds a Python list literal such as "[0, 1, -1, 127, ...]"; str() of the list in Python
        // must give exactly the same text.
        var text = "[" + string.Join(", ", values) + "]";

        var (encoded, decoded) = Env.Invoke(s =>
        {
            s!.Set("values", values);
            // str(values) checks .NET to Python conversion, and evaluating the literal to
            // BigInteger[] checks Python to .NET.
            return (s.Eval<string>("str(values)"), s.Eval<BigInteger[]>(text));
        });

        Assert.Equal(text, encoded);
        Assert.Equal(values, decoded);
        foreach (var value in values)
            Assert.Equal(value, Env.Invoke(s => s!.Eval<BigInteger>(value.ToString())));
    }

    [Fact]
    public void PythonEvent_DeliversEventsUntilDisposed()
    {
        // The Python Event copies .NET's += and -= through __iadd__ and __isub__, and calling it
        // runs every registered handler with the given arguments.
        const string code = """
            class Event:
                def __init__(self): self.handlers = []
                def __iadd__(self, h): self.handlers.append(h); return self
                def __isub__(self, h): self.handlers.remove(h); return self
                def __call__(self, *args): [h(*args) for h in self.handlers]
            class Source:
                def __init__(self): self.changed = Event()
            """;
        var source = new EventSource(Env.Invoke(s => { s!.Exec(code); return s.Eval("Source()"); })!);
        // Fire calls the Python "changed" event with a .NET string turned into a Python object,
        // inside source.Invoke.
        void Fire(string value) => source.Invoke(() => source.PythonObject!.GetAttr("changed").Invoke(value.ToPython()));

        // The subscription lasts only for the using block; the lambda picks OnChanged on the
        // wrapper as the target, and "changed" is the Python attribute to subscribe to.
        using (new PythonEvent<EventSource>(source, x => x.OnChanged(null!), "changed"))
            Fire("first");
        // Fired after the subscription was disposed, so this value must not reach Received.
        Fire("second");

        Assert.Equal(["first"], source.Received);
    }

    /// <summary>
    /// Wraps a Python object and records each value that OnChanged receives, so the test can check
    /// which events got through.
    /// </summary>
    public class EventSource(PyObject pythonObject) : PythonObjectContainer(pythonObject)
    {
        public List<string> Received { get; } = [];

        public void OnChanged(string value) => Received.Add(value);
    }
}
