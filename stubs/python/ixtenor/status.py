"""Stand-in for ixtenor's status monitor: reads chosen fields from the device on each poll."""

import time

from ixtenor.datafields import BitSetLive
from ixtenor.io.register_programmer import copy_register_to_virtual


class StatusFrame:
    def __init__(self, frames, timestamp):
        self.frames = frames
        self.timestamp = timestamp


class StatusMonitor:
    def __init__(self, device, fields):
        self._device = device
        self.user_defined_fields = [device.datafields[name] for name in fields]

    def add_field(self, name):
        field = self._device.datafields[name]
        if field not in self.user_defined_fields:
            self.user_defined_fields.append(field)

    def remove_field(self, name):
        self.user_defined_fields.remove(self._device.datafields[name])

    def poll(self):
        """Reads the fields' registers from the device; the frame holds (name, value) per device id."""
        for field in self.user_defined_fields:
            if isinstance(field, BitSetLive):
                copy_register_to_virtual(field.definition.register, self._device)
        values = [(f.canonical_name, f.value_as_type_display) for f in self.user_defined_fields]
        return StatusFrame({self._device.device_id or "": values}, time.time())
