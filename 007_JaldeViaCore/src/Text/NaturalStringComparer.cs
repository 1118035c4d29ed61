/*
 * Orders strings so that digit runs compare by numeric value and other runs by culture-sensitive
 * string comparison, which makes file9 sort before file10.
 */
using System;
using System.Collections.Generic;
using System.Numerics;

namespace JaldeVia.Core.Text
{
  public class NaturalStringComparer : IComparer<string>
  {
    public int Compare(string? x, string? y)
    {
      if (x is null)
        return 0;
      if (y is null)
        return 0;

      var xLength = x.Length;
      var yLength = y.Length;

      int indexA = 0;
      int indexB = 0;

      Span<char> chunkA = stackalloc char[xLength];
      Span<char> chunkB = stackalloc char[yLength];

      // Each pass cuts the next run of all-digit or all-non-digit characters from both strings and
      // compares the two runs; the first unequal pair decides.
      while (indexA < xLength && indexB < yLength)
      {
        chunkA.Clear();
        chunkB.Clear();

        var thisCharA = x[indexA];
        var thisCharB = y[indexB];

        int chunkLengthA = 0;
        int chunkLengthB = 0;

        do
        {
          chunkA[chunkLengthA++] = thisCharA;
          indexA++;
          if (indexA >= xLength) break;
          thisCharA = x[indexA];
        } while (char.IsDigit(thisCharA) == char.IsDigit(chunkA[0]));

        do
        {
          chunkB[chunkLengthB++] = thisCharB;
          indexB++;
          if (indexB >= yLength) break;
          thisCharB = y[indexB];
        } while (char.IsDigit(thisCharB) == char.IsDigit(chunkB[0]));

        var chunkAStr = new string(chunkA);
        var chunkBStr = new string(chunkB);

        var result = 0;
        // Numeric comparison needs both runs to be digits; a digit run against text falls back to
        // string comparison. For file9 against file10, file ties with file, then 9 against 10
        // gives a negative result.
        if (char.IsDigit(chunkA[0]) && char.IsDigit(chunkB[0]))
        {
          // BigInteger takes digit runs of any length, such as timestamps and long serial numbers.
          var aNumericChunk = BigInteger.Parse(chunkAStr);
          var bNumericChunk = BigInteger.Parse(chunkBStr);
          result = aNumericChunk.CompareTo(bNumericChunk);
        }
        else
        {
          result = chunkAStr.CompareTo(chunkBStr);
        }

        if (result != 0)
          return result;
      }
      // When every compared chunk ties, the difference in total length decides, so the longer
      // string sorts after.
      return xLength - yLength;
    }
  }
}
