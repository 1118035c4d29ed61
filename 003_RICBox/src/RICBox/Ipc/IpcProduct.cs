/*
 * Wraps a product served over a gRPC channel as an IProduct. The constructor either opens a real
 * channel or uses an injected IIpcState, then starts watchdog and log streams and waits for both
 * to open. It asks the remote side to create the product, reads its capabilities, and builds the
 * device, CLI, UI, config and status wrappers, all sharing the one IIpcState. A background loop
 * reads pushed events, turns each into a string key and dispatches it through a handler table to
 * the wrapper it concerns. Most public operations are direct unary calls, and Dispose stops the
 * background streams before shutting the channel down.
 */
using Google.Protobuf;
using Grpc.Core;
using NLog;
using JaldeVia.Core.Plugins;
using System.Collections.Concurrent;
using System.ComponentModel;
using Ixtenor.Ipc.Generated.Device;
using Ixtenor.Ipc.Generated.Product;
using Ixtenor.Ipc.Generated.App;
using RICBox.Core;
using Grpc.Net.Client;
using System.Diagnostics;
using System.Reflection;
using Ixtenor.Ipc.Generated;
using AttachedDevice = RICBox.Core.AttachedDevice;

namespace RICBox.Ipc
{
    public class IpcProduct : IProduct, IDisposable, IIpcProductEventHandler
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Stays a NullGrpcChannel when a test factory is set; the constructor and Dispose test for
        /// GrpcChannel to tell the two modes apart.
        /// </summary>
        private readonly ChannelBase? _channel;
        /// <summary>
        /// Shared by every wrapper this class creates, so they all reach the remote side through
        /// the same clients, cache and deferred queue.
        /// </summary>
        private readonly IIpcState _state;
        /// <summary>
        /// Token given to the channel provider and to the event-loop start; it is cancelled in
        /// Dispose only after the background tasks have ended.
        /// </summary>
        private readonly CancellationTokenSource _ipcCts;
        /// <summary>
        /// Cancels only the watchdog and log stream loops, so Dispose can stop and await them while
        /// the channel is still open.
        /// </summary>
        private readonly CancellationTokenSource _backgroundCts;
        /// <summary>
        /// Holds the unwrapped inner task of the watchdog loop, so awaiting it waits for the loop
        /// itself and not just for its start.
        /// </summary>
        private readonly Task _heartbeatTask;
        private readonly Task _logTask;
        /// <summary>
        /// Maps an event key, either a plain kind name or "Kind,canonicalName" for data-field
        /// events, to the handler that routes it; the first registration for a key wins.
        /// </summary>
        private readonly ConcurrentDictionary<string, Action<IProduct, object?>> _eventHandlers;
        /// <summary>
        /// Counts the background streams still to open; it starts at zero, so the test path has
        /// nothing to wait for.
        /// </summary>
        private readonly CountdownEvent _setupEvent;

        /// <summary>
        /// Raised through the deferred queue in HandleConfigChanged, not directly on the
        /// event-stream thread.
        /// </summary>
        public event EventHandler? ConfigChanged;

        /// <summary>
        /// A fresh 32-hex-digit GUID with no dashes ("N" format), used to key the channel provider
        /// or the test state factory.
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// Provides a hook for unit-testing IpcProduct
        /// </summary>
        protected IIpcState IpcState => _state;

        /// <summary>
        /// Provides a factory for producing the IIpcState implementer from same project as tests
        /// </summary>
        /// <remarks>
        /// Given that we don't test IPC from another process space, we can give control over most 
        /// everything IPC related for these tests.
        /// </remarks>
        public static Func<string, IIpcState>? IpcStateProviderFactory { get; set; }

