/*
 * Defines the failure and download result kinds that RbpacHttpClient returns and RbpacClient
 * switches on. Every error kind carries a message and sets Success to false, while DownloadResult
 * adds the stream length to a success.
 */
using System.Net;

namespace Rbpac.Protocol;

public class ErrorResult : Result, IErrorResult
{
    public ErrorResult(string message)
    {
        Message = message;
        Success = false;
    }

    public string Message { get; }
}

public class ErrorResult<T> : Result<T>, IErrorResult
{
    public ErrorResult(string message) : base(default)
    {
        Message = message;
        Success = false;
    }

    public string Message { get; }

    /// <summary>
    /// Converts to the non-generic form and keeps only the message; the subclass kind and any
    /// status code are dropped.
    /// </summary>
    public static implicit operator ErrorResult(ErrorResult<T> errorResult)
    {
        return new ErrorResult(errorResult.Message);
    }
}

public static class ResultExtensions
{
    /// <summary>
    /// Always throws and names the unmatched result type; the generic return type lets it sit in a
    /// switch expression arm.
    /// </summary>
    public static TReturn MissingPatternMatch<TReturn>(this Result result)
    {
        throw new Exception("You have forgotten to match '" + result.GetType().Name + "'");
    }
}

public class CanceledResult<T> : ErrorResult<T>
{
    public CanceledResult(string message)
        : base(message)
    {
    }
}

public class DownloadResult<T> : SuccessResult<T>
    where T : Stream
{
    public long Length { get; }

    public DownloadResult(T data, long length)
        : base(data) => Length = length;
}

public class HttpErrorResult<T> : ErrorResult<T>
{
    public HttpStatusCode? StatusCode { get; }

    public HttpErrorResult(string message, HttpStatusCode? statusCode) : base(message)
    {
        StatusCode = statusCode;
    }
}

public class TimeoutResult<T> : ErrorResult<T>
{
    public TimeoutResult(string message)
        : base(message)
    {
    }
}
