"""Stand-in for ixtenor.io: device connections. Only the emulator is here; connection settings come from
RICBox as dicts."""


def settings_field(settings, name):
    """A field of connection settings (a dict) or of an attached device (a dict or an object), looked for in
    nested settings dicts as well."""
    items = list(settings.items() if isinstance(settings, dict) else vars(settings).items()
                 if hasattr(settings, "__dict__") else ())
    for key, value in items:
        if key == name:
            return value
    for key, value in items:
        if isinstance(value, dict):
            found = settings_field(value, name)
            if found is not None:
                return found
    return None


def is_settings_by_device(settings):
    """True for {device id: settings} (several devices), false for the settings of one device."""
    return isinstance(settings, dict) and "adapter" not in settings


def adapter_name(settings):
    return str(settings_field(settings, "adapter") or "")
