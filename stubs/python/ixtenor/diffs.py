"""Stand-in for ixtenor's diff manager: where the virtual memory differs from the device, as last read from or
written to it."""

from ixtenor import Event
from ixtenor.datafields import BitSetLive


class Diff:
    def __init__(self, offset, vm_value, dut_value, memtype=None, device_id=None):
        self.offset = offset
        self.vm_value = vm_value
        self.dut_value = dut_value
        self.memtype = memtype
        self.device_id = device_id


class BitSetDiff:
    def __init__(self, canonical_name, vm_value, dut_value, memtype=None):
        self.canonical_name = canonical_name
        self.vm_value = vm_value
        self.dut_value = dut_value
        self.memtype = memtype


class DiffManager:
    def __init__(self, device):
        self._device = device
        self._dut = None  # the device's registers as last seen; None while not tracking
        self._last = []
        self.diffs_changed = Event()

    @property
    def tracking_changes(self):
        return self._dut is not None

    @property
    def synchronized(self):
        return self.tracking_changes and not self.get_diffs()

    @property
    def all_diffs(self):
        return self.get_diffs()

    def read_and_track(self):
        """Reads the whole device and tracks the differences from then on."""
        self._dut = self._device.device_read(0, len(self._device.virtual_memory))
        self.update()

    def sync(self):
        """Reads the whole device into the virtual memory."""
        self.read_and_track()
        self._device.virtual_memory.write(self._dut, source="device")

    def stop_tracking(self):
        self._dut = None
        self.update()

    def note(self, offset, values):
        """Called for each device read or write: the device now holds these values."""
        if self._dut is not None:
            self._dut[offset:offset + len(values)] = values
            self.update()

    def _registers(self):
        return [r for r in self._device.register_map.registers if not r.readonly]

    def get_diffs(self, memtype=None):
        if self._dut is None:
            return []
        vm = self._device.virtual_memory.read(len(self._device.virtual_memory))
        return [Diff(r.offset, vm[r.offset:r.offset + r.length], self._dut[r.offset:r.offset + r.length],
                     None, self._device.device_id)
                for r in self._registers() if vm[r.offset:r.offset + r.length] != self._dut[r.offset:r.offset + r.length]]

    def get_bitset_diffs(self, memtype=None):
        if self._dut is None:
            return []
        diffs = []
        for field in self._device.datafields.values():
            if isinstance(field, BitSetLive) and not field.definition.register.readonly:
                d = field.definition
                dut = (self._device.register_value(d.register, self._dut) >> d.lsb) & ((1 << d.width) - 1)
                if dut != field.value_as_type:
                    diffs.append(BitSetDiff(field.canonical_name, field.value_as_type, dut))
        return diffs

    def query(self, search, memtype=None):
        """The diffs of a register or bit field (by name or object) or at an offset."""
        register_map = self._device.register_map
        if isinstance(search, BitSetLive):
            register = search.definition.register
        elif isinstance(search, int):
            register = register_map.find_register_at(search)
        else:
            field = self._device.datafields.find(search)
            register = field.definition.register if isinstance(field, BitSetLive) else register_map.find_register(search)
        return [d for d in self.get_diffs(memtype) if register is not None and d.offset == register.offset]

    def update(self):
        """Raises diffs_changed() when the differences changed."""
        now = [(d.offset, d.vm_value, d.dut_value) for d in self.get_diffs()]
        if now != self._last:
            self._last = now
            self.diffs_changed()
