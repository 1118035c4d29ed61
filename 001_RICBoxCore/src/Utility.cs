/*
 * Converts a string to a value of a chosen data field type by running Python's DataType.to_value
 * in the shared Python scope. It returns the value with a success flag, either directly or from a
 * thread-pool task.
 */
using Python.Runtime;
using JaldeVia.Core.Python;
using System.Threading.Tasks;

namespace RICBox.Core
{
  public static class Utility
  {
    /// <summary>
    /// {0} is filled with the integer value of the DataFieldValueType, and any Python exception is
    /// caught there and reported as success False.
    /// </summary>
    private static readonly string _to_string_temp = @"try:
    value = DataType.to_value(_input, {0}, base10=False)
    success = True
except:
    value = None
    success = False";

    private static (T value, bool success) ConvertToDataTypeImpl<T>(PyModule scope, string input, DataFieldValueType dataType)
    {
      scope.Exec("from ixtenor.registermap.datafielddefs import DataType");
      // A null input is sent to Python as an empty string.
      scope.Set("_input", input ?? string.Empty);
      string code = string.Format(_to_string_temp, (int)dataType);
      scope.Exec(code);
      using (var pySuccess = scope.Eval("success"))
      {
        bool success = pySuccess.As<bool>();
        if(success)
        {
          using(var value = scope.Eval("value"))
          {
            return (value.As<T>(), success);
          }
        }

        // When the conversion fails, the value is default(T).
        return (default(T), success);
      }
    }

    public static Task<(T value, bool success)> ConvertToDataTypeAsync<T>(string input, DataFieldValueType dataType)
    {
      // Without Python the conversion fails: a completed task with success false, as ConvertToDataType gives.
      if (PyEnvironment.Current is null) return Task.FromResult(default((T, bool)));

      // The blocking conversion runs on the thread pool.
      return Task.Run(() => 
      {
        return ConvertToDataType<T>(input, dataType);
      });
    }

    public static (T value, bool success) ConvertToDataType<T>(string input, DataFieldValueType dataType)
    {
      if (PyEnvironment.Current is null) return default((T, bool));
      return PyEnvironment.Current.Invoke((scope) => 
      {
        return ConvertToDataTypeImpl<T>(scope, input, dataType);
      });
    }
  }
}
