using JaldeVia.Core.Python;
using RICBox.Core;
using Xunit;

namespace RICBox.Tests.Core;

/// <summary>Runs after the parallel collections, when the Python collection has shut Python down (or never started it).</summary>
[CollectionDefinition("Without Python", DisableParallelization = true)]
public class WithoutPythonCollection;

[Collection("Without Python")]
public class UtilityTests
{
    [Fact]
    public async Task ConvertToDataTypeAsync_WithoutPython_IsAFailedConversion()
    {
        Assert.Null(PyEnvironment.Current);

        Assert.Equal((0, false), await Utility.ConvertToDataTypeAsync<int>("12", DataFieldValueType.UnsignedInt));
    }
}
