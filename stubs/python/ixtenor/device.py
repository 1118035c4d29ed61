"""Stand-in for ixtenor's device: a chip's register map, virtual memory, data fields, violations, diffs and
programmer, and its connection."""

from ixtenor import Event, NotConnectedError
from ixtenor.configs import Configs
from ixtenor.datafields import BitSetLive, DataFieldLiveMap, MetadataLive
from ixtenor.diffs import DiffManager
from ixtenor.io.register_programmer import RegisterProgrammer
from ixtenor.memory import VirtualMemory
from ixtenor.util.bitoperations import coalesce, split
from ixtenor.violations import ViolationCollector, check


class Device:
    def __init__(self, register_map, metadata, driver_ver, device_id=None):
        self.register_map = register_map
        self.driver_ver = driver_ver
        self.device_id = device_id
        self.connection = None
        self.updated = Event()
        self.virtual_memory = VirtualMemory(self.reset_values(), register_map.bytes_per_register)
        self.configs = Configs(self)
        self.datafields = DataFieldLiveMap([BitSetLive(self, b) for r in register_map.registers for b in r.bitsets]
                                           + [MetadataLive(self, m) for m in metadata])
        self.violations = ViolationCollector()
        self.diffs = DiffManager(self)
        self.programmer = RegisterProgrammer(self)
        for field in self.datafields.values():
            field._mark_saved()
        self.virtual_memory.changed += lambda memory, data, offset, source: self.update()
        self.update()

    def reset_values(self):
        """The registers' values at power-on."""
        values = [0] * self.register_map.size
        for r in self.register_map.registers:
            values[r.offset:r.offset + r.length] = split(sum(b.reset << b.lsb for b in r.bitsets), r.length,
                                                         r.bytes_per_register, r.endianness)
        return values

    @property
    def is_connected(self):
        return self.connection is not None

    def connect(self, connection):
        self.disconnect()
        self.connection = connection

    def disconnect(self):
        if self.connection is not None:
            self.connection.close()
            self.connection = None
            self.diffs.stop_tracking()

    def update(self):
        """Brings the fields' events, the violations and the diffs up to date after a change."""
        for field in self.datafields.values():
            field._refresh()
        self.violations.update([v for v in map(check, self.datafields.values()) if v is not None])
        self.diffs.update()
        self.updated()

    def register_value(self, register, data):
        """A register's value in a copy of the whole memory."""
        return coalesce(data[register.offset:register.offset + register.length], register.bytes_per_register,
                        register.endianness)

    def read_register_vm(self, register):
        return self.register_value(register, self.virtual_memory.read(len(self.virtual_memory)))

    def write_register_vm(self, register, value):
        self.virtual_memory.write_at_offset(
            register.offset, split(value, register.length, register.bytes_per_register, register.endianness))

    def device_read(self, offset, length):
        if self.connection is None:
            raise NotConnectedError("the device is not connected")
        data = self.connection.read(offset, length)
        self.diffs.note(offset, data)
        return data

    def device_write(self, offset, values):
        if self.connection is None:
            raise NotConnectedError("the device is not connected")
        self.connection.write(offset, values)
        self.device_read(offset, len(values))

    def writeall_sequence(self):
        """The writes of a write all: (offset, values) of every writable register of the virtual memory."""
        return [(r.offset, self.virtual_memory.read_at_offset(r.offset, r.length))
                for r in self.register_map.registers if not r.readonly]

    def writeall(self):
        """Writes every writable register of the virtual memory to the device."""
        for offset, values in self.writeall_sequence():
            self.device_write(offset, values)
