/*
 * Digit runs compare by value even beyond the range of long: 9 comes before the 14-digit run,
 * which comes before the 24-digit one, whereas a plain string sort would put log9 last.
 */
using JaldeVia.Core.Text;
using Xunit;

namespace RICBox.Tests.JaldeViaCore;

public class NaturalStringComparerTests
{
    [Fact]
    public void Compare_orders_digit_runs_longer_than_an_int_by_value()
    {
        var names = new List<string> { "log20240101120000", "log123456789012345678901234", "log9" };

        names.Sort(new NaturalStringComparer());

        Assert.Equal(["log9", "log20240101120000", "log123456789012345678901234"], names);
    }
}
