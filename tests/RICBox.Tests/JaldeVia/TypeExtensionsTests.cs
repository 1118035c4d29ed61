/*
 * IsSubclassOfRawGeneric also handles non-generic types: a derived class counts as a subclass of
 * its base, but the base does not count as one of the derived class.
 */
using JaldeVia.Core.Extensions;
using Xunit;

namespace RICBox.Tests.JaldeViaCore;

public class TypeExtensionsTests
{
    private class Base;

    private class Derived : Base;

    [Fact]
    public void IsSubclassOfRawGeneric_holds_for_a_subclass_and_not_for_its_base()
    {
        Assert.True(typeof(Derived).IsSubclassOfRawGeneric(typeof(Base)));
        Assert.False(typeof(Base).IsSubclassOfRawGeneric(typeof(Derived)));
    }
}
