"""Stand-in for ixtenor's product: a device with its connection, write all, settings files, configs, UI
mediator and status monitor."""

import logging

from ixtenor import Event, NoAttachedDevicesError, to_int
from ixtenor.datafields import BitSetLive
from ixtenor.io import adapter_name, emulator, is_settings_by_device, prober, settings_field
from ixtenor.status import StatusMonitor
from ixtenor.ui import UiMediator


class Product:
    family = None            # the settings files' Personality
    version = None
    default_address = 0x40   # I2C address when the settings name none
    status_fields = ()
    supports_probing = True

    def __init__(self, part_number, hardware_revision, device):
        self.part_number = part_number
        self.hardware_revision = hardware_revision
        self.device = device
        self.configs = device.configs
        self.ui = UiMediator()
        self.status_monitor = StatusMonitor(device, self.status_fields)
        self.config_load_complete = Event()
        self.log = logging.getLogger("ixtenor." + self.family)
        self._connection_settings = None

    def make_chip(self):
        """The emulated chip this product drives."""
        raise NotImplementedError

    @property
    def is_connected(self):
        return self.device.is_connected

    def connect(self, settings=None):
        """Connects with these settings, else with the ones last used or loaded from a settings file."""
        settings = settings if settings is not None else self._connection_settings
        if settings is None:
            raise NoAttachedDevicesError("no attached devices found")
        if is_settings_by_device(settings):
            settings = settings.get(self.device.device_id) or next(iter(settings.values()))
        adapter = adapter_name(settings)
        if adapter != "Emulator":
            raise NoAttachedDevicesError("no %s adapter attached" % (adapter or "known"))
        address = to_int(settings_field(settings, "address") or self.default_address)
        resource = str(settings_field(settings, "resource") or "emulator0")
        self.device.connect(emulator.connect(resource, address, self.make_chip))
        self._connection_settings = {"adapter": adapter, "resource": resource, "address": address}
        self.log.info("connected to %s at 0x%02X on %s", self.part_number, address, resource)

    def connect_with_custom_connection_settings(self):
        found = self.probe()
        if not found:
            raise NoAttachedDevicesError("no attached devices found")
        self.connect(prober.connection_settings_from_found_device(found[0], self.device))

    def probe(self):
        return prober.probe(self.part_number)

    def disconnect(self):
        self.device.disconnect()

    def writeall(self):
        self.device.writeall()

    def save_settings(self, filename):
        """A header (product, part, hardware) and, after a blank line, the connection and field values."""
        lines = ["Personality: %s %s (%s)" % (self.family, type(self).__module__.split(".")[0], self.version),
                 "Part#: %s" % self.part_number, "Hardware: %s" % self.hardware_revision, ""]
        if self._connection_settings:
            lines.append("connection = %(resource)s 0x%(address)02X" % self._connection_settings)
        fields = [f for f in self.device.datafields.values() if isinstance(f, BitSetLive) and not f.is_readonly]
        lines += ["%s = %s" % (f.canonical_name, f.value_as_type) for f in fields]
        with open(filename, "w") as file:
            file.write("\n".join(lines) + "\n")
        for field in self.device.datafields.values():
            field._mark_saved()

    def load_settings(self, filename):
        with open(filename) as file:
            header, _, body = file.read().partition("\n\n")
        part = next((line.split(": ", 1)[1] for line in header.splitlines() if line.startswith("Part#: ")), None)
        if part != self.part_number:
            raise ValueError("%s holds settings of %s, not %s" % (filename, part, self.part_number))
        for line in body.splitlines():
            name, _, value = (s.strip() for s in line.partition("="))
            if name == "connection":
                resource, address = value.split()
                self._connection_settings = {"adapter": "Emulator", "resource": resource, "address": int(address, 0)}
            elif name:
                self.device.datafields[name]._set(int(value, 0))
        self.configs.reset()
        for field in self.device.datafields.values():
            field._mark_saved()
        self.config_load_complete()
