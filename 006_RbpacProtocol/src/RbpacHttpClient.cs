/*
 * Sends HTTP requests and turns each outcome into a Result instead of an exception. SendAsync runs
 * the request inside WrapExceptionHandlingAsync, maps a non-success status to HttpErrorResult, and
 * otherwise hands the response to a callback the caller supplies. GetFromJsonAsync is the GET
 * variant whose callback deserializes the body. Exceptions from the request or from the callback
 * become typed failure results and are logged, to a no-op logger unless one is injected.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;

namespace Rbpac.Protocol;

internal class RbpacHttpClient
{
    private readonly HttpClient _httpClient;
    private readonly ILogger _logger;

    private readonly JsonSerializer _serializer;

    public RbpacHttpClient(HttpClient httpClient)
        : this(httpClient, NullLogger<RbpacHttpClient>.Instance)
    {
    }

    public RbpacHttpClient(HttpClient httpClient, ILogger<RbpacHttpClient> logger)
    {
        _httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _serializer = new JsonSerializer();
        _serializer.Converters.Add(new Rbpac.Packaging.Converters.SemVersionConverter());
    }

    public Task<Result<T>> SendAsync<T>(
        HttpRequestMessage request,
        Func<HttpResponseMessage, Task<Result<T>>> onResponse,
        CancellationToken token)
    {
        // Defaults to ResponseContentRead, so the whole body is buffered before the callback runs.
        return SendAsync(request, HttpCompletionOption.ResponseContentRead, onResponse, token);
    }

    public async Task<Result<T>> SendAsync<T>(
        HttpRequestMessage request,
        HttpCompletionOption completionOption,
        Func<HttpResponseMessage, Task<Result<T>>> onResponse,
        CancellationToken token)
    {
        return await WrapExceptionHandlingAsync(async () =>
        {
            HttpResponseMessage response = await _httpClient.SendAsync(request, completionOption, token);
            // Failed statuses never reach the callback; the response is disposed here, and a 404,
            // for example, yields "The API request failed: 404 (NotFound)".
            if (!response.IsSuccessStatusCode)
            {
                response.Dispose();
                return new HttpErrorResult<T>(
                    $"The API request failed: {(int)response.StatusCode} ({response.StatusCode})",
                    response.StatusCode
                );
            }

            // On success the callback receives the response undisposed and decides the result;
            // anything the callback throws is caught by the wrapper too.
            Result<T> result = await onResponse(response);
            return result;
        });
    }

    public async Task<Result<T>> GetFromJsonAsync<T>(string uri, CancellationToken token)
    {
        var request = new HttpRequestMessage(HttpMethod.Get, uri);
        Result<T> result = await SendAsync<T>(request, async response =>
        {
            using Stream responseStream = await response.Content.ReadAsStreamAsync();
            // Because the body was buffered, its Length is known, and an empty body gives an
            // ErrorResult rather than a deserialization failure.
            if (responseStream.Length is 0)
            {
                return new ErrorResult<T>("Response stream is empty");
            }

            using var sr = new StreamReader(responseStream);
            using var reader = new JsonTextReader(sr);
            // JSON bodies are read with Newtonsoft.Json; SemVersion values go through the
            // Newtonsoft converter added in the constructor, not the models' System.Text.Json attributes.
            T? data = _serializer.Deserialize<T>(reader);
            // A body that deserializes to null, such as the literal null, is reported as an error,
            // so this method's SuccessResult never carries null.
            if (data is null)
            {
                return new ErrorResult<T>("Failed to deserialize response");
            }

            return new SuccessResult<T>(data);
        }, token);

        return result;
    }

    private async Task<Result<T>> WrapExceptionHandlingAsync<T>(Func<Task<Result<T>>> func)
    {
        try
        {
            return await func();
        }
        catch (HttpRequestException e) when (e.InnerException is System.Net.Sockets.SocketException)
        {
            // This catch comes before the general HttpRequestException catch, so any socket-level
            // inner error is reported as a TimeoutResult.
            var message = $"Timeout when calling the API: {e.InnerException.Message}";
            _logger.LogError(e, message);

            return new TimeoutResult<T>(message);
        }
        catch (HttpRequestException e)
        {
            // With a status code the message reads like "...API , Status Code: NotFound, :
            // <text>"; without one the status part is left out and StatusCode stays null.
            var message = "HttpRequestException when calling the API ";
            if (e.StatusCode.HasValue)
            {
                message += $", Status Code: {e.StatusCode}, : ";
            }
            else
            {
                message += ": ";
            }

            message += e.Message;
            _logger.LogError(e, message);

            return new HttpErrorResult<T>(message, e.StatusCode);
        }
        catch (OperationCanceledException e)
        {
            // Cancellation through the token, and HttpClient's own timeout, which surfaces as
            // TaskCanceledException, both end up here as a CanceledResult.
            var message = "OperationCanceledException when calling the API";
            _logger.LogError(e, message);

            return new CanceledResult<T>(message);
        }
        catch (Exception e)
        {
            // The message embeds the full exception text, including the stack trace.
            var message = $"Unhandled exception when calling the API: {e}";
            _logger.LogError(e, message);

            return new ErrorResult<T>(message);
        }
    }
}
