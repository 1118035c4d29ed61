"""Stand-in for the ixtenor driver framework: the part of it that RICBox calls (see the README), over an
emulated device instead of I2C/SPI adapters."""

__version__ = "1.1.0"

# Set by RICBox (Product.SetMode) before a product is built.
IS_INTERNAL = False


class Event:
    """Stand-in for ixtenor's events: handlers are added with +=, removed with -=, and each is called with
    the event's arguments."""

    def __init__(self):
        self._handlers = []

    def __iadd__(self, handler):
        self._handlers.append(handler)
        return self

    def __isub__(self, handler):
        if handler in self._handlers:
            self._handlers.remove(handler)
        return self

    def __call__(self, *args):
        for handler in list(self._handlers):
            handler(*args)


class NoAttachedDevicesError(Exception):
    """No device answers on the adapters that were searched."""


class NotConnectedError(Exception):
    """A device operation was asked for while no device is connected."""


class ReadOnlyError(Exception):
    """A read-only data field was written."""


def to_int(value):
    """An int from a Python int/bool or from a .NET number passed in as a CLR object."""
    return value if isinstance(value, int) else int(str(value))