        public IpcProduct(string pyenvPath,
            string pythonPackageName,
            ProductPluginConfig config)
        {
            _ipcCts = new CancellationTokenSource();
            _backgroundCts = new CancellationTokenSource();
            _eventHandlers = new ConcurrentDictionary<string, Action<IProduct, object?>>();
            _setupEvent = new CountdownEvent(0);

            // The Id must exist before either branch, since both the test factory and the channel
            // provider take it.
            Id = Guid.NewGuid().ToString("N");
            // A set factory switches off the real channel, the background streams and event
            // handling, so the rest of the constructor runs against the injected state.
            if (IpcStateProviderFactory is not null)
            {
                _channel = new NullGrpcChannel();
                _state = IpcStateProviderFactory(Id);
                _heartbeatTask = Task.CompletedTask;
                _logTask = Task.CompletedTask;
            }
            else
            {
                // Constructed with the IPC token, so cancelling _ipcCts in Dispose also reaches
                // whatever the provider started.
                var channelProvider = new TcpServerGrpcChannelProvider(Id, pyenvPath, _ipcCts.Token);
                _channel = channelProvider.CreateChannel();
                // The cast holds because this branch always gets its channel from the provider's
                // CreateChannel.
                _state = new IpcState((GrpcChannel)_channel);

                // two things to setup, the log task and the watchdog task
                _setupEvent.Reset(2);
                _heartbeatTask = CreateHeartbeatTask(_state, _setupEvent, _backgroundCts.Token).Unwrap();
                _logTask = CreateLogTask(_state, channelProvider.PythonLoggerSlug, _setupEvent, _backgroundCts.Token).Unwrap();
                // Blocks construction for at most one minute; the bool result is not read, so
                // construction carries on either way.
                _setupEvent.Wait(TimeSpan.FromMinutes(1));
            }

            // Must come before any other product call, since capabilities, device ids and the
            // wrappers all query the product it creates.
            var request = new CreateProductRequest()
            {
                PythonModule = $"{pythonPackageName}.ricbox",
                PartNumber = config.PartNumber,
                HardwareRevision = config.HardwareRevision,
                InternalMode = Mode.IsInternal,
                BypassProductKeys = config.BypassProductKeys
            };

            // Only string values reach Kwargs; an entry whose value is a number, null or any other
            // object is dropped without notice.
            foreach (var (key, value) in config.Extra)
            {
                if (value is string s)
                {
                    request.Kwargs.Add(key, s);
                }
            }

            // A blocking unary call; an RpcException here escapes the constructor.
            _state.ProductClient.CreateProduct(request);

            // The event loop runs only on the real channel; under a test factory no pushed events
            // are read.
            if (_channel is GrpcChannel)
            {
                // IpcProduct does not need to handle Events when unit-testing
                _ = Task.Run(HandleProductEvents, _ipcCts.Token);
            }

            _state.ProductInitialized = true;

            // Read once here; CreateAddendum, ExportWriteAll and Probe check these cached flags
            // instead of asking again.
            var productCapabilities = _state.ProductClient.GetProductCapabilities(new GetProductCapabilitiesRequest());
            CanCreateAddendum = productCapabilities.CanCreateAddendum;
            CanExportWriteAll = productCapabilities.CanExportWriteall;
            SupportsProbing = productCapabilities.SupportsProbing;

            var deviceIdResponse = _state.DeviceClient.GetDeviceIds(new GetDeviceIdsRequest());
            // Every id must be non-blank to get a composite; one blank id selects a single
            // IpcDevice. An empty id list also satisfies All, giving a composite over zero ids.
            if (deviceIdResponse.DeviceIds.All(x => !string.IsNullOrWhiteSpace(x)))
            {
                var deviceIds = deviceIdResponse.DeviceIds.ToArray();
                Device = new IpcDeviceComposite(deviceIds, _state);
            }
            else
            {
                Device = new IpcDevice(_state);
            }

            CliInterpreter = new IpcCliInterpreter(_state);
            UiMediator = new IpcUiMediator(_state);
            Configs = new IpcConfigs(_state);
            StatusMonitor = new IpcStatusMonitor(_state);

            // Must run after Device is assigned, because it registers per-data-field handlers by
            // iterating Device.DataFields.
            RegisterIpcProductEvents();

            if (_channel is GrpcChannel)
            {
                // Only on the real channel; the indexer result is taken as non-null, and the field
                // is set to true and locked.
                var smartConfig = Device.DataFields["smart_config"]!;
                smartConfig.SetAndLock(true);
            }
        }

        /// <summary>
        /// Teardown order matters: background loops are cancelled and awaited first, then the IPC
        /// token, then the channel, so no loop is still reading when the channel shuts down.
        /// </summary>
        public void Dispose()
        {
            // The class declares no finalizer, so this call has no effect on how the object is
            // torn down.
            GC.SuppressFinalize(this);

            (StatusMonitor as IDisposable)?.Dispose();
            _backgroundCts?.Cancel();
            _backgroundCts?.Dispose();

            // The fields hold the unwrapped inner tasks, so these wait until the stream loops end.
            _heartbeatTask.GetAwaiter().GetResult();
            _logTask.GetAwaiter().GetResult();

            _ipcCts?.Cancel();
            _ipcCts?.Dispose();
            // Blocks until the gRPC channel has shut down; in test mode this targets the
            // NullGrpcChannel.
            _channel?.ShutdownAsync().GetAwaiter().GetResult();
            (_channel as IDisposable)?.Dispose();

            // Disposed last because the background tasks, which signal it, are finished by this
            // point.
            _setupEvent.Dispose();
        }

