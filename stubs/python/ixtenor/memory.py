"""Stand-in for ixtenor's virtual memory: the register values a product is configured with, kept apart from
the device until they are written to it."""

from ixtenor import Event, to_int


class VirtualMemory:
    has_memtypes = False
    memtype_names = []
    register_offset = 0

    def __init__(self, values, bytes_per_register=1, name="main"):
        self.name = name
        self._data = list(values)
        self._limit = 1 << (8 * bytes_per_register)
        self.changed = Event()

    def __len__(self):
        return len(self._data)

    def read(self, length):
        return self.read_at_offset(0, length)

    def read_at_offset(self, offset, length):
        if offset < 0 or offset + length > len(self._data):
            raise IndexError("%d register(s) at offset %d are outside the memory" % (length, offset))
        return self._data[offset:offset + length]

    def write(self, data, source="user"):
        self.write_at_offset(0, data, source)

    def write_at_offset(self, offset, data, source="user"):
        """Stores the values and raises changed(memory, values, offset, source)."""
        data = [to_int(v) for v in data]
        self.read_at_offset(offset, len(data))
        bad = [v for v in data if not 0 <= v < self._limit]
        if bad:
            raise ValueError("%d is not a register value" % bad[0])
        self._data[offset:offset + len(data)] = data
        self.changed(self, data, offset, source)
