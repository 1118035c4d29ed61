namespace Rbpac.Protocol;

/// <summary>
/// Outcome of an API call; error results also implement IErrorResult.
/// </summary>
public abstract class Result
{
    public bool Success { get; protected set; }
}

public abstract class Result<T> : Result
{
    protected Result(T? data)
    {
        Data = data!;
    }

    public T Data { get; }
}

public class SuccessResult<T> : Result<T>
{
    public SuccessResult(T data) : base(data)
    {
        Success = true;
    }
}