        /// <summary>
        /// The outer task finishes at the first await; only the unwrapped inner task tracks the
        /// whole loop.
        /// </summary>
        private static Task<Task> CreateHeartbeatTask(IIpcState state,
            CountdownEvent setupEvent,
            CancellationToken token)
        {
            // StartNew with an async lambda returns a Task<Task>; the constructor unwraps it so
            // Dispose waits until the stream loop has exited.
            return Task.Factory.StartNew(async () =>
            {
                var ricboxLogger = LogManager.GetCurrentClassLogger();

                try
                {
                    ricboxLogger.Debug("watchdog: start");
                    // The call is disposed when the lambda exits by any path, which ends the
                    // server stream on the client side.
                    using var response = state.AppClient.Watchdog(new WatchdogRequest());
                    // Signalled only after the call object exists; if Watchdog throws, the catch
                    // blocks run without signalling, and the constructor's wait runs out its
                    // minute.
                    setupEvent.Signal();
                    // The loop body is empty: messages are read and discarded, and the loop ends
                    // when the server closes the stream or the token is cancelled.
                    while (await response.ResponseStream.MoveNext(token))
                    {
                    }
                }
                catch (OperationCanceledException)
                {
                    ricboxLogger.Debug("watchdog: oce");
                    return;
                }
                catch (RpcException e) when (e.StatusCode is StatusCode.Cancelled)
                {
                    ricboxLogger.Debug("watchdog: rpc cancelled");
                    return;
                }
                catch (Exception e)
                {
                    ricboxLogger.Error(e);
                    return;
                }
                finally
                {
                    ricboxLogger.Debug("watchdog: exit");
                }
            }, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Streams remote log records into NLog, or signals setup at once and returns a finished
        /// task when the client has no Log method.
        /// </summary>
        private static Task<Task> CreateLogTask(IIpcState state,
            string loggerName,
            CountdownEvent setupEvent,
            CancellationToken token)
        {
            // if the plugin is from an older version the service method will
            // not be available, fallback to the python console logger
            if (!state.AppClient.GetType().GetMethods().Where(m => m.Name == "Log").Any())
            {
                // There is no log stream to open, so its setup count is signalled at once.
                setupEvent.Signal();
                // Wrapped in Task<Task> so the caller's Unwrap gives an already-completed task,
                // matching the shape of the streaming branch.
                return Task.Run<Task>(() =>
                {
                    return Task.CompletedTask;
                });
            }

            return Task.Factory.StartNew(async () =>
            {
                var ricboxLogger = LogManager.GetCurrentClassLogger();
                // Every forwarded record goes to this logger, named from the slug the channel
                // provider supplies, so remote output is kept apart from this class's own logger.
                var pythonLogger = LogManager.GetLogger(loggerName);
                try
                {
                    ricboxLogger.Debug("log: start");
                    using var response = state.AppClient.Log(new LogRequest());
                    setupEvent.Signal();
                    while (await response.ResponseStream.MoveNext(token))
                    {
                        var message = response.ResponseStream.Current;
                        // Maps the remote level names to NLog levels; for example "WARNING"
                        // becomes Warn, and any unlisted name, including an empty one, falls back
                        // to Info.
                        var level = message.Level switch
                        {
                            "DEBUG" => LogLevel.Debug,
                            "INFO" => LogLevel.Info,
                            "WARNING" => LogLevel.Warn,
                            "ERROR" => LogLevel.Error,
                            "CRITICAL" => LogLevel.Fatal,
                            _ => LogLevel.Info
                        };
                        PythonException? exception = null;
                        // A record with an exception part is turned into a PythonException, with
                        // an empty args or stack-trace string passed on as null.
                        if (message.Exception is not null)
                        {
                            exception = new PythonException(message.Message,
                                                            message.Exception.Type,
                                                            message.Exception.Args.Length is 0 ? null : message.Exception.Args,
                                                            message.Exception.StackTrace.Length is 0 ? null : message.Exception.StackTrace);
                        }

                        var logEvent = new LogEventInfo()
                        {
                            Level = level,
                            LoggerName = pythonLogger.Name,
                            Exception = exception
                        };

                        if (exception is not null)
                        {
                            // When an exception is attached, the console text points to the log
                            // file, where the exception itself is written.
                            logEvent.Message = $"[{message.Name}] {message.Message} (see log file for stack trace)";
                        }
                        else
                        {
                            // For example the name "core" and the message "ready" give "[core]
                            // ready".
                            logEvent.Message = "[" + message.Name + "] " + message.Message;
                        }

                        pythonLogger.Log(logEvent);
                    }
                }
                catch (OperationCanceledException)
                {
                    ricboxLogger.Debug("log: oce");
                    return;
                }
                catch (RpcException e) when (e.StatusCode is StatusCode.Cancelled)
                {
                    ricboxLogger.Debug("log: rpc cancelled");
                    return;
                }
                catch (Exception e)
                {
                    ricboxLogger.Error(e);
                    return;
                }
                finally
                {
                    ricboxLogger.Debug("log: exit");
                }
            }, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// First registration wins: a second call with the same key keeps the existing handler and
        /// ignores the new one.
        /// </summary>
        private void RegisterEvent(string key, Action<IProduct, object?> handler)
        {
            if (_eventHandlers.ContainsKey(key))
            {
                return;
            }
            _eventHandlers.TryAdd(key, handler);
        }

        /// <summary>
        /// Runs on the event-loop thread, so every handler, and whatever it calls, runs there as
        /// well.
        /// </summary>
        private void HandleEvent(string key, object? args)
        {
            if (_eventHandlers.TryGetValue(key, out var handler))
            {
                handler(this, args);
            }
            else if (!string.IsNullOrWhiteSpace(key))
            {
                _logger.Warn($"Unhandled grpc event key: {key}");
            }
        }

        private void RegisterIpcProductEvents()
        {
            // The added and removed violations are converted one by one; OfType also drops any
            // null results before the lists are built.
            RegisterEvent("ViolationsChanged", (product, args) =>
            {
                if (args is ReceiveEventsResponse data)
                {
                    var violationsChanged = new ViolationCollectionChangedEventArgs(
                        data.ViolationsChanged.Added.Select(IpcHelpers.ToIpcViolation).OfType<IViolation>().ToList(),
                        data.ViolationsChanged.Removed.Select(IpcHelpers.ToIpcViolation).OfType<IViolation>().ToList()
                    );
                    // The event's device id selects which device's violation collection gets the
                    // change.
                    var device = product.GetDevice(data.DeviceId);
                    var violationsIpc = device.Violations as IIpcViolationEventHandler;
                    violationsIpc?.HandleViolationsCollectionChanged(violationsChanged);
                }
            });

            RegisterEvent("VirtualMemoryChanged", (product, args) =>
            {
                if (args is ReceiveEventsResponse data)
                {
                    // A blank device id becomes null here, and so does an empty memory name below,
                    // so that null stands for "none given".
                    var deviceId = string.IsNullOrWhiteSpace(data.DeviceId) ? null : data.DeviceId;
                    var device = product.GetDevice(deviceId);
                    var memory = data.VirtualMemoryChanged.MemoryName == string.Empty
                        ? null
                        : data.VirtualMemoryChanged.MemoryName;
                    // The payload bytes are read as 32-bit words in machine byte order; integer
                    // division drops a trailing partial word, so 10 bytes give 2 words and only 8
                    // bytes are copied.
                    var rawData = new uint[data.VirtualMemoryChanged.Data.Length / 4];
                    Buffer.BlockCopy(data.VirtualMemoryChanged.Data.ToByteArray(), 0, rawData, 0, rawData.Length * 4);
                    // Each word is widened to ulong, the element type the event args take.
                    var clipped = rawData.Select(x => (ulong)x).ToArray();
                    var virtualMemoryChanged = new VirtualMemoryChangedEventArgs(
                        memory,
                        data.VirtualMemoryChanged.Offset,
                        clipped,
                        deviceId
                    );
                    var virtualMemoryIpc = device.VirtualMemory as IIpcVirtualMemoryEventHandler;
                    virtualMemoryIpc?.HandleVirtualMemoryChanged(virtualMemoryChanged);
                }
            });

            RegisterEvent("ConfigChanged", (product, _) =>
            {
                // The same product's HandleConfigChanged is reached through the interface, so the
                // event is raised through the deferred queue.
                var ipcProduct = product as IIpcProductEventHandler;
                ipcProduct?.HandleConfigChanged();
            });

            RegisterEvent("UiStateRequested", (product, args) =>
            {
                if (args is ReceiveEventsResponse data)
                {
                    var kind = data.UiStateRequested.Kind;
                    var name = data.UiStateRequested.Name;
                    // A missing optional value stays null, which is kept apart from an empty
                    // string.
                    var value = data.UiStateRequested.HasValue
                        ? data.UiStateRequested.Value
                        : null;
                    var deviceId = string.IsNullOrWhiteSpace(data.DeviceId) ? null : data.DeviceId;

                    var uiStateRequest = new UiRequestEventArgs(kind, name, value, deviceId);

                    var ipcUiMediator = product.UiMediator as IIpcUiMediatorEventHandler;
                    ipcUiMediator?.HandleUiStateRequest(uiStateRequest);
                }
            });

            RegisterEvent("DiffsChanged", (product, args) =>
            {
                if (args is ReceiveEventsResponse data)
                {
                    // Unlike the other device events, this one has no device id and always goes to
                    // the top-level Device's diffs.
                    var diffs = data.DiffsChanged.Diffs.Select(IpcHelpers.FromIpcDiff).ToList();
                    var bitsetDiffs = data.DiffsChanged.Bitsetdiffs.Select(IpcHelpers.FromIpcBitSetDiff).ToList();
                    var diffChanged = new DiffsChangedEventArgs(diffs, bitsetDiffs);
                    var ipcDiffs = product.Device.Diffs as IIpcDiffsChangedEventHandler;
                    ipcDiffs?.HandleDiffsChanged(diffChanged);
                }
            });

            // Data-field handlers are registered only for the fields present at construction, one
            // key per event kind and canonical name, for example "DflLockChanged,gain"; events for
            // any other name find no handler and are logged as warnings.
            foreach (var dfl in Device.DataFields)
            {
                RegisterEvent($"DflValueChanged,{dfl.CanonicalName}", (product, args) =>
                {
                    if (args is ReceiveEventsResponse data)
                    {
                        var device = product.GetDevice(data.DeviceId);
                        // Converts a snake_case name to PascalCase: "is_read_only" splits into
                        // "is", "read" and "only", each gets title case, and they join to
                        // "IsReadOnly".
                        var propertyName = string.Concat(data.DflValueChanged.PropertyName.Split('_').Select(Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase));
                        var valueChanged = new DataFieldLiveChangedEventArgs(data.DflValueChanged.CanonicalName, propertyName);
                        var ipcDataFieldLive = device.DataFields as IIpcDataFieldLiveMapEventHandler;
                        ipcDataFieldLive?.HandleValueChanged(valueChanged);
                    }
                });

                RegisterEvent($"DflPropertyChanged,{dfl.CanonicalName}", (product, args) =>
                {
                    if (args is ReceiveEventsResponse data)
                    {
                        var device = product.GetDevice(data.DeviceId);
                        // Looks the field up by the event's own canonical name on the event's
                        // device, not through the loop variable, so the same key serves every
                        // device of a composite.
                        var dataField = device.DataFields[data.DflPropertyChanged.CanonicalName]!;
                        var propertyName = string.Concat(data.DflPropertyChanged.PropertyName.Split('_').Select(Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase));
                        var propChanged = new PropertyChangedEventArgs(propertyName);
                        var ipcDataFieldLive = dataField as IIpcDataFieldLiveEventHandler;
                        ipcDataFieldLive?.HandlePropertyChanged(propChanged);
                    }
                });

                RegisterEvent($"DflOptionsChanged,{dfl.CanonicalName}", (product, args) =>
                {
                    if (args is ReceiveEventsResponse data)
                    {
                        var device = product.GetDevice(data.DeviceId);
                        var dataField = device.DataFields[data.DflOptionsChanged.CanonicalName]!;
                        var ipcDataFieldLive = dataField as IIpcDataFieldLiveEventHandler;
                        ipcDataFieldLive?.HandleOptionsChanged();
                    }
                });

                RegisterEvent($"DflLockChanged,{dfl.CanonicalName}", (product, args) =>
                {
                    if (args is ReceiveEventsResponse data)
                    {
                        var device = product.GetDevice(data.DeviceId);
                        var dataField = device.DataFields[data.DflLockChanged.CanonicalName]!;
                        var ipcDataFieldLive = dataField as IIpcDataFieldLiveEventHandler;
                        ipcDataFieldLive?.HandleLockChanged();
                    }
                });

                RegisterEvent($"DflIsActiveChanged,{dfl.CanonicalName}", (product, args) =>
                {
                    if (args is ReceiveEventsResponse data)
                    {
                        var device = product.GetDevice(data.DeviceId);
                        var dataField = device.DataFields[data.DflIsActiveChanged.CanonicalName]!;
                        var ipcDataFieldLive = dataField as IIpcDataFieldLiveEventHandler;
                        ipcDataFieldLive?.HandleIsActiveChanged();
                    }
                });
            }
        }

        /// <summary>
        /// Reads pushed events until the server ends the stream; MoveNext is given no token, so the
        /// loop depends on the stream ending or the channel shutting down.
        /// </summary>
        private async Task HandleProductEvents()
        {
            var receiveEvents = _state.ProductClient.ReceiveEvents(new ReceiveEventsRequest());
            while (await receiveEvents.ResponseStream.MoveNext())
            {
                var eventData = receiveEvents.ResponseStream.Current;
                // Left empty for any kind not listed below, which makes HandleEvent drop the
                // message without a warning.
                var eventHandlerKey = string.Empty;

                switch (eventData.EventKindCase)
                {
                    // Data-field kinds append the canonical name, so the key matches what
                    // RegisterIpcProductEvents built for that field.
                    case ReceiveEventsResponse.EventKindOneofCase.DflValueChanged:
                        eventHandlerKey = $"DflValueChanged,{eventData.DflValueChanged.CanonicalName}";
                        break;
                    case ReceiveEventsResponse.EventKindOneofCase.DflPropertyChanged:
                        eventHandlerKey = $"DflPropertyChanged,{eventData.DflPropertyChanged.CanonicalName}";
                        break;
                    case ReceiveEventsResponse.EventKindOneofCase.DflOptionsChanged:
                        eventHandlerKey = $"DflOptionsChanged,{eventData.DflOptionsChanged.CanonicalName}";
                        break;
                    case ReceiveEventsResponse.EventKindOneofCase.DflLockChanged:
                        eventHandlerKey = $"DflLockChanged,{eventData.DflLockChanged.CanonicalName}";
                        break;
                    case ReceiveEventsResponse.EventKindOneofCase.DflIsActiveChanged:
                        eventHandlerKey = $"DflIsActiveChanged,{eventData.DflIsActiveChanged.CanonicalName}";
                        break;
                    case ReceiveEventsResponse.EventKindOneofCase.ViolationsChanged:
                        eventHandlerKey = "ViolationsChanged";
                        break;
                    case ReceiveEventsResponse.EventKindOneofCase.VirtualMemoryChanged:
                        eventHandlerKey = "VirtualMemoryChanged";
                        break;
                    case ReceiveEventsResponse.EventKindOneofCase.ConfigChanged:
                        eventHandlerKey = "ConfigChanged";
                        break;
                    case ReceiveEventsResponse.EventKindOneofCase.UiStateRequested:
                        eventHandlerKey = "UiStateRequested";
                        break;
                    case ReceiveEventsResponse.EventKindOneofCase.DiffsChanged:
                        eventHandlerKey = "DiffsChanged";
                        break;
                }
                HandleEvent(eventHandlerKey, eventData);
                // A message with no event kind marks the end of a batch: nothing is dispatched,
                // and EventsComplete is set so waiters on the shared state can go on.
                if (eventData.EventKindCase == ReceiveEventsResponse.EventKindOneofCase.None)
                {
                    _state.EventsComplete.Set();
                }
            }
        }

        /// <summary>
        /// Queues the event instead of raising it, so ConfigChanged subscribers run when the
        /// deferred queue is drained, not on the event-stream thread.
        /// </summary>
        public void HandleConfigChanged()
        {
            _state.DeferredQueue.Enqueue(() =>
            {
                ConfigChanged?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// Success is judged by Device.IsConnected after the call, not by the RPC reply; an
        /// RpcException is logged and reported as false, while any other exception propagates.
        /// </summary>
        private bool DoConnect(ConnectRequest request)
        {
            try
            {
                _state.ProductClient.Connect(request);
                return Device.IsConnected;
            }
            catch (RpcException e)
            {
                _logger.Error(e);
                return false;
            }
        }

        public bool Connect()
        {
            // Leaves the choice of connection to the remote side, without passing any settings.
            return DoConnect(new ConnectRequest() { AutoConnect = true });
        }

        public bool Connect(IConnectionSettings connectionSettings)
        {
            // A composite product needs settings per internal device, which only the dictionary
            // overload can supply.
            if (Device is IDeviceComposite)
            {
                throw new InvalidOperationException("The product is an MCM and requires one connection settings object per internal device.");
            }
            var req = new ConnectRequest
            {
                ConnectionSettings = { [""] = IpcHelpers.ToIpcConnectionSettings(connectionSettings) }
            };
            return DoConnect(req);
        }

        public bool Connect(Dictionary<string, IConnectionSettings> connectionSettings)
        {
            var req = new ConnectRequest();
            // Each entry is keyed by device id; an empty dictionary sends a request with no
            // settings at all.
            foreach (var (deviceId, settings) in connectionSettings)
            {
                req.ConnectionSettings.Add(deviceId, IpcHelpers.ToIpcConnectionSettings(settings));
            }
            return DoConnect(req);
        }

        public bool Connect(AttachedDevice attachedDevice)
        {
            var request = new ConnectRequest()
            {
                AttachedDevice = new()
                {
                    AdapterName = attachedDevice.AdapterName ?? string.Empty,
                    AdapterResource = attachedDevice.AdapterResource ?? string.Empty,
                    AdapterResourceName = attachedDevice.AdapterResourceName ?? string.Empty,
                    Protocol = attachedDevice.Protocol,
                    Display = attachedDevice.Display ?? string.Empty,
                    Product = attachedDevice.Product ?? string.Empty
                }
            };
            // Only the I2C and SPMI subtypes carry an address; other attached devices leave the
            // field at its default.
            if (attachedDevice is AttachedI2cDevice i2c)
            {
                request.AttachedDevice.Address = i2c.Address;
            }
            else if (attachedDevice is AttachedSpmiDevice spmi)
            {
                request.AttachedDevice.Address = spmi.Address;
            }
            return DoConnect(request);
        }

        public bool ConnectWithCustomConnectionSettings()
        {
            return DoConnect(new ConnectRequest()
            {
                CustomConnection = true
            });
        }

        public void Disconnect()
        {
            // Does nothing when there is no connection; otherwise an RpcException reaches the
            // caller.
            if (!Device.IsConnected)
            {
                return;
            }
            try
            {
                _state.ProductClient.Disconnect(new DisconnectRequest());
            }
            catch (RpcException)
            {
                throw;
            }
        }

        public void WriteAll()
        {
            // Like Disconnect, a no-op while disconnected, and any RpcException from the call
            // propagates.
            if (!Device.IsConnected)
            {
                return;
            }
            try
            {
                _state.ProductClient.WriteAll(new WriteAllRequest());
            }
            catch (RpcException)
            {
                throw;
            }
        }

        public void ReadAll()
        {
            // Same pattern as WriteAll: skipped while disconnected, RPC failures propagate.
            if (!Device.IsConnected)
            {
                return;
            }
            try
            {
                _state.ProductClient.ReadAll(new ReadAllRequest());
            }
            catch (RpcException)
            {
                throw;
            }
        }

        public void CreateAddendum(string filename)
        {
            // Checks the capability read in the constructor, so an unsupported product fails here
            // without a remote call.
            if (!CanCreateAddendum)
            {
                throw new InvalidOperationException("Product does not support creating an addendum");
            }
            try
            {
                _state.ProductClient.CreateAddendum(new CreateAddendumRequest() { Filename = filename });
            }
            catch (RpcException)
            {
                throw;
            }
        }

        public void SaveSettings(string filename)
        {
            try
            {
                _state.ProductClient.SaveSettings(new SaveSettingsRequest() { Filename = filename });
                // The shared cache is cleared only after the save call succeeds; a failed save
                // leaves it as it was.
                _state.Cache.Clear();
            }
            catch (RpcException)
            {
                throw;
            }
        }

        public void LoadSettings(string filename)
        {
            try
            {
                // Any RpcException propagates to the caller.
                _state.ProductClient.LoadSettings(new LoadSettingsRequest() { Filename = filename });
            }
            catch (RpcException)
            {
                throw;
            }
        }

        public void ExportWriteAll(string filename)
        {
            // Gated on the capability flag read once at construction, as CreateAddendum is.
            if (!CanExportWriteAll)
            {
                throw new InvalidOperationException("Product does not support exporting write all");
            }
            try
            {
                _state.ProductClient.ExportWriteAll(new ExportWriteAllRequest() { Filename = filename });
            }
            catch (RpcException)
            {
                throw;
            }
        }

        public IReadOnlyList<AttachedDevice> Probe()
        {
            // An unsupported product yields an empty array without a remote call.
            if (!SupportsProbing)
            {
                return Array.Empty<AttachedDevice>();
            }

            try
            {
                var reply = _state.ProductClient.Probe(new ProbeRequest());
                // Each reply entry becomes the subtype its protocol calls for; ToList runs the
                // mapping inside the try, so an Unspecified protocol throws an ArgumentException
                // that this catch does not handle and the caller receives.
                return reply.AttachedDevices.Select(device =>
                {
                    return device.Protocol switch
                    {
                        ConnectionProtocol.Unspecified => throw new ArgumentException("Unsupported connection protocol"),
                        ConnectionProtocol.I2C => new AttachedI2cDevice()
                        {
                            AdapterName = device.AdapterName,
                            AdapterResource = device.AdapterResource,
                            AdapterResourceName = device.AdapterResourceName,
                            Protocol = Protocol.I2c,
                            Display = device.Display,
                            Product = string.IsNullOrWhiteSpace(device.Product) ? null : device.Product,
                            Address = device.Address
                        },
                        ConnectionProtocol.Spmi => new AttachedSpmiDevice()
                        {
                            AdapterName = device.AdapterName,
                            AdapterResource = device.AdapterResource,
                            AdapterResourceName = device.AdapterResourceName,
                            Protocol = Protocol.Spmi,
                            Display = device.Display,
                            Product = string.IsNullOrWhiteSpace(device.Product) ? null : device.Product,
                            Address = device.Address
                        },
                        _ => new AttachedDevice()
                        {
                            AdapterName = device.AdapterName,
                            AdapterResource = device.AdapterResource,
                            AdapterResourceName = device.AdapterResourceName,
                            Protocol = device.Protocol,
                            Display = device.Display,
                            Product = string.IsNullOrWhiteSpace(device.Product) ? null : device.Product
                        }
                    };
                }).ToList();
            }
            catch (RpcException e)
            {
                _logger.Debug(e);
                _logger.Warn("No attached devices found");
                return new List<AttachedDevice>();
            }
        }

        public IDevice Device { get; }

        public ICliInterpreter CliInterpreter { get; }

        public IUiMediator UiMediator { get; }

        /// <summary>
        /// Each read makes a fresh remote call through GetConfigurationView; nothing is cached.
        /// </summary>
        public IConfigurationView? CurrentConfigurationView => GetConfigurationView();

        public IStatusMonitor StatusMonitor { get; }

        public IConfigs Configs { get; }

        public Dictionary<string, List<string>> Overview
        {
            get
            {
                // Each read makes a fresh remote call; ToDictionary throws ArgumentException if
                // two overview entries share a name.
                return _state.ProductClient
                    .GetProductProperties(new GetProductPropertiesRequest())
                    .Overview.ToDictionary(x => x.Name, x => x.Items.ToList());
            }
        }

        public Dictionary<string, string> References
        {
            get
            {
                // Also a fresh call per read, keyed by reference name; duplicate names would throw
                // in ToDictionary.
                return _state.ProductClient
                    .GetProductProperties(new GetProductPropertiesRequest())
                    .References.ToDictionary(x => x.Name, x => x.Url);
            }
        }

        public string PowerEstimate
        {
            get
            {
                // A fresh remote call per read, returning the estimate string as received.
                return _state.ProductClient
                    .GetProductProperties(new GetProductPropertiesRequest())
                    .PowerEstimate;
            }
        }

        public bool CanCreateAddendum { get; }

        public bool CanExportWriteAll { get; }

        public bool SupportsProbing { get; }

        private IpcConfigurationView? GetConfigurationView()
        {
            var response = _state.ProductClient.GetCurrentConfigurationView(new GetCurrentConfigurationViewRequest());
            // A view with a blank name, no groups and no composites counts as no view at all, so
            // callers get null instead of an empty object.
            if (string.IsNullOrWhiteSpace(response.ConfigurationView.Name) &&
                response.ConfigurationView.Groups.Count == 0 &&
                response.ConfigurationView.Composites.Count == 0)
            {
                return null;
            }
            // Built from the reply with the same group conversion for top-level groups and for
            // each composite's groups, so both have the same shape.
            var configView = new IpcConfigurationView()
            {
                Name = response.ConfigurationView.Name,
                Groups = response.ConfigurationView.Groups.Select(ConvertConfigViewGroup).OfType<IConfigurationViewGroup>().ToList(),
                Composites = response.ConfigurationView.Composites.Select(
                    composite => new IpcConfigurationViewComposite()
                    {
                        Name = composite.Name,
                        DeviceId = composite.DeviceId,
                        View = composite.View,
                        Groups = composite.Groups.Select(ConvertConfigViewGroup).OfType<IConfigurationViewGroup>().ToList(),
                        Documentation = composite.Documentation,
                    }).OfType<IConfigurationViewComposite>().ToList()
            };
            return configView;

            // Static local function, so it cannot reach instance state; it copies one remote
            // group, with its indexed field groups keyed by entry key and its subgroups, into the
            // view types.
            static IpcConfigurationViewGroup ConvertConfigViewGroup(Ixtenor.Ipc.Generated.ConfigurationViewGroup group)
            {
                return new IpcConfigurationViewGroup()
                {
                    Name = group.Name,
                    DataFields = group.Datafields.ToList(),
                    IndexedFieldGroups = group.IndexedFieldGroups.Select(idxGroup => new IpcConfigurationViewIndexedFieldGroup()
                    {
                        Name = idxGroup.Name,
                        DataFields = idxGroup.Datafields.ToDictionary(x => x.Key, x => x.Values.ToList())
                    }).OfType<IConfigurationViewIndexedFieldGroup>().ToList(),
                    SubGroups = group.Subgroups.Select(subGroup => new IpcConfigurationViewSubGroup()
                    {
                        Name = subGroup.Name,
                        DataFields = subGroup.Datafields.ToList()
                    }).OfType<IConfigurationViewSubGroup>().ToList()
                };
            }
        }
    }
}
