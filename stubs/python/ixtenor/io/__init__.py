"""Stand-in for ixtenor.io: device connections. Only the emulator is here; connection settings come from
RICBox."""

_ADAPTER_KEYS = ("adapter", "adaptername", "adaptersettings")


def _norm(key):
    return str(key).replace("_", "").lower()


def _items(settings):
    if isinstance(settings, dict):
        return list(settings.items())
    names = [n for n in dir(settings) if not n.startswith("_")]
    items = []
    for name in names:
        try:
            value = getattr(settings, name)
        except Exception:
            continue
        if not callable(value):
            items.append((name, value))
    return items


def settings_field(settings, name, depth=2):
    """A field of connection settings given as a dict or an object (a .NET record too), looked for in nested
    settings as well; snake_case and PascalCase names are the same."""
    if settings is None or isinstance(settings, (str, int, float, bool)) or depth < 0:
        return None
    items = _items(settings)
    for key, value in items:
        if _norm(key) == _norm(name):
            return value
    for key, value in items:
        if isinstance(value, dict) or _norm(key).endswith("settings"):
            found = settings_field(value, name, depth - 1)
            if found is not None:
                return found
    return None


def is_settings_by_device(settings):
    """True for {device id: settings} (several devices), false for the settings of one device."""
    return isinstance(settings, dict) and not any(_norm(k) in _ADAPTER_KEYS + ("protocol",) for k in settings)


def adapter_name(settings):
    name = settings_field(settings, "adapter") or settings_field(settings, "adapter_name")
    if name is None:
        adapter = settings_field(settings, "adapter_settings")
        name = type(adapter).__name__ if adapter is not None else None
    name = str(name or "")
    return name[:-len("Settings")] if name.endswith("Settings") else name
